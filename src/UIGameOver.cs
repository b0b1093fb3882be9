/*
 * Runs the game-over panel. When GameOverManager raises its game-over event, it shows the cursor
 * and the panel, and after the show animation it selects the retry button. Retry hides the panel
 * and reloads the current game scene; the main menu button hides it and loads the main menu scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Melretec.EKP
{
    public sealed class UIGameOver : UIBasePanel
    {
        [SerializeField] private Button retryButton;
        [SerializeField] private Button mainMenuButton;

        protected override void Awake()
        {
            base.Awake();
            showRoutine.OnComplete(() => UIManager.CurrentSelectedObject = retryButton.gameObject);
            retryButton.onClick.AddListener(OnRetryButtonClicked);
            mainMenuButton.onClick.AddListener(OnMainMenuButtonClicked);
        }

        private void OnRetryButtonClicked()
        {
            Hide();
            SceneManager.Instance.ReloadCurrentGameScene();
        }

        private void OnMainMenuButtonClicked()
        {
            Hide();
            SceneManager.Instance.LoadScene(SceneSettings.MainMenuScenePath);
        }

        private void Start()
        {
            // Subscribing in Start requires GameOverManager.Instance to exist by then.
            GameOverManager.Instance.OnGameOver += OnGameOver;
        }

        protected override void OnDisable()
        {
            GameOverManager.Instance.OnGameOver -= OnGameOver;
        }

        private void OnGameOver()
        {
            Cursor.visible = true;
            Show();
        }
    }
}
