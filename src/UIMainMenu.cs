/*
 * Drives the title screen. Awake wires each assigned button to its handler, makes Continue
 * interactable only when SaveManager holds save data, and fills the button labels from localized
 * strings. The labels are filled again on every locale change until OnDestroy unsubscribes. New
 * Game asks the scene loader to start first and resets save data only if it did. Continue loads
 * the saved scene path with the saved door key. Quit hands Application.Quit to Wait.Delay with
 * 0.45 seconds.
 */
namespace Melretec.EKP
{
    using UnityEngine;
    using UnityEngine.Localization;
    using UnityEngine.Localization.Settings;

    public sealed class UIMainMenu : UIBasePanel
    {
        [SerializeField]
        private GameSceneLoader nextGameSceneLoader;

        [SerializeField]
        private UIButtonText newGameButton;
        [SerializeField]
        private LocalizedString newGameTextReference;

        [SerializeField]
        private UIButtonText continueButton;
        [SerializeField]
        private LocalizedString continueTextReference;

        [SerializeField]
        private UIButtonText settingsButton;
        [SerializeField]
        private LocalizedString settingsTextReference;

        [SerializeField]
        private UIButtonText quitButton;
        [SerializeField]
        private LocalizedString quitTextReference;

        protected override void Awake()
        {
            base.Awake();

            // Every button reference is optional: a null one gets no listener, and SetText skips
            // it too.
            if (newGameButton)
                newGameButton.AddListener(OnNewGameClicked);

            if (continueButton)
            {
                continueButton.AddListener(OnContinueClicked);
                // OnContinueClicked reads SaveData without checking it, so the button is left
                // non-interactable when there is no save.
                continueButton.Interactable = SaveManager.SaveData != null;
            }

            if (settingsButton)
                settingsButton.AddListener(OnSettingsButtonClicked);

            if (quitButton)
                quitButton.AddListener(OnExitButtonClicked);

            SetTexts();

            // This is a static event, so the removal in OnDestroy is what stops a destroyed menu
            // from still being called on a locale change.
            LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
        }

        private void OnLocaleChanged(Locale locale)
        {
            SetTexts();
        }

        /// <summary>
        /// The string is looked up through LocaleHandler at call time, so calling this again after
        /// a locale change picks up the new language.
        /// </summary>
        private static void SetText(UIButtonText button, LocalizedString textReference)
        {
            if (button)
                button.SetText(LocaleHandler.GetLocalizedString(textReference));
        }

        private void SetTexts()
        {
            SetText(newGameButton, newGameTextReference);
            SetText(continueButton, continueTextReference);
            SetText(settingsButton, settingsTextReference);
            SetText(quitButton, quitTextReference);
        }

        void Start() => Cursor.visible = true;

        private void OnNewGameClicked()
        {
            // When TryLoad reports false, the method returns and the save is kept and the menu
            // stays shown. Data is reset and the menu hidden only once the load has started.
            if (!nextGameSceneLoader.GetComponent<SceneLoader>().TryLoad())
                return;

            SaveManager.ResetData();

            Hide();
        }

        private void OnContinueClicked()
        {
            // The destination comes entirely from the current save: its scene path and the door
            // key to enter through.
            nextGameSceneLoader.LoadGameScene(SaveManager.SaveData.CurrentGameScenePath, SaveManager.SaveData.DoorKey);

            Hide();
        }

        private void OnSettingsButtonClicked()
        {

        }

        private void OnExitButtonClicked() => Wait.Delay(this, 0.45f, Application.Quit);

        /// <summary>
        /// This dereferences newGameButton without the null check Awake uses, so it needs the
        /// button assigned.
        /// </summary>
        private GameObject GetFirstSelected() => newGameButton.gameObject;
    }

}
