/*
 * Asset holding the follower's animator states. Idle draws a fresh random entry from the idle
 * AnimationChance list through AnimatorResolver on every read, while the other three states are
 * returned as stored.
 */
using UnityEngine;

namespace Melretec.EKP
{
    [CreateAssetMenu(fileName = "FollowerClips", menuName = "Follower/Clips")]
    public sealed class FollowerAnimationClips : ScriptableObject
    {
        [SerializeField] private AnimationChance[] idle;
        [SerializeField] private AnimatorState running;
        [SerializeField] private AnimatorState upStairs;
        [SerializeField] private AnimatorState downStairs;

        public AnimatorState Idle => AnimatorResolver.SelectRandomAnimation(idle);
        public AnimatorState Running => running;
        public AnimatorState UpStairs => upStairs;
        public AnimatorState DownStairs => downStairs;
    }
}
