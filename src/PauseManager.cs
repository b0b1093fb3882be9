/*
 * Toggles the game between Pause and the state before it whenever the pause input fires. While
 * paused, game time is stopped and the pause menu is shown.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    public sealed class PauseManager : MonoBehaviour
    {
        #region Variables

        private static PauseManager _current;

        #endregion

        #region Properties

        public static PauseManager Current => _current;

        #endregion

        #region Events

        public event UnityAction OnPause;
        public event UnityAction OnResume;

        #endregion

        #region Functions

        private void Awake()
        {
            Singleton.Make(ref _current, this);
            InputPause.OnPausePerformed += OnPausePerformed;
        }

        private void OnDestroy() => InputPause.OnPausePerformed -= OnPausePerformed;

        private void OnPausePerformed()
        {
            if (!GameManager.Instance)
            {
                Debug.LogWarning(nameof(PauseManager) + ": GameManager not found.");
                return;
            }

            // Pause is a single GameManager state, so the same input resumes when Pause is current
            // and pauses otherwise.
            if (GameManager.Instance.CurrentState == GameState.Pause)
            {
                Resume();
                return;
            }

            Pause();
        }

        public void Pause()
        {
            GameManager.Instance.CurrentState = GameState.Pause;
            // SetScale also stops any running time-scale transition, so time stays at zero.
            TimeManager.Instance.SetScale(0f);
            UIPauseMenu.Instance.Show();
            OnPause?.Invoke();
        }

        public void Resume()
        {
            // GameManager recorded the state before Pause as the previous state, so that state
            // comes back. Time scale is set to 1 whatever it was before pausing.
            GameManager.Instance.SetToPreviousState();
            TimeManager.Instance.SetScale(1f);
            UIPauseMenu.Instance.Hide();
            OnResume?.Invoke();
        }

        #endregion
    }
}
