using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Sets the game state from a scene that cannot reference the GameManager (it lives in the
    /// managers' scene): forwards to GameManager.Instance.CurrentState.
    /// </summary>
    public sealed class GameStateSetter : MonoBehaviour
    {
        public void SetGameState(GameState state) => GameManager.Instance.CurrentState = state;
    }
}
