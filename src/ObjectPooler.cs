using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Contains an array of all the GameObjects desired to spawn.
    /// 
    /// This class MUST be contained in a dedicated scene object, otherwise multiple poolers or no pooler at all
    /// will be spawned.
    /// </summary>
    public sealed class ObjectPooler : MonoBehaviour
    {
        #region Variables

        [SerializeField] private Pool[] pools = new Pool[0];

        #endregion

        #region Properties

        public Pool[] Pools => pools;

        #endregion

        #region Functions

        /// <summary>
        /// Pools register with the manager only after a game scene has loaded, and leave before the
        /// next one loads.
        /// </summary>
        private void Awake()
        {
            SceneManager.OnGameSceneLoaded += OnGameSceneLoaded;
            SceneManager.OnBeforeLoadGameScene += OnBeforeLoadGameScene;
        }

        private void OnDestroy()
        {
            SceneManager.OnGameSceneLoaded -= OnGameSceneLoaded;
            SceneManager.OnBeforeLoadGameScene -= OnBeforeLoadGameScene;
        }

        /// <summary>
        /// The manager adds pools by tag, so tags must be unique across all registered poolers.
        /// </summary>
        private void OnGameSceneLoaded() => ObjectPoolerManager.Instance.AddPooler(this);

        private void OnBeforeLoadGameScene() => ObjectPoolerManager.Instance.RemovePooler(this);

        #endregion
    }
}
