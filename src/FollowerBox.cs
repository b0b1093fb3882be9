/*
 * Holds the offset and size of a box as two Vector2 fields, which the constructor builds from
 * plain (x, y) tuples.
 */
using System;
using UnityEngine;

namespace Melretec.EKP
{
    [Serializable]
    public struct FollowerBox
    {
        public Vector2 PositionOffset;
        public Vector2 Size;

        public FollowerBox((float x, float y) positionOffset, (float x, float y) size)
        {
            PositionOffset = new Vector2(positionOffset.x, positionOffset.y);
            Size = new Vector2(size.x, size.y);
        }
    }
}
