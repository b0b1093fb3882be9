using System;
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// A unique id for a scene object, kept with the scene, to key its saved values.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class GuidComponent : MonoBehaviour
    {
        [SerializeField] private string guid;

        /// <summary>
        /// The object's guid; one is made the first time when none is set.
        /// </summary>
        public Guid GetGuid()
        {
            if (string.IsNullOrEmpty(guid)) guid = Guid.NewGuid().ToString();
            return new Guid(guid);
        }
    }
}
