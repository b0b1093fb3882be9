/*
 * Runs the player's animation: swaps the animator between a bionic-leg and a crutches override
 * controller depending on stats, tilts the visual along slopes, and plays left or right clips.
 * Each Update method picks a side from the physics direction and calls the matching Play method,
 * which crossfades by hash and stores that clip's length in CurrentAnimationDuration. Play methods
 * read the serialized settings field, while the slope tilt reads the controller's settings, so
 * both should point at the same asset.
 */
namespace Melretec.EKP {
    using UnityEngine;

    public sealed class IanVisual : BaseEntityVisual {
        [SerializeField] private Transform visuals;
        [SerializeField] private IanSettings settings;
        [SerializeField] private AnimatorOverrideController bionicLegAnimator;
        [SerializeField] private AnimatorOverrideController crutchesAnimator;
        [SerializeField, Range(0, 10)] private float offset;
        
        public float CurrentAnimationDuration => _currentAnimationDuration;

        private IanController _controller;

        private float _currentAnimationDuration;

        protected override void Awake() {
            base.Awake();
            if(_controller == null) {
                // Searches up the parent chain first, then this object.
                _controller = GetComponentInParent<IanController>() ?? GetComponent<IanController>();
            }
        }

        private void Update() {
            // Checked every frame, but the controller is assigned only when it differs, so a swap
            // happens once per change of the flag rather than every frame.
            if (_controller && _controller.Stats.HasBionicLeg && animator.runtimeAnimatorController != bionicLegAnimator) {
                animator.runtimeAnimatorController = bionicLegAnimator;
                return;
            }
            
            // Without a bionic leg the crutches controller is used.
            if (!_controller.Stats.HasBionicLeg && animator.runtimeAnimatorController != crutchesAnimator) {
                animator.runtimeAnimatorController = crutchesAnimator;
            }
        }
        
        public void HideVisuals() {
            visuals.gameObject.SetActive(false);
        }

        public void ShowVisuals() {
            visuals.gameObject.SetActive(true);
        }

        public void RotateVisualsAlongDirection() {
            var angle = 0f;
            // CalculateSlopeDirection also writes a value into angle through ref, which the offset
            // below uses.
            var slopeDirection = _controller.Physics.CalculateSlopeDirection(_controller.Center, _controller.Settings.GroundRaycastHorizontalOffset, _controller.Settings.SlopeRaycastLeght, ref angle);
            // Aligns the visual's right axis with the slope.
            transform.right = slopeDirection.normalized;

            // Rotating the animator accordingly
            var offsetY = Mathf.Lerp(0, offset, angle / _controller.Settings.OnSlopeOffset);
            transform.localPosition = new Vector3(0, -(angle * offsetY), 0);
        }

        #region Play Animation Methods

        public void UpdateWalk() {
            // Zero or positive direction plays the right-facing clip, so right is the default.
            if (_controller && _controller.Physics.HorizontalDirection < 0)
                PlayWalkLeft();
            else
                PlayWalkRight();
        }

        public void UpdateIdle() {
            if (_controller && _controller.Physics.HorizontalDirection < 0)
                PlayIdleLeft();
            else
                PlayIdleRight();
        }

        public void UpdateTurn() {
            if (_controller && _controller.Physics.HorizontalDirection < 0)
                PlayTurnLeft();
            else
                PlayTurnRight();
        }

        public void UpdateTurnAround() {
            if (_controller && _controller.Physics.HorizontalDirection < 0)
                PlayTurnAroundLeft();
            else
                PlayTurnAroundRight();
        }

        public void UpdateJump() {
            if (_controller && _controller.Physics.HorizontalDirection < 0)
                PlayJumpLeft();
            else
                PlayJumpRight();
        }

        public void UpdateStairs() {
            // A vertical direction of zero plays the upward clip.
            if (_controller && _controller.Physics.VerticalDirection < 0)
                PlayStairsDown();
            else
                PlayStairsUp();
        }

        public void PlayIdleRight() {
            // Each Play method pairs one crossfade with the same clip's length, so
            // CurrentAnimationDuration always matches the last clip started.
            CrossFade(settings.AnimationClips.IdleRightHash);
            _currentAnimationDuration = settings.AnimationClips.IdleRightLength;
        }

        public void PlayIdleLeft() {
            CrossFade(settings.AnimationClips.IdleLeftHash);
            _currentAnimationDuration = settings.AnimationClips.IdleLeftLength;
        }

        public void PlayWalkLeft() {
            CrossFade(settings.AnimationClips.WalkLeftHash);
            _currentAnimationDuration = settings.AnimationClips.WalkLeftLength;
        }

        public void PlayWalkRight() {
            CrossFade(settings.AnimationClips.WalkRightHash);
            _currentAnimationDuration = settings.AnimationClips.WalkRightLength;
        }

        public void PlayTurnLeft() {
            CrossFade(settings.AnimationClips.TurnLeftHash);
            _currentAnimationDuration = settings.AnimationClips.TurnLeftLength;
        }

        public void PlayTurnRight() {
            CrossFade(settings.AnimationClips.TurnRightHash);
            _currentAnimationDuration = settings.AnimationClips.TurnRightLength;
        }

        public void PlayJumpLeft() {
            CrossFade(settings.AnimationClips.JumpLeftHash);
            _currentAnimationDuration = settings.AnimationClips.JumpLeftLength;
        }

        public void PlayJumpRight() {
            CrossFade(settings.AnimationClips.JumpRightHash);
            _currentAnimationDuration = settings.AnimationClips.JumpRightLength;
        }

        public void PlayTurnAroundLeft() {
            CrossFade(settings.AnimationClips.TurnAroundLeftHash);
            _currentAnimationDuration = settings.AnimationClips.TurnAroundLeftLength;
        }
        
        public void PlayTurnAroundRight() {
            CrossFade(settings.AnimationClips.TurnAroundRightHash);
            _currentAnimationDuration = settings.AnimationClips.TurnAroundRightLength;
        }

        public void PlayStairsUp() {
            CrossFade(settings.AnimationClips.StairsUpHash);
            _currentAnimationDuration = settings.AnimationClips.StairsUpLength;
        }

        public void PlayStairsDown() {
            CrossFade(settings.AnimationClips.StairsDownHash);
            _currentAnimationDuration = settings.AnimationClips.StairsDownLength;
        }

        #endregion

    }

}
