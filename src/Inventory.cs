/*
 * Asset holding the inventory capacity and item list, read through static properties that get a
 * cached instance from SingletonAsset. GetItem loads an item from Resources by name and returns it
 * only when its slot matches.
 */
using UnityEngine;

namespace Melretec.EKP
{
    [CreateAssetMenu(fileName = "Inventory", menuName = "Civil/Inventory")]
    public sealed class Inventory : ScriptableObject
    {
        private const string ASSET_NAME = nameof(Inventory);
        private const string ASSET_PATH = "Assets/Game/Resources/Inventory.asset";

        private static Inventory _current;
        
        [SerializeField] private int capacity;
        [SerializeField] private DialogueItem[] items;

        public static int Capacity => Current.capacity;
        public static DialogueItem[] Items => Current.items;

        private static Inventory Current => SingletonAsset.Get(ref _current, ASSET_NAME, ASSET_PATH);

        public static DialogueItem GetItem(string name, int index)
        {
            // name is a path relative to a Resources folder.
            var item = Resources.Load<DialogueItem>(name);
            // Returns null both when nothing loads and when the item sits in another slot, for
            // example slot 2 when index is 3.
            if (item && item.Slot == index) return item;
            return null;
        }
    }
}
