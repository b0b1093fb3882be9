/*
 * Moves an NPC's visuals back and forth along the x-axis between offsets in destinations, measured
 * from this object's own position, and plays idle animations at each stop. Each Update steps the
 * visuals toward the current offset. On arrival, DestinationReached runs every frame until a
 * randomly chosen number of idles has played, then advances to the next destination, wrapping to
 * the first. FlipAndPlayWalkAnimation turns the visuals to face the direction of travel and plays
 * the walk state while no idle is in progress.
 */
#region

using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using ThirdParties;

#endregion

namespace Melretec.EKP
{
    public sealed class AnimateNPC : MonoBehaviour
    {
        [SerializeField] [Range(0, 1)] private float gizmosSize;
        [SerializeField] private Animator animator;
        [SerializeField] private Transform visuals;
        [SerializeField] [ToggleButtons] private bool invertAnimation;
        [SerializeField] private AnimatorState walkAnimation;
        [SerializeField] private AnimatorState[] idles;
        [SerializeField] [Tooltip("Determines the range of idle animations that can be reproduced between movements.")] private Vector2Int idleAnimationRange;
        [SerializeField] [Range(0, 0.1f)] private float closeEnough;
        
        [SerializeField] private float[] destinations;
        
        [SerializeField] private float currentAnimTime;
        [SerializeField] private bool idlePlaying;
        [SerializeField] private int idleCount;
        [SerializeField] private int maxIdleCount;
        [SerializeField] private int sameAnimCount;
        [SerializeField] private AnimatorState currentAnim;
        [SerializeField] private AnimatorState lastAnim;
        
        [SerializeField] private int currentDestinationIndex;

        [SerializeField] private float speed = 1f;
        
        [SerializeField] private Vector2 lastDestination;

        private AnimatorStateInfo _animatorStateInfo;
        
        
        
        private void Awake()
        {
            if (invertAnimation)
            {
                visuals.Rotate(new Vector3(0, 180, 0));
            }

            // The integer Random.Range excludes its upper bound, so the +1 makes y inclusive; a
            // range of (1, 3) yields 1, 2 or 3.
            maxIdleCount = Random.Range(idleAnimationRange.x, idleAnimationRange.y + 1);
        }

        private void Update()
        {
            if (destinations.Length == 0)
                return;

            // This holds on every frame of travel and on the arrival frame before the first idle
            // starts; between later idles idleCount is above zero, so the walk is not replayed.
            if (!idlePlaying && idleCount == 0)
            {
                FlipAndPlayWalkAnimation();
            }

            var destinationPosX = (Vector2)transform.position + Vector2.right * destinations[currentDestinationIndex];
            // Only x changes; y stays at the visuals' current height.
            var destinationPos = new Vector2(destinationPosX.x, visuals.position.y);

            visuals.position = Vector2.MoveTowards(visuals.position, destinationPos, Time.deltaTime * speed);

            if (Mathf.Abs(destinationPos.x - visuals.position.x) <= closeEnough)
            {
                var visualsPosition = visuals.position;
                // Snapping to the exact x keeps the arrival check true on later frames, so
                // DestinationReached keeps running while idles play.
                visualsPosition.x = destinationPos.x;
                visuals.position = visualsPosition;
                
                DestinationReached();
            }
        }
        
        private void DestinationReached()
        {
            // With no idles or a zero count, the NPC moves straight on to the next destination.
            if (idles.Length != 0 && maxIdleCount > 0 && idleCount < maxIdleCount)
            {
                if (idlePlaying)
                {
                    if (AnimationEnded())
                    {
                        idleCount += 1;
                        idlePlaying = false;
                    }
                }
                else
                {
                    currentAnim = GetRandomAnimation(idles);

                    // Consecutive repeats of one state raise the end threshold in AnimationEnded.
                    if (lastAnim == currentAnim)
                        sameAnimCount++;
                    else
                        sameAnimCount = 0;
                    
                    animator.CrossFade((int)currentAnim, 0.0f);
                    lastAnim = currentAnim;
                    idlePlaying = true;
                }
            }
            else
            {
                maxIdleCount = Random.Range(idleAnimationRange.x, idleAnimationRange.y + 1);
                idleCount = 0;
                sameAnimCount = 0;
                // Resetting both to the default value keeps the first pick at the next stop from
                // being counted as a repeat.
                lastAnim = new AnimatorState();
                currentAnim = new AnimatorState();
                currentDestinationIndex += 1;
                
                if (currentDestinationIndex == destinations.Length)
                {
                    currentDestinationIndex = 0;
                }
            }
        }

        private void FlipAndPlayWalkAnimation()
        {
            var destinationOffset = (transform.position + Vector3.right * destinations[currentDestinationIndex]) - visuals.position;
            var sign = Mathf.Sign(destinationOffset.x);
            // lastDestination starts at zero and Mathf.Sign(0) is 1, so the first target to the
            // left triggers a flip.
            if (Mathf.Sign(lastDestination.x) != sign)
            {
                visuals.Rotate(new Vector3(0, 180, 0));
            }

            lastDestination = destinationOffset;
            
            if (walkAnimation != AnimatorState.None)
                animator.CrossFade((int)walkAnimation, 0.0f);
        }

        private bool AnimationEnded()
        {
            _animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
            currentAnimTime = _animatorStateInfo.normalizedTime;
            // The threshold grows by one per consecutive repeat; after two repeats, the idle ends
            // once normalizedTime passes 3.
            return currentAnimTime > 1 + sameAnimCount;
        }
        
        private AnimatorState GetRandomAnimation(AnimatorState[] animations)
        {
            // The upper bound is exclusive, so every index is valid; DestinationReached never
            // calls this with an empty array.
            return animations[Random.Range(0, animations.Length)];
        }
    }
}
