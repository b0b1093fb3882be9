using System;
using UnityEngine;

namespace Melretec
{
    /// <summary>
    /// A sorting layer picked in the inspector, cast to its layer id.
    /// </summary>
    [Serializable]
    public struct SortingLayer
    {
        [SerializeField] private int id;

        public SortingLayer(int id) => this.id = id;

        public static explicit operator int(SortingLayer layer) => layer.id;
    }
}
