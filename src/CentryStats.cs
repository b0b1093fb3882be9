/*
 * Reports maximum health from the Health value of the CentrySettings component.
 */
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class CentryStats : BaseEntityStats
    {
        [SerializeField]
        private CentrySettings newSettings;

        public override int MaxHealth => newSettings.Health;
    }
}
