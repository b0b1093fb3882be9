/*
 * Keeps a single GameSetup and, only in that instance's Awake, sets the selected localization
 * locale to the inspector-assigned one.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace Melretec.EKP
{
    [DisallowMultipleComponent]
    public sealed class GameSetup : MonoBehaviour
    {
        private static GameSetup _instance;

        [SerializeField] private Locale initialLocale;

        private void Awake()
        {
            // When Make returns false, the locale is left untouched.
            if (!Singleton.Make(ref _instance, this)) return;
            LocalizationSettings.SelectedLocale = initialLocale;
        }
    }
}
