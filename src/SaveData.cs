using System;
using System.Collections.Generic;
using UnityEngine;

namespace Melretec.EKP
{
    /// <summary>
    /// What a save holds: flags, items by slot, values keyed by a GuidComponent's guid, and the
    /// game scene and door to continue from.
    /// </summary>
    [Serializable]
    public sealed class SaveData
    {
        [Serializable]
        private sealed class GuidBool
        {
            public string guid;
            public bool value;
        }

        [Serializable]
        private sealed class GuidInt
        {
            public string guid;
            public int value;
        }

        [SerializeField] private List<int> flags = new List<int>();
        [Tooltip("Item asset names by slot; an empty name is an empty slot.")]
        [SerializeField] private List<string> items = new List<string>();
        [SerializeField] private List<GuidBool> bools = new List<GuidBool>();
        [SerializeField] private List<GuidInt> ints = new List<GuidInt>();
        [SerializeField] private string currentGameScenePath = "";
        [SerializeField] private Letter doorKey;

        /// <summary>
        /// Resources path of the GameScene to continue from.
        /// </summary>
        public string CurrentGameScenePath
        {
            get => currentGameScenePath;
            set => currentGameScenePath = value;
        }

        public Letter DoorKey
        {
            get => doorKey;
            set => doorKey = value;
        }

        public bool HasFlag(int flag) => flags.Contains(flag);

        public void AddFlag(int flag)
        {
            if (!flags.Contains(flag)) flags.Add(flag);
        }

        public bool HasItem(DialogueItem item) => GetItemName(item.Slot) == item.name;

        /// <summary>
        /// Puts the item in its slot. Returns false when the slot already holds it.
        /// </summary>
        public bool AddItem(DialogueItem item)
        {
            if (HasItem(item)) return false;
            while (items.Count <= item.Slot) items.Add("");
            items[item.Slot] = item.name;
            return true;
        }

        /// <summary>
        /// The asset name of the item in a slot, or null when the slot is empty.
        /// </summary>
        public string GetItemName(int slot) =>
            slot < items.Count && !string.IsNullOrEmpty(items[slot]) ? items[slot] : null;

        public bool GetBool(Guid guid, bool defaultValue)
        {
            var entry = bools.Find(b => b.guid == guid.ToString());
            return entry?.value ?? defaultValue;
        }

        public int GetInt(Guid guid) => ints.Find(i => i.guid == guid.ToString())?.value ?? 0;
    }
}
