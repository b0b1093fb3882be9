using System;

namespace Melretec.EKP
{
    /// <summary>
    /// The two boxes at the sides of the feet, used to tell whether stairs lie under both of them.
    /// </summary>
    [Serializable]
    public struct SidesCheck
    {
        public FollowerBox LeftCheck;
        public FollowerBox RightCheck;

        public SidesCheck(FollowerBox left, FollowerBox right)
        {
            LeftCheck = left;
            RightCheck = right;
        }
    }
}
