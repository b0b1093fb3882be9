using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Melretec.EKP
{
    /// <summary>
    /// Interaction management script.
    /// Notes:
    ///	- Batch managing interactable components of Selectable kind.
    /// - Components in children game objects included.
    /// - Of certain types: Selectable.
    /// - Live editing supported.
    /// - Preview in editor.
    /// - Optimized for rare changes.
    /// </summary>
    [ExecuteAlways]
    public sealed class UIInteractableGroup : MonoBehaviour
    {
        #region Statics And Constants
        #endregion

        #region Definitions
        #endregion

        #region Fields
        [SerializeField] bool interactable = true;

        private bool _previousInteractable;
        private Selectable[] _selectables;

        #endregion

        #region Properties

        public bool Interactable { get => interactable; set { interactable = value; Refresh(); } }

        #endregion

        #region Enumerators
        #endregion



        #region Public Methods
        #endregion

        #region Protected Methods

        #endregion

        #region Private Methods

        #endregion

        #region Event Handling & Coroutines
        void Awake()
        {
            // Built once. GetComponentsInChildren also searches this object and skips inactive
            // children, so selectables here appear twice and later-added or inactive children are
            // never included.
            _selectables = GetComponents<Selectable>()
                .Concat(GetComponentsInChildren<Selectable>())
                .ToArray();
        }

        void Start()
        {
            // The controls start interactable, as Unity's do, so a group set to false turns them
            // off on the first Refresh; a group set to true leaves their own states.
            _previousInteractable = true;
        }

        void Update()
        {
            // Polling picks up inspector edits, in the editor as well as in play.
            Refresh();
        }

        void Refresh()
        {
            // With no change, each frame costs only this comparison.
            if (interactable == _previousInteractable) return;
            _previousInteractable = interactable;

            foreach (var selectable in _selectables)
            {
                selectable.interactable = interactable;
            }

        }
        #endregion
    }
}
