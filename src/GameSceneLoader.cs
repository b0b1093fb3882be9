using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Loads a game scene through the SceneManager: its own target, or one given by path.
    /// </summary>
    public sealed class GameSceneLoader : SceneLoader
    {
        [SerializeField] private GameScene gameScene;
        [SerializeField] private Letter doorKey;

        public override bool TryLoad() => SceneManager.Instance.LoadGameScene(gameScene, doorKey);

        /// <summary>
        /// Loads the GameScene asset at a Resources path and exits at the door of that key.
        /// </summary>
        public bool LoadGameScene(string gameScenePath, Letter targetDoorKey) =>
            SceneManager.Instance.LoadGameScene(Resources.Load<GameScene>(gameScenePath), targetDoorKey);
    }
}
