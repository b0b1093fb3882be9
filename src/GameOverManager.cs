/*
 * Switches to a death camera and the menu state when the mecha's die state starts. Its hooks are
 * wired per game scene. After a load the die camera is registered at the lowest priority and
 * OnDieStarted joins the mecha's DieState. Before the next load both steps are undone.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;

namespace Melretec.EKP
{
    public sealed class GameOverManager : MonoBehaviour
    {
        #region Variables

        private static GameOverManager _instance;

        [SerializeField] private SortingLayer mechaTargetLayer;
        [SerializeField] private int mechaTargetLayerOrder;

        [SerializeField] private CinemachineVirtualCamera dieCamera;
        [SerializeField] private UnityEvent onGameOver;

        #endregion

        #region Events

        /// <summary>
        /// Code listeners go onto the same UnityEvent as those set in the inspector, so invoking
        /// onGameOver raises both.
        /// </summary>
        public event UnityAction OnGameOver
        {
            add => onGameOver.AddListener(value);
            remove => onGameOver.RemoveListener(value);
        }

        #endregion

        #region Properties

        public static GameOverManager Instance => _instance;

        #endregion

        #region Functions

        private void Awake()
        {
            // The scene hooks are subscribed only when Singleton.Make returns true.
            if (!Singleton.Make(ref _instance, this)) return;
            SceneManager.OnGameSceneLoaded += OnGameSceneLoaded;
            SceneManager.OnBeforeLoadGameScene += OnBeforeLoadGameScene;
        }

        private void OnDestroy()
        {
            SceneManager.OnGameSceneLoaded -= OnGameSceneLoaded;
            SceneManager.OnBeforeLoadGameScene -= OnBeforeLoadGameScene;
        }

        private void OnGameSceneLoaded()
        {
            CameraManager.Instance.RegisterVirtualCamera(dieCamera);
            CameraManager.Instance.SetPriorityBottom(dieCamera);
            MechaController.Instance.DieState.OnStart += OnDieStarted;
        }

        private void OnBeforeLoadGameScene()
        {
            CameraManager.Instance.UnregisterVirtualCamera(dieCamera);
            MechaController.Instance.DieState.OnStart -= OnDieStarted;
        }

        private void OnDieStarted()
        {
            GameManager.Instance.CurrentState = GameState.Menu;
            CameraManager.Instance.SetPriorityTop(dieCamera);
            // The camera ignores time scale and the mecha animator runs on unscaled time, so both
            // keep moving if game time is slowed or stopped. The mecha's sprite also moves to the
            // configured sorting layer and order.
            CameraManager.Instance.IgnoreTimeScale(true);
            MechaController.Instance.Visual.SetSortingLayer((int)mechaTargetLayer, mechaTargetLayerOrder);
            MechaController.Instance.Visual
                .SetUpdateMode(AnimatorUpdateMode.UnscaledTime);
            onGameOver?.Invoke();
        }

        #endregion
    }
}
