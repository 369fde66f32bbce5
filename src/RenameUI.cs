/*
 * Manages one rename panel built with Jotunn's GUIManager and shared through static fields.
 * CreatePanel builds a hidden wood panel with a title, an input field and Rename, Reset and Cancel
 * buttons. Open fills the panel for an item and the grid it came from, shows it and blocks game
 * input. Each button calls RenameData and then Close, which hides the panel, forgets the item and
 * unblocks input; Plugin.Update also calls Close when the inventory hides.
 */
using Jotunn.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace WeaponRename
{
    internal static class RenameUI
    {
        private const float PanelWidth = 380f;
        private const float PanelHeight = 200f;

        private static GameObject panel;
        private static InputField nameInput;
        /// <summary>
        /// The item being renamed and the inventory of the grid it was clicked in. Open sets them;
        /// Close and CreatePanel clear them.
        /// </summary>
        private static ItemDrop.ItemData currentItem;
        private static Inventory currentInventory;
        /// <summary>
        /// Tracks whether this class currently holds an input block, so block and unblock requests
        /// stay paired.
        /// </summary>
        private static bool inputBlocked;

        internal static bool IsOpen => panel != null && panel.activeSelf;

        internal static void OnCustomGuiAvailable()
        {
            CreatePanel();
        }

        internal static void Open(ItemDrop.ItemData item, InventoryGrid grid)
        {
            if (item == null)
            {
                return;
            }

            if (GUIManager.Instance == null || GUIManager.CustomGUIFront == null)
            {
                Jotunn.Logger.LogWarning("Rename UI is not ready yet.");
                return;
            }

            // Built lazily if the GUI event has not built it yet, then checked again because
            // CreatePanel returns early when there is no GUI root.
            if (panel == null)
            {
                CreatePanel();
            }

            if (panel == null || nameInput == null)
            {
                return;
            }

            currentItem = item;
            currentInventory = grid != null ? grid.m_inventory : null;
            // Read on each open, so a changed synced limit applies the next time the panel opens.
            nameInput.characterLimit = PluginConfig.NameCharacterLimit.Value;
            // Prefilled with the custom name, or with the localized vanilla name when none is set.
            nameInput.text = RenameData.GetDisplayName(item, true);
            panel.SetActive(true);
            // Moving the panel to the end of its parent's children draws it above the other custom
            // GUI.
            panel.transform.SetAsLastSibling();
            nameInput.ActivateInputField();
            nameInput.Select();
            SetInputBlocked(true);
        }

        internal static void Close()
        {
            if (panel != null)
            {
                panel.SetActive(false);
            }

            currentItem = null;
            currentInventory = null;
            SetInputBlocked(false);
        }

        private static void CreatePanel()
        {
            if (GUIManager.Instance == null || GUIManager.CustomGUIFront == null)
            {
                return;
            }

            // Any open edit is dropped and the input block released before the rebuild, since the
            // old panel and its listeners are destroyed below.
            currentItem = null;
            currentInventory = null;
            SetInputBlocked(false);

            if (panel != null)
            {
                Object.Destroy(panel);
                panel = null;
                nameInput = null;
            }

            Transform parent = GUIManager.CustomGUIFront.transform;
            panel = GUIManager.Instance.CreateWoodpanel(
                parent,
                new Vector2(0.5f, 0.5f),
                new Vector2(0.5f, 0.5f),
                Vector2.zero,
                PanelWidth,
                PanelHeight,
                draggable: false);
            panel.SetActive(false);

            GUIManager.Instance.CreateText(
                text: "Rename weapon",
                parent: panel.transform,
                anchorMin: new Vector2(0.5f, 1f),
                anchorMax: new Vector2(0.5f, 1f),
                position: new Vector2(0f, -36f),
                font: GUIManager.Instance.AveriaSerifBold,
                fontSize: 20,
                color: GUIManager.Instance.ValheimOrange,
                outline: true,
                outlineColor: Color.black,
                width: 340f,
                height: 36f,
                addContentSizeFitter: false);

            GameObject inputGo = GUIManager.Instance.CreateInputField(
                parent: panel.transform,
                anchorMin: new Vector2(0.5f, 0.5f),
                anchorMax: new Vector2(0.5f, 0.5f),
                position: new Vector2(0f, 10f),
                contentType: InputField.ContentType.Standard,
                placeholderText: "Weapon name...",
                fontSize: 16,
                width: 320f,
                height: 32f);
            nameInput = inputGo.GetComponent<InputField>();

            // The buttons are 100 wide at x −110, 0 and 110 from the bottom centre, so they span
            // −160..−60, −50..50 and 60..160, leaving 10-unit gaps.
            Button renameButton = CreateFooterButton("Rename", new Vector2(-110f, 32f), 100f);
            renameButton.onClick.AddListener(ApplyRename);

            Button resetButton = CreateFooterButton("Reset", new Vector2(0f, 32f), 100f);
            resetButton.onClick.AddListener(ResetName);

            Button cancelButton = CreateFooterButton("Cancel", new Vector2(110f, 32f), 100f);
            cancelButton.onClick.AddListener(Close);
        }

        private static Button CreateFooterButton(string label, Vector2 anchoredPosition, float width)
        {
            GameObject go = GUIManager.Instance.CreateButton(
                text: label,
                parent: panel.transform,
                anchorMin: new Vector2(0.5f, 0f),
                anchorMax: new Vector2(0.5f, 0f),
                position: anchoredPosition,
                width: width,
                height: 32f);
            return go.GetComponent<Button>();
        }

        private static void ApplyRename()
        {
            if (currentItem == null)
            {
                Close();
                return;
            }

            // The item may have been moved or dropped since Open, so it is checked against the
            // inventories again before anything is written.
            if (!IsItemStillAvailable(currentItem))
            {
                Message("That weapon is no longer in this inventory.");
                Close();
                return;
            }

            string newName = nameInput != null ? nameInput.text.Trim() : string.Empty;
            // Empty input keeps the panel open and shows a hint; clearing a name goes through
            // Reset instead.
            if (string.IsNullOrEmpty(newName))
            {
                Message("Enter a name, or use Reset to restore the default.");
                return;
            }

            RenameData.SetCustomName(currentItem, newName, currentInventory);
            Close();
        }

        private static void ResetName()
        {
            if (currentItem == null)
            {
                Close();
                return;
            }

            if (!IsItemStillAvailable(currentItem))
            {
                Message("That weapon is no longer in this inventory.");
                Close();
                return;
            }

            RenameData.ClearCustomName(currentItem, currentInventory);
            Close();
        }

        private static bool IsItemStillAvailable(ItemDrop.ItemData item)
        {
            // Checks the grid's inventory, then the local player's, then the open container's; the
            // item counts as available if any of them holds it.
            if (currentInventory != null && currentInventory.ContainsItem(item))
            {
                return true;
            }

            Player player = Player.m_localPlayer;
            if (player != null)
            {
                Inventory own = player.GetInventory();
                if (own != null && own.ContainsItem(item))
                {
                    return true;
                }
            }

            InventoryGui inventoryGui = InventoryGui.instance;
            Container container = inventoryGui != null ? inventoryGui.m_currentContainer : null;
            return container != null && container.m_inventory != null && container.m_inventory.ContainsItem(item);
        }

        private static void Message(string text)
        {
            Player player = Player.m_localPlayer;
            if (player != null)
            {
                player.Message(MessageHud.MessageType.Center, text);
            }
        }

        private static void SetInputBlocked(bool blocked)
        {
            // Repeated Close calls, such as one from Update and one from a button, therefore send
            // no extra unblock.
            if (blocked == inputBlocked)
            {
                return;
            }

            GUIManager.BlockInput(blocked);
            inputBlocked = blocked;
        }
    }
}
