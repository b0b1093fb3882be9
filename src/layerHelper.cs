using UnityEngine;

namespace Melretec
{
    /// <summary>
    /// Adds and removes single layers in a layer mask.
    /// </summary>
    public static class layerHelper
    {
        public static void AddLayer(ref LayerMask mask, int layer) => mask |= 1 << layer;

        public static void RemoveLayer(ref LayerMask mask, int layer) => mask &= ~(1 << layer);
    }
}
