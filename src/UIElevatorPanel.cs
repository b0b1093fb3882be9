/*
 * Shows or hides its UI by toggling one container GameObject active; nothing else changes.
 */
using TMPro;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class UIElevatorPanel : MonoBehaviour
    {
        [SerializeField] private GameObject uiContainer;

        public void Show()
        {
            uiContainer.SetActive(true);
        }

        public void Hide()
        {
            uiContainer.SetActive(false);
        }
    }
}
