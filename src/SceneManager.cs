/*
 * Loads game scenes behind a screen transition and reports loading progress. AwaitLoading closes
 * the transition and raises OnBeforeLoadGameScene, then swaps everything for the loading scene. It
 * adds each scene of the GameScene additively, makes the GameScene's scene active and unloads the
 * loading scene. It then sets the game state and raises OnGameSceneLoaded before opening again.
 * Only one load runs at a time, guarded by the shared coroutine handler, and the static events let
 * per-scene managers unregister before a load and register after it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Melretec.EKP
{
    public sealed class SceneManager : MonoBehaviour, IHasProgress
    {
        #region Variables

        private static SceneManager _instance;
        private static GameScene _currentGameScene;

        private float _currentProgress;
        private float _totalProgress;
        private CoroutineHandler _coroutineHandler;
        private readonly List<AsyncOperation> _loadOperations = new List<AsyncOperation>();

        #endregion

        #region Properties

        public static SceneManager Instance => _instance;

        public static GameScene CurrentGameScene => _currentGameScene;
        public Letter TargetDoorKey { get; private set; }

        public static Scene CurrentActiveScene => UnityEngine.SceneManagement.SceneManager.GetActiveScene();

        /// <summary>
        /// Enumerated lazily, so it lists the scenes loaded when it is iterated.
        /// </summary>
        public static IEnumerable<Scene> LoadedScenes
        {
            get
            {
                for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
                {
                    yield return UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
                }
            }
        }

        // 0 < _currentProgress / _totalProgress < 1
        public float ProgressNormalized => _currentProgress / _totalProgress;

        #endregion

        #region Events

        public event UnityAction<float> OnProgressUpdated;
        public static event UnityAction OnBeforeLoadGameScene;
        public static event UnityAction OnGameSceneLoaded;
        public static event UnityAction OnTransitionCompleted;

        #endregion

        #region Functions

        private void Awake()
        {
            Singleton.MakePersistent(ref _instance, this);
            _coroutineHandler = new CoroutineHandler(this);
        }

        public bool LoadScene(string scenePath)
        {
            // Returns false while a load is running. Clearing the current GameScene makes
            // ReloadCurrentGameScene do nothing after a plain scene load.
            if (_coroutineHandler.IsActive) return false;
            _currentGameScene = default;
            _coroutineHandler.Play(AwaitLoadingSingle(scenePath));
            return true;
        }

        public bool LoadGameScene(GameScene gameScene, Letter doorKey = Letter.None)
        {
            // Fails on a missing GameScene or while a load is running. _totalProgress is the
            // GameScene's Count, and a doorKey of None means DoorManager exits no door.
            if (!gameScene) return false;
            if (_coroutineHandler.IsActive) return false;
            TargetDoorKey = doorKey;
            _currentProgress = 0;
            _totalProgress = gameScene.Count;
            _currentGameScene = gameScene;
            _coroutineHandler.Play(AwaitLoading());
            return true;
        }

        private IEnumerator AwaitLoading()
        {
            // Game time runs at 1% until ResetTimeScale after OnGameSceneLoaded. SetScale also
            // stops any running time-scale transition.
            TimeManager.Instance.SetScale(0.01f);
            yield return TransitionPlayer.Instance.AwaitClose();
            OnBeforeLoadGameScene?.Invoke();
            yield return Wait.ForUpdate;

            // Single mode replaces every open scene with the loading scene, which becomes the
            // active scene.
            var loadingSceneOperation =
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(SceneSettings.LoadingScenePath,
                    LoadSceneMode.Single);

            yield return Wait.Until(() => loadingSceneOperation.isDone);

            foreach (string scene in _currentGameScene.ScenesToLoad)
            {
                _loadOperations.Add(
                    UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive));
            }

            for (int i = 0; i < _loadOperations.Count; i++)
            {
                // Example: with a Count of 3, the second scene (i = 1) at progress 0.5 gives 1.5,
                // so 0.5 is reported. A scene already done at its first check reports nothing.
                while (!_loadOperations[i].isDone)
                {
                    // Scenes already loaded count whole, plus this scene's share.
                    _currentProgress = i + _loadOperations[i].progress;
                    OnProgressUpdated?.Invoke(ProgressNormalized);
                    yield return Wait.ForUpdate;
                }

                // Drops the fraction left from the last polled frame; the next scene's first poll
                // sets the value anew.
                _currentProgress = Mathf.Floor(_currentProgress);
            }

            _loadOperations.Clear();
            // The loading scene is still active here, and the GameScene's scene is made active
            // before the loading scene is unloaded.
            var lastScene = CurrentActiveScene;
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(_currentGameScene.Scene);
            var unloadOperation = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(lastScene);
            yield return Wait.Until(() => unloadOperation.isDone);

            // The setter ignores None and mixed flag values, leaving the state as it was.
            GameManager.Instance.CurrentState = _currentGameScene.InitialGameState;
            OnGameSceneLoaded?.Invoke();
            TimeManager.Instance.ResetTimeScale();
            yield return TransitionPlayer.Instance.AwaitOpen();
            OnTransitionCompleted?.Invoke();
        }

        /// <summary>
        /// Loads a scene in single mode without the loading scene, progress, time scaling or a
        /// state change. It still raises the same events, so per-scene managers unregister and
        /// register.
        /// </summary>
        private static IEnumerator AwaitLoadingSingle(string scenePath)
        {
            yield return TransitionPlayer.Instance.AwaitClose();
            OnBeforeLoadGameScene?.Invoke();
            yield return Wait.ForUpdate;
            var loadingSceneOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scenePath);
            yield return Wait.Until(() => loadingSceneOperation.isDone);
            OnGameSceneLoaded?.Invoke();
            yield return TransitionPlayer.Instance.AwaitOpen();
            OnTransitionCompleted?.Invoke();
        }

        public void ReloadCurrentGameScene()
        {
            if (_currentGameScene)
            {
                // Reuses the last target door key, so the same door is exited again.
                LoadGameScene(_currentGameScene, TargetDoorKey);
            }
        }

        #endregion
    }
}
