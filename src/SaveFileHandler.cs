using System.IO;
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// Reads and writes the save file, as JSON under Application.persistentDataPath.
    /// </summary>
    public static class SaveFileHandler
    {
        private const string FILE_NAME = "save.json";

        private static string FilePath => Path.Combine(Application.persistentDataPath, FILE_NAME);

        /// <summary>
        /// The saved data, or null when no save exists.
        /// </summary>
        public static SaveData Read()
        {
            if (!File.Exists(FilePath)) return null;
            return JsonUtility.FromJson<SaveData>(File.ReadAllText(FilePath));
        }

        /// <summary>
        /// Writes the data. Inside a game scene the save also records it and the door it was
        /// entered by, to continue from there.
        /// </summary>
        public static void Write(SaveData data)
        {
            if (SceneManager.CurrentGameScene)
            {
                data.CurrentGameScenePath = SceneManager.CurrentGameScene.name;
                data.DoorKey = SceneManager.Instance.TargetDoorKey;
            }

            File.WriteAllText(FilePath, JsonUtility.ToJson(data, true));
        }

        /// <summary>
        /// Fresh data for a new game. The file keeps the old save until the next write.
        /// </summary>
        public static SaveData Reset() => new SaveData();
    }
}
