using System;
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// A pool of copies of one prefab, found by its tag.
    /// </summary>
    [Serializable]
    public sealed class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }
}
