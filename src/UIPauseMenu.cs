/*
 * Runs the in-game pause panel as a single instance. Awake registers it through Singleton.Make and
 * hooks the base show and hide routines: the game state becomes Pause when showing completes and
 * Gameplay when hiding completes. Awake also wires the button handlers and fills localized labels
 * that are refreshed on locale changes. Buttons are made non-interactable at Start and on each
 * Hide and enabled again only when the show routine completes. ToString reports the animator state
 * and the Resume button's flags.
 */
namespace Melretec.EKP
{
    using UnityEngine;
    using UnityEngine.Localization;
    using UnityEngine.Localization.Settings;

    public sealed class UIPauseMenu : UIBasePanel
    {
        /// <summary>
        /// Assigned through Singleton.Make in Awake and exposed through Instance.
        /// </summary>
        private static UIPauseMenu _instance;

        [SerializeField]
        private UIButtonText resumeButton;
        [SerializeField]
        private LocalizedString resumeTextReference;

        [SerializeField]
        private UIButtonText settingsButton;
        [SerializeField]
        private LocalizedString settingsTextReference;

        [SerializeField]
        private UIButtonText mainMenuButton;
        [SerializeField]
        private LocalizedString mainMenuTextReference;

        [SerializeField]
        private UIButtonText quitButton;
        [SerializeField]
        private LocalizedString quitTextReference;

        public static UIPauseMenu Instance => _instance;

        protected override void Awake()
        {
            base.Awake();

            // When Make returns false, the rest of Awake is skipped, so this copy gets no routine
            // callbacks, listeners or locale subscription. Removing the never-added locale handler
            // in OnDestroy is harmless in C#.
            if (!Singleton.Make(ref _instance, this))
                return;

            // Buttons are enabled only after showing completes, so nothing can be pressed while
            // the show animation plays.
            showRoutine.OnComplete(() => {
                GameManager.Instance.CurrentState = GameState.Pause;
                EnableAllButtons(true);
            });
            hideRoutine.OnComplete(() => GameManager.Instance.CurrentState = GameState.Gameplay);

            if (resumeButton)
                resumeButton.AddListener(HandleResumeClick);

            if (settingsButton)
                settingsButton.AddListener(HandleSettingsClick);

            if (mainMenuButton)
                mainMenuButton.AddListener(HandleMainMenuClick);

            if (quitButton)
                quitButton.AddListener(HandleQuitClick);

            SetTexts();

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

        void Start()
        {
            // This checks resumeButton for null, but EnableAllButtons and Show dereference every
            // button directly, so all four must be assigned.
            UIManager.CurrentSelectedObject = resumeButton ? resumeButton.gameObject : null;

            EnableAllButtons(false);
        }

        private void HandleResumeClick()
        {            
            // The state is Pause only after the show routine completes, so a resume request during
            // show or hide does nothing.
            if (GameManager.Instance.CurrentState != GameState.Pause)
                return;

            PauseManager.Current.Resume();
        }

        private void HandleSettingsClick()
        {
            // The panel is hidden before the reload so its hide routine is started before the
            // scene is reloaded.
            Hide();

            SceneManager.Instance.ReloadCurrentGameScene();
        }

        private void HandleMainMenuClick()
        {
            // Resetting comes before LoadScene, so the time scale is already reset when the main
            // menu scene starts loading.
            TimeManager.Instance.ResetTimeScale();

            SceneManager.Instance.LoadScene(SceneSettings.MainMenuScenePath);
        }

        private void HandleQuitClick()
        {
            Application.Quit();
        }

        public override void Show()
        {
            // Selection and cursor are set before base.Show, so the resume button is already the
            // selected object when the panel appears.
            UIManager.CurrentSelectedObject = resumeButton.gameObject;
            Cursor.visible = true;

            base.Show();
        }

        public override void Hide()
        {
            // Disabling comes before the hide animation starts, so no button can be clicked while
            // it plays.
            EnableAllButtons(false);
            
            base.Hide();
        }

        private static void SetText(UIButtonText button, LocalizedString textReference)
        {
            if (button)
                button.SetText(LocaleHandler.GetLocalizedString(textReference));
        }

        private void SetTexts()
        {
            SetText(resumeButton, resumeTextReference);
            SetText(settingsButton, settingsTextReference);
            SetText(mainMenuButton, mainMenuTextReference);
            SetText(quitButton, quitTextReference);
        }

        private void EnableAllButtons(bool value)
        {
            resumeButton.Interactable = value;
            settingsButton.Interactable = value;
            mainMenuButton.Interactable = value;
            quitButton.Interactable = value;
        }

        public override string ToString()
        {
            // Only animator layer 0 is read. Its short name hash is compared with the hashes of
            // Show, Hide and Invisible, and any other state reports None.
            int animationStateHash = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;

            string animationState =
                animationStateHash == Animator.StringToHash("Show") ? "Show" :
                animationStateHash == Animator.StringToHash("Hide") ? "Hide" :
                animationStateHash == Animator.StringToHash("Invisible") ? "Invisible" : "None";

            // Convert.ToInt32 prints each boolean as 1 or 0.
            return $"State: {animationState} | Resume: {{ Enabled:{System.Convert.ToInt32(resumeButton.enabled)}, " +
            $"Interactable:{System.Convert.ToInt32(resumeButton.Interactable)}";
        }
    }
}
