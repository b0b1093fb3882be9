/*
 * Asset holding a building's save flag, its maximum health and the sprites for its damage phases.
 */
using UnityEngine;

namespace Melretec.EKP
{
    [CreateAssetMenu(fileName = "BuildingSettings", menuName = "Buildings/Settings")]
    public sealed class BuildingSettings : ScriptableObject
    {
        [SerializeField] private int flag;
        [SerializeField, Min(0)] private int maxHealth;

        [SerializeField] private Sprite[] damagePhasesSprites;
        [SerializeField] private Sprite destroyedSprite;

        public int Flag => flag;
        public int MaxHealth => maxHealth;

        public Sprite GetSprite(int currentHealth)
        {
            // Zero health always maps to destroyedSprite, so the phase array never has to cover
            // it.
            if (currentHealth == 0) return destroyedSprite;

            // Health maps linearly to a phase index, with the lowest-health sprite first. With max
            // 100 and 3 sprites: 50 gives floor(1.5)=1, 1 gives 0, and 100 gives 3, which is
            // clamped to 2.
            var index = Mathf.FloorToInt(currentHealth / (float)MaxHealth * damagePhasesSprites.Length);
            return damagePhasesSprites[Mathf.Clamp(index, 0, damagePhasesSprites.Length - 1)];
        }
    }
}
