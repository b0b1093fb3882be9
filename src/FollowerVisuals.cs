/*
 * Drives the follower's sprite from its pathfinder's direction. Each frame it stores the sign of
 * each direction component. On request it flips the sprite's x scale to face the direction and
 * crossfades into clips. Idle playback runs in a coroutine guarded by a flag, so a new idle clip
 * starts only after the previous one's length has elapsed. The pathfinder comes from the
 * controller in Start, so facing and direction calls need Start to have run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class FollowerVisuals : MonoBehaviour
    {
        #region General Variables

        [SerializeField] private FollowerController controller;
        [SerializeField] private Animator animator;
        [SerializeField] private SpriteRenderer spriteRenderer;

        #endregion
        
        #region Getters Setters
        /// <summary>
        /// Mathf.Sign returns 1 for zero, so a zero direction reads as 1 here, never 0.
        /// </summary>
        public int VerticalDirection { get; private set; }
        public int HorizontalDirection { get; private set; }

        #endregion

        #region Internal Variables

        /// <summary>
        /// Starts true so the first UpdateIdle call plays at once. The flag is cleared while a
        /// PlayIdle coroutine is waiting.
        /// </summary>
        private bool _idleAnimationFinished = true;
        private FollowerPathfinder _pathfinder;
        #endregion
        
        private void Start()
        {
            _pathfinder = controller.PathFinder;
        }

        private void Update()
        {
            VerticalDirection = (int)Mathf.Sign(_pathfinder.Direction.y);
            HorizontalDirection = (int)Mathf.Sign(_pathfinder.Direction.x);
        }
        
        public void PlayAnimation(int clipHash)
        {
            // A zero crossfade time switches to the clip immediately.
            animator.CrossFade(clipHash,0);
        }

        public void UpdateFacingDirection(bool invert = false)
        {
            if (invert)
            {
                // Keeps the scale's magnitude and sets its sign from direction.x. A zero x counts
                // as positive, so this branch faces left and the other faces right.
                transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * -Mathf.Sign(_pathfinder.Direction.x), transform.localScale.y, transform.localScale.z);
            }
            else
            {
                transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * Mathf.Sign(_pathfinder.Direction.x), transform.localScale.y, transform.localScale.z);
            }
        }

        /// <summary>
        /// Safe to call every frame, as the idle state does: calls made while a clip is still
        /// playing return without restarting it.
        /// </summary>
        public void UpdateIdle(AnimatorState clip)
        {
            if (!_idleAnimationFinished)
            {
                return;
            }

            _idleAnimationFinished = false;
            StartCoroutine(PlayIdle(clip));
        }

        private IEnumerator PlayIdle(AnimatorState clip)
        {
            animator.CrossFade(clip.NameHash, 0);
            // The wait uses unscaled real time for the clip's Length, so Time.timeScale does not
            // stretch or shrink it.
            yield return new WaitForSecondsRealtime(clip.Length);
            _idleAnimationFinished = true;
        }
    }
}
