/*
 * Runs an inventory panel with one item slot per unit of inventory capacity, refilled from save
 * data each time it shows. It opens either from an inventory input during gameplay, which switches
 * the game to Menu state, or from a dialogue item node. In the dialogue case every slot becomes a
 * choice that stores the picked item on the node and resumes the dialogue. Input and dialogue
 * hooks attach when a game scene loads and detach before the next one. A close input either
 * resumes the dialogue or returns the game to Gameplay, depending on how the panel was opened.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.InputSystem;
using Debug = UnityEngine.Debug;

namespace Melretec.EKP
{
    public sealed class UIInventory : UIBasePanel
    {
        [SerializeField] private UIInventoryItem itemPrefab;
        [SerializeField] private RectTransform container;
        
        private UIInventoryItem[] _items;

        private bool _openFromDialogue;

        private bool _shown;
        
        protected override void Awake()
        {
            base.Awake();
            BuildItems(false);
            SceneManager.OnGameSceneLoaded += OnGameSceneLoaded;
            SceneManager.OnBeforeLoadGameScene += OnBeforeLoadGameScene;
        }
        
        /// <summary>
        /// Slots are created on first need and then reused; each pass reads the item name for slot
        /// i from save data again and assigns the matching item.
        /// </summary>
        private void BuildItems(bool show)
        {
            var capacity = Inventory.Capacity;

            _items ??= new UIInventoryItem[capacity];

            var firstSelected = false;
            for (var i = 0; i < capacity; i++)
            {
                if (!_items[i])
                {
                    _items[i] = Instantiate(itemPrefab, container);
                }

                var itemId = SaveManager.SaveData.GetItemName(i);

                _items[i].SetItem(Inventory.GetItem(itemId, i));

                // With show false, as in Awake, slots are filled but not shown or selected, and
                // empty slots are never shown.
                if (!show || !_items[i].Item)
                    continue;

                _items[i].Show();

                // Only the first non-empty slot takes focus; for example, with items in slots 2
                // and 4, slot 2 is selected.
                if (firstSelected)
                    continue;

                firstSelected = true;
                UIManager.CurrentSelectedObject = _items[i].gameObject;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SceneManager.OnGameSceneLoaded -= OnGameSceneLoaded;
            SceneManager.OnBeforeLoadGameScene -= OnBeforeLoadGameScene;
        }

        private void OnGameSceneLoaded()
        {
            InputIan.OnOpenInventory += OnOpenInventory;
            InputUI.OnCloseMenuPerformed += OnCloseMenuPerformed;
            DialogueManager.Instance.OnItemNode += OnItemNode;
        }

        private void OnBeforeLoadGameScene()
        {
            InputIan.OnOpenInventory -= OnOpenInventory;
            InputUI.OnCloseMenuPerformed -= OnCloseMenuPerformed;
            DialogueManager.Instance.OnItemNode -= OnItemNode;
        }

        private void OnOpenInventory(InputAction.CallbackContext context)
        {
            // Opens only from Gameplay state while not shown, and switches it to Menu. A plain close
            // switches it back.
            if (GameManager.Instance.CurrentState != GameState.Gameplay || _shown)
                return;
            
            GameManager.Instance.CurrentState = GameState.Menu;
            Show();
        }

        private void OnCloseMenuPerformed(InputAction.CallbackContext context)
        {
            if (!_shown)
                return;

            // Closing during an item choice resumes the dialogue without storing a selection and
            // removes the slot listeners.
            if (_openFromDialogue)
            {
                _openFromDialogue = false;
                RemoveAllListeners();
                DialogueManager.Instance.Show();
                DialogueManager.Instance.Next();
            }
            else
            {
                GameManager.Instance.CurrentState = GameState.Gameplay;
            }
            
            Hide();
        }

        private void OnItemNode(DialogueItemNode itemNode)
        {
            // Each slot's old listeners are removed first, so only this node's selection runs.
            _openFromDialogue = true;
            
            foreach (var uiItem in _items)
            {
                uiItem.RemoveAllListeners();
                uiItem.AddListener(() =>
                {
                    _openFromDialogue = false;
                    RemoveAllListeners();
                    Hide();
                    // The picked item is stored on the node before the dialogue is shown again and
                    // advanced.
                    itemNode.SelectedItem = uiItem.Item;
                    DialogueManager.Instance.Show();
                    DialogueManager.Instance.Next();
                });
            }
                    
            // Unlike the input path, the game state is not changed here.
            Show();
        }
        
        public override void Show()
        {
            base.Show();
            _shown = true;
            // The slots are rebuilt after base.Show so they reflect the current save data and the
            // first item gets focus.
            BuildItems(true);
        }

        public override void Hide()
        {
            base.Hide();
            _shown = false;

            foreach (var item in _items)
            {
                // Only visible slots are told to hide, since empty slots were never shown.
                if (!item.Visible)
                    continue;
                
                item.Hide();
            }
        }

        private void RemoveAllListeners()
        {
            foreach (var item in _items)
            {
                item.RemoveAllListeners();
            }
        }
    }
}
