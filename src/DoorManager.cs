/*
 * Sends the player out through the door whose key matches a target letter, both after a game scene
 * loads and after an in-scene door transition. On load the key is read from SceneManager, while
 * TransitionToDoor sets it directly and runs a close, exit and open sequence. That sequence uses
 * the TransitionPlayer, which is only cached once OnGameSceneLoaded has fired.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Melretec.EKP
{
    public sealed class DoorManager : MonoBehaviour
    {
        #region Variables

        private Letter _targetDoorKey;

        private Door[] _doors;
        private TransitionPlayer _transitionPlayer;

        #endregion

        #region Functions

        private void Awake()
        {
            _doors = GetComponentsInChildren<Door>();
            SceneManager.OnGameSceneLoaded += OnGameSceneLoadedEvent;
        }

        private void OnDestroy() => SceneManager.OnGameSceneLoaded -= OnGameSceneLoadedEvent;

        private void OnGameSceneLoadedEvent()
        {
            _transitionPlayer = TransitionPlayer.Instance;
            _targetDoorKey = SceneManager.Instance.TargetDoorKey;
            ExitTargetDoor();
        }

        public void ExitTargetDoor()
        {
            // Letter.None means no door was requested. For any other key, First needs a child door
            // with that key, or it throws.
            if (!SceneManager.Instance) return;
            // ReSharper disable once Unity.PerformanceCriticalCodeInvocation
            if (_targetDoorKey == Letter.None) return;

            // ReSharper disable once Unity.PerformanceCriticalCodeInvocation
            var currentDoor = _doors.First(d => d.Key == _targetDoorKey);
            currentDoor.ExitDoor();
        }

        public void TransitionToDoor(Letter doorKey)
        {
            _targetDoorKey = doorKey;
            StartCoroutine(AwaitTransition());
        }

        private IEnumerator AwaitTransition()
        {
            // Game time runs at 1% while the screen closes. The state is reset from the current
            // game scene before the exit, and time returns to normal before the screen opens.
            TimeManager.Instance.SetScale(0.01f);

            yield return _transitionPlayer.AwaitClose();
            GameManager.Instance.CurrentState = SceneManager.CurrentGameScene.InitialGameState;
            ExitTargetDoor();
            TimeManager.Instance.ResetTimeScale();
            yield return _transitionPlayer.AwaitOpen();
        }

        #endregion
    }
}
