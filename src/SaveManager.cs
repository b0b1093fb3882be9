using UnityEngine;

namespace Melretec.EKP
{
    public sealed class SaveManager : MonoBehaviour
    {
        #region Variables

        [SerializeField] private bool clearDataOnAwake;
        [SerializeField] private bool saveOnEdit;

        private static SaveData _saveData;

        private static SaveManager _instance;

        #endregion

        #region Properties

        /// <summary>
        /// Read from disk lazily on first access, then shared statically across scenes.
        /// </summary>
        public static SaveData SaveData => _saveData ??= SaveFileHandler.Read();

        #endregion

        #region Functions

        private void Awake()
        {
            if (!Singleton.MakePersistent(ref _instance, this)) return;
            // Starts from fresh data, as when trying a scene in the editor.
            if (clearDataOnAwake) ResetData();
            // Each game scene entered is written, so Continue loads the last one and its door.
            SceneManager.OnGameSceneLoaded += WriteSaveData;
        }

        private void OnApplicationQuit() => WriteSaveData();

        /// <summary>
        /// Checks if save data is valid to be written.
        /// </summary>
        /// <returns>If the save data is valid.</returns>
        public static bool HasSaveData() => _saveData != null;

        /// <summary>
        /// Writes the data to the hard drive.
        /// </summary>
        public static void WriteSaveData()
        {
            var logEnabled = SaveSettings.Log;

            // Nothing is written unless SaveData was accessed, read or reset during this run.
            if (_saveData == null)
            {
                return;
            }

            SaveFileHandler.Write(_saveData);
        }

        public static void ReadSaveData() => _saveData = SaveFileHandler.Read();

        public static void ResetData() => _saveData = SaveFileHandler.Reset();

        #endregion
    }
}
