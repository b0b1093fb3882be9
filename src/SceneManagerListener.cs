/*
 * Exposes the static SceneManager events as inspector UnityEvents, so responses to scene loads and
 * transitions can be wired without code.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    public sealed class SceneManagerListener : MonoBehaviour
    {
        #region Unity Methods

        /// <summary>
        /// Subscribes in Awake and unsubscribes in OnDestroy, not in OnEnable and OnDisable, so the
        /// events still fire while the component is disabled, and the static events drop the
        /// reference once the object is gone.
        /// </summary>
        private void Awake()
        {
            SceneManager.OnGameSceneLoaded += OnGameSceneLoaded;
            SceneManager.OnBeforeLoadGameScene += OnBeforeLoadGameScene;
            SceneManager.OnTransitionCompleted += OnTransitionCompleted;
        }

        private void OnDestroy()
        {
            SceneManager.OnGameSceneLoaded -= OnGameSceneLoaded;
            SceneManager.OnBeforeLoadGameScene -= OnBeforeLoadGameScene;
            SceneManager.OnTransitionCompleted -= OnTransitionCompleted;
        }

        #endregion

        #region Private Methods

        private void OnGameSceneLoaded() =>
            onGameSceneLoaded?.Invoke();

        private void OnBeforeLoadGameScene() =>
            onBeforeLoadGameScene?.Invoke();

        private void OnTransitionCompleted() =>
            onTransitionCompleted?.Invoke();

        #endregion
        
        #region Inspector Fields

        [SerializeField] private UnityEvent onBeforeLoadGameScene;
        [SerializeField] private UnityEvent onGameSceneLoaded;
        [SerializeField] private UnityEvent onTransitionCompleted;

        #endregion
    }
}
