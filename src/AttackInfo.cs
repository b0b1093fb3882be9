/*
 * Holds one attack hit's details in a mutable record: attacker, damage type and amount, hit
 * direction, whether it can be parried, and combo count.
 */
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Because this is a record, two instances are equal when every backing field matches,
    /// including the attacker reference.
    /// </summary>
    public sealed record AttackInfo
    {
        private Transform m_Attacker;
        private DamageType m_DamageType;
        private int m_DamageAmount;
        private Vector2 m_HitDirection;
        private bool m_IsParriable;
        private int m_ComboCount;

        public Transform Attacker { get => m_Attacker; set => m_Attacker = value; }
        public DamageType DamageType { get => m_DamageType; set => m_DamageType = value; }
        public int DamageAmount { get => m_DamageAmount; set => m_DamageAmount = value; }
        public Vector2 HitDirection { get => m_HitDirection; set => m_HitDirection = value; }
        public bool IsParriable { get => m_IsParriable; set => m_IsParriable = value; }
        public int ComboCount { get => m_ComboCount; set => m_ComboCount = value; }

        public AttackInfo() { }
        /// <summary>
        /// Other values keep their defaults: zero damage, a zero hit direction and not parriable.
        /// </summary>
        public AttackInfo(Transform attacker) { Attacker = attacker; }
    }
}
