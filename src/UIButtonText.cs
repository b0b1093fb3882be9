/*
 * Wraps a Button and its TextMeshPro label so other code can set the label, toggle interactability
 * and add click listeners without reaching into the children; it also exposes the attached styler.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Melretec.EKP
{
    [RequireComponent(typeof(UISelectableHandler))]
    public sealed class UIButtonText : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private UISelectableStyler styler;

        public UISelectableStyler Styler => styler;
        
        public bool Interactable
        {
            get => button.interactable;
            set => button.interactable = value;
        }
        
        public void SetText(string value)
        {
            text.SetText(value);
        }

        /// <summary>
        /// Listeners accumulate, because none are removed here.
        /// </summary>
        public void AddListener(UnityAction action)
        {
            button.onClick.AddListener(action);
        }
    }
}
