/*
 * Front for an entity's Animator and SortingGroup: it forwards crossfades, float and trigger
 * parameters and the update mode to the animator, and sets sorting layer and order. It turns the
 * entity to face left or right by mirroring local scale x, either from the controller's physics
 * direction or from an explicit sign. OnValidate, which Awake also runs, resolves the animator
 * from children or self and the controller from parents.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Melretec.EKP
{
    public class BaseEntityVisual : MonoBehaviour
    {
        [SerializeField] protected Animator animator;
        [SerializeField] private SortingGroup sortingGroup;

        protected BaseEntityController controller;

        public void CrossFade(int animationHash, int layer = 0)
        {
            // A zero transition duration makes the switch immediate.
            CrossFade(animationHash, 0.0f, layer);
        }

        public void CrossFade(int animationHash, float transitionDuration, int layer)
        {
            animator.CrossFade(animationHash, transitionDuration, layer);
        }

        public void SetFloat(int parameterHash, float value)
        {
            animator.SetFloat(parameterHash, value);
        }

        public void SetTrigger(int parameterHash)
        {
            animator.SetTrigger(parameterHash);
        }

        public void ResetTrigger(int parameterHash)
        {
            animator.ResetTrigger(parameterHash);
        }

        public void UpdateHorizontalDirection()
        {
            // A direction of 0 leaves the current facing alone, so a stopped entity keeps its last
            // orientation.
            if (controller.Physics.HorizontalDirection == 0)
            {
                return;
            }

            // Scale x becomes direction times |x|: direction -1 with x 2 gives -2. This mirrors
            // this transform, while FlipX mirrors the animator's transform.
            transform.localScale = new Vector3
            {
                x = controller.Physics.HorizontalDirection * Mathf.Abs(transform.localScale.x),
                y = transform.localScale.y,
                z = transform.localScale.z
            };
        }

        public void FlipX(int value)
        {
            Vector3 scale = animator.transform.localScale;
            // value acts as the sign: -1 gives -|x| and 1 gives |x|, so repeated calls never
            // compound.
            scale.x = Mathf.Abs(scale.x) * value;
            animator.transform.localScale = scale;
        }
        

        protected virtual void Awake()
        {
            OnValidate();
        }

        protected virtual void OnValidate()
        {
            if (!animator) animator = GetComponentInChildren<Animator>() ?? GetComponent<Animator>();
            // Not serialized; GetComponentInParent also searches this GameObject.
            controller ??= GetComponentInParent<BaseEntityController>() ?? GetComponent<BaseEntityController>();
        }

        public void SetSortingLayer(int layer)
        {
            sortingGroup.sortingLayerID = layer;
        }
        
        public void SetSortingLayer(int layer, int order)
        {
            // This overload does nothing when no SortingGroup is assigned.
            if (sortingGroup == null)
            {
                return;
            }
            sortingGroup.sortingLayerID = layer;
            sortingGroup.sortingOrder = order;
        }

        public void SetUpdateMode(AnimatorUpdateMode mode)
        {
            animator.updateMode = mode;
        }
    }
}
