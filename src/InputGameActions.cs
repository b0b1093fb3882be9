/*
 * Builds a private runtime copy of the InputGameActions asset and exposes its four action maps
 * (Mecha, Ian, Pause, UI) through small struct views. The constructor looks up every map and
 * action once and stores them in readonly fields. Each view property returns a new struct that
 * holds only a reference back to this instance, reads those fields and switches a whole map on or
 * off. Nothing is looked up later, so every action must be found at construction.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Melretec.EKP
{
    /// <summary>
    /// The class the Input System generates from the InputGameActions asset: one wrapper per action
    /// map, one property per action. Each instance reads its own copy of the asset, so enabling a
    /// map here leaves the maps of other instances (and of InputGame.ActionsAsset) alone.
    /// </summary>
    public partial class InputGameActions
    {
        /// <summary>
        /// The copy built in the constructor, not the asset returned by Resources.Load; the map and
        /// action fields below all point into it.
        /// </summary>
        public InputActionAsset asset { get; }

        /// <summary>
        /// Throws if Resources.Load finds nothing at Input/InputGameActions, because ToJson is then
        /// called on null. It also throws if any map or action named below is missing, since every
        /// lookup passes throwIfNotFound: true. A renamed action in the asset therefore fails here
        /// rather than on first use.
        /// </summary>
        public InputGameActions()
        {
            // The generator embeds the asset's JSON here; this copy is read from the asset itself.
            asset = InputActionAsset.FromJson(Resources.Load<InputActionAsset>("Input/InputGameActions").ToJson());
            // Mecha
            m_Mecha = asset.FindActionMap("Mecha", throwIfNotFound: true);
            // These names match the InputCommand members Move through Cursor; the Pause and
            // Interact commands live in the Pause and Ian maps instead.
            m_Mecha_Move = m_Mecha.FindAction("Move", throwIfNotFound: true);
            m_Mecha_Jump = m_Mecha.FindAction("Jump", throwIfNotFound: true);
            m_Mecha_Melee = m_Mecha.FindAction("Melee", throwIfNotFound: true);
            m_Mecha_Shoot = m_Mecha.FindAction("Shoot", throwIfNotFound: true);
            m_Mecha_Dash = m_Mecha.FindAction("Dash", throwIfNotFound: true);
            m_Mecha_Dodge = m_Mecha.FindAction("Dodge", throwIfNotFound: true);
            m_Mecha_Guard = m_Mecha.FindAction("Guard", throwIfNotFound: true);
            m_Mecha_Missiles = m_Mecha.FindAction("Missiles", throwIfNotFound: true);
            m_Mecha_Lock = m_Mecha.FindAction("Lock", throwIfNotFound: true);
            m_Mecha_Look = m_Mecha.FindAction("Look", throwIfNotFound: true);
            m_Mecha_Cursor = m_Mecha.FindAction("Cursor", throwIfNotFound: true);
            // Ian
            m_Ian = asset.FindActionMap("Ian", throwIfNotFound: true);
            // Ian has its own Move and Jump, separate action objects from Mecha's, each enabled
            // only along with its own map.
            m_Ian_Move = m_Ian.FindAction("Move", throwIfNotFound: true);
            m_Ian_Jump = m_Ian.FindAction("Jump", throwIfNotFound: true);
            m_Ian_Interact = m_Ian.FindAction("Interact", throwIfNotFound: true);
            m_Ian_OpenInventory = m_Ian.FindAction("OpenInventory", throwIfNotFound: true);
            // Pause
            m_Pause = asset.FindActionMap("Pause", throwIfNotFound: true);
            m_Pause_Pause = m_Pause.FindAction("Pause", throwIfNotFound: true);
            // UI
            m_UI = asset.FindActionMap("UI", throwIfNotFound: true);
            m_UI_Next = m_UI.FindAction("Next", throwIfNotFound: true);
            m_UI_CloseMenu = m_UI.FindAction("CloseMenu", throwIfNotFound: true);
        }

        #region Mecha

        /// <summary>
        /// Set once in the constructor and never reassigned afterwards; the nested structs read
        /// these private fields directly.
        /// </summary>
        private readonly InputActionMap m_Mecha;
        private readonly InputAction m_Mecha_Move;
        private readonly InputAction m_Mecha_Jump;
        private readonly InputAction m_Mecha_Melee;
        private readonly InputAction m_Mecha_Shoot;
        private readonly InputAction m_Mecha_Dash;
        private readonly InputAction m_Mecha_Dodge;
        private readonly InputAction m_Mecha_Guard;
        private readonly InputAction m_Mecha_Missiles;
        private readonly InputAction m_Mecha_Lock;
        private readonly InputAction m_Mecha_Look;
        private readonly InputAction m_Mecha_Cursor;

        /// <summary>
        /// A view rather than a copy: it stores only the owning instance, so any two MechaActions
        /// from the same instance share the same actions and enabled state.
        /// </summary>
        public struct MechaActions
        {
            private readonly InputGameActions m_Wrapper;

            public MechaActions(InputGameActions wrapper) => m_Wrapper = wrapper;

            public InputAction Move => m_Wrapper.m_Mecha_Move;
            public InputAction Jump => m_Wrapper.m_Mecha_Jump;
            public InputAction Melee => m_Wrapper.m_Mecha_Melee;
            public InputAction Shoot => m_Wrapper.m_Mecha_Shoot;
            public InputAction Dash => m_Wrapper.m_Mecha_Dash;
            public InputAction Dodge => m_Wrapper.m_Mecha_Dodge;
            public InputAction Guard => m_Wrapper.m_Mecha_Guard;
            public InputAction Missiles => m_Wrapper.m_Mecha_Missiles;
            public InputAction Lock => m_Wrapper.m_Mecha_Lock;
            public InputAction Look => m_Wrapper.m_Mecha_Look;
            public InputAction Cursor => m_Wrapper.m_Mecha_Cursor;

            /// <summary>
            /// Enables or disables every Mecha action together; no single action is switched on its
            /// own here.
            /// </summary>
            public void Enable() => m_Wrapper.m_Mecha.Enable();
            public void Disable() => m_Wrapper.m_Mecha.Disable();
        }

        /// <summary>
        /// A fresh struct on each access, wrapping only this reference.
        /// </summary>
        public MechaActions Mecha => new MechaActions(this);

        #endregion

        #region Ian

        private readonly InputActionMap m_Ian;
        private readonly InputAction m_Ian_Move;
        private readonly InputAction m_Ian_Jump;
        private readonly InputAction m_Ian_Interact;
        private readonly InputAction m_Ian_OpenInventory;

        public struct IanActions
        {
            private readonly InputGameActions m_Wrapper;

            public IanActions(InputGameActions wrapper) => m_Wrapper = wrapper;

            public InputAction Move => m_Wrapper.m_Ian_Move;
            public InputAction Jump => m_Wrapper.m_Ian_Jump;
            public InputAction Interact => m_Wrapper.m_Ian_Interact;
            public InputAction OpenInventory => m_Wrapper.m_Ian_OpenInventory;

            public void Enable() => m_Wrapper.m_Ian.Enable();
            public void Disable() => m_Wrapper.m_Ian.Disable();
        }

        public IanActions Ian => new IanActions(this);

        #endregion

        #region Pause

        private readonly InputActionMap m_Pause;
        private readonly InputAction m_Pause_Pause;

        /// <summary>
        /// The Pause map holds a single action and is enabled or disabled apart from the Mecha and
        /// Ian maps.
        /// </summary>
        public struct PauseActions
        {
            private readonly InputGameActions m_Wrapper;

            public PauseActions(InputGameActions wrapper) => m_Wrapper = wrapper;

            public InputAction Pause => m_Wrapper.m_Pause_Pause;

            public void Enable() => m_Wrapper.m_Pause.Enable();
            public void Disable() => m_Wrapper.m_Pause.Disable();
        }

        public PauseActions Pause => new PauseActions(this);

        #endregion

        #region UI

        private readonly InputActionMap m_UI;
        private readonly InputAction m_UI_Next;
        private readonly InputAction m_UI_CloseMenu;

        /// <summary>
        /// Next and CloseMenu switch together with the UI map through Enable and Disable below.
        /// </summary>
        public struct UIActions
        {
            private readonly InputGameActions m_Wrapper;

            public UIActions(InputGameActions wrapper) => m_Wrapper = wrapper;

            public InputAction Next => m_Wrapper.m_UI_Next;
            public InputAction CloseMenu => m_Wrapper.m_UI_CloseMenu;

            public void Enable() => m_Wrapper.m_UI.Enable();
            public void Disable() => m_Wrapper.m_UI.Disable();
        }

        public UIActions UI => new UIActions(this);

        #endregion
    }
}
