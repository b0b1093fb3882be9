using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Play;
using Stubs;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Melretec.EKP.Tests
{
    /// <summary>Starts the game as a player does and drives it as the player's devices.</summary>
    public static class Game
    {
        /// <summary>
        /// A fresh start of the player: static state as a new process has it (Unity's domain
        /// reload), the first scene loaded and one frame run. Each run gets its own save folder
        /// unless one is given.
        /// </summary>
        public static void Boot(string dataDir = null, bool clearSave = false)
        {
            Scenes.ClearSave = clearSave;
            dataDir ??= Path.Combine(Path.GetTempPath(), "EKP-tests", Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("EKP_DATA_DIR", dataDir);
            Engine.Reset();
            ResetStatics();
            Scenes.Boot();
            Engine.Step();
        }

        private static void ResetStatics()
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var type in typeof(GameManager).Assembly.GetTypes().Where(t => !t.Name.Contains('<') && !t.IsGenericTypeDefinition))
            {
                var fields = type.GetFields(flags).Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
                foreach (var field in fields)
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                if (fields.Length > 0) type.TypeInitializer?.Invoke(null, null);
            }
        }

        /// <summary>Boots, presses New Game and waits until the first level has loaded.</summary>
        public static MechaController NewGame()
        {
            Boot();
            Click("NewGameButton");
            Engine.RunFor(3f);
            return MechaController.Instance;
        }

        public static void Click(string name)
        {
            EventSystem.current.Click(GameObject.Find(name));
            Engine.Step();
        }

        /// <summary>Holds a stick or the arrow keys in a direction (zero lets go).</summary>
        public static void Move(float x, float y = 0) => Engine.SetValue("<Keyboard>/arrows", new Vector2(x, y));

        /// <summary>Presses a control for one frame and lets go.</summary>
        public static void Tap(string control)
        {
            Engine.Press(control);
            Engine.Step();
            Engine.Release(control);
        }

        /// <summary>Runs frames until the condition holds or the time runs out; true when it held.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 3f)
        {
            for (float t = 0; t < seconds; t += 1f / 60f)
            {
                if (condition()) return true;
                Engine.Step();
            }
            return condition();
        }
    }
}
