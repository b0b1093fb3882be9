using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// A container for any taker of damage, such as a character or a breakable object.
    /// This is a way encapsulate the alterations made by the owner of the damage taker.
    /// The owner is the character that owns this HurtBox.
    /// </summary>
    public sealed class HurtBox : MonoBehaviour, IDamageTaker
    {
        // The GameObject that owns this HurtBox.
        [Tooltip("The GameObject that owns this HurtBox. If null, it will look for a IDamageHandler component.")]
        [SerializeField]
        private GameObject owner;
        
        [SerializeField]
        private GameObject attractionPoint;
        
        [SerializeField]
        private bool hasAttraction;
        
        [SerializeField]
        private bool canBounceOnIt;
        
        // The IDamageHandler that handles damage for this HurtBox.
        private IDamageHandler _damageHandler;
        
        public Transform Transform => this.owner ? this.owner.transform : this.transform;
        /// <summary>
        /// Falls back to the owner's transform (or this one's) when no attraction point is assigned.
        /// </summary>
        public Transform AttractionTransform => !this.attractionPoint ? this.Transform : this.attractionPoint.transform;
        public bool HasAttraction => this.hasAttraction;
        public bool CanBounceOnIt => this.canBounceOnIt;

        private void Awake()
        {
            // OnValidate runs only in the editor, so calling it here resolves the handler in
            // builds too.
            OnValidate();
        }

        private void OnValidate()
        {
            // if not on this object, check in parent
            this._damageHandler = this.GetComponent<IDamageHandler>() ?? this.GetComponentInParent<IDamageHandler>();
        }

        public HitInfo TakeDamage(AttackInfo info)
        {
            return this._damageHandler?.HandleDamage(info) ?? default;
        }

        public void Enable() => this.gameObject.SetActive(true);
        /// <summary>
        /// Deactivates the whole GameObject, including its children.
        /// </summary>
        public void Disable() => this.gameObject.SetActive(false);
    }
}
