/*
 * Describes a level as an asset: a list of scene paths to load additively in order, the path of
 * the one to make active, and the game state to start in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melretec.EKP
{
    /// <summary>
    /// A playable level made of several scenes, loaded together additively.
    /// </summary>
    [CreateAssetMenu(fileName = "GameScene", menuName = "EKP/Game Scene")]
    public sealed class GameScene : ScriptableObject
    {
        [Tooltip("Scene paths loaded additively, in this order.")]
        [SerializeField] private string[] scenesToLoad;
        [Tooltip("The scene made active once all are loaded. It must be one of scenesToLoad.")]
        [SerializeField] private string activeScenePath;
        [SerializeField] private GameState initialGameState = GameState.Gameplay;

        /// <summary>
        /// Number of scenes to load.
        /// </summary>
        public int Count => scenesToLoad.Length;
        public IEnumerable<string> ScenesToLoad => scenesToLoad;
        /// <summary>
        /// Looked up by path on each read; Unity gives back an invalid Scene while that path is not
        /// loaded.
        /// </summary>
        public Scene Scene => UnityEngine.SceneManagement.SceneManager.GetSceneByPath(activeScenePath);
        public GameState InitialGameState => initialGameState;
    }
}
