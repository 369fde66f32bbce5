/*
 * Stores a weapon's custom name in the item's m_customData under CustomNameKey and works out
 * display names from it. Reads fall back to the item's shared name, localized on request. Writes
 * trim and cap the name, mark each inventory holding the item as changed, and notify
 * EquippedNameSync, so the UI and the published equipped name follow. An empty name clears the
 * entry instead of being stored.
 */
using System.Collections.Generic;

namespace WeaponRename
{
    internal static class RenameData
    {
        internal const string CustomNameKey = "WeaponRename.Name";

        internal static bool TryGetCustomName(ItemDrop.ItemData item, out string name)
        {
            name = null;
            if (item?.m_customData == null)
            {
                return false;
            }

            if (!item.m_customData.TryGetValue(CustomNameKey, out string stored))
            {
                return false;
            }

            // An empty stored value counts as no custom name, so callers never get an empty title
            // from it.
            if (string.IsNullOrEmpty(stored))
            {
                return false;
            }

            name = stored;
            return true;
        }

        internal static string GetDisplayName(ItemDrop.ItemData item, bool localize)
        {
            if (item?.m_shared == null)
            {
                return string.Empty;
            }

            if (TryGetCustomName(item, out string custom))
            {
                return custom;
            }

            string vanillaName = item.m_shared.m_name ?? string.Empty;
            // localize false returns the raw shared name, as the tooltip title uses; the raw name
            // is also returned while Localization is not available.
            if (!localize || Localization.instance == null)
            {
                return vanillaName;
            }

            return Localization.instance.Localize(vanillaName);
        }

        internal static string GetVanillaDisplayName(ItemDrop.ItemData item)
        {
            if (item?.m_shared == null)
            {
                return string.Empty;
            }

            string name = item.m_shared.m_name ?? string.Empty;
            if (Localization.instance == null)
            {
                return name;
            }

            return Localization.instance.Localize(name);
        }

        internal static bool SetCustomName(ItemDrop.ItemData item, string name, Inventory sourceInventory = null)
        {
            if (item == null)
            {
                return false;
            }

            // The dictionary is created before the empty-name check, so even a clear leaves an
            // empty m_customData on the item.
            if (item.m_customData == null)
            {
                item.m_customData = new Dictionary<string, string>();
            }

            string trimmed = name?.Trim() ?? string.Empty;
            if (string.IsNullOrEmpty(trimmed))
            {
                return ClearCustomName(item, sourceInventory);
            }

            int limit = PluginConfig.NameCharacterLimit.Value;
            // E.g. with a limit of 40, a trimmed 50-character name keeps its first 40 characters.
            if (trimmed.Length > limit)
            {
                trimmed = trimmed.Substring(0, limit);
            }

            item.m_customData[CustomNameKey] = trimmed;
            // Store first, then refresh inventories, then republish, so the published name reads
            // the new value.
            MarkDirty(item, sourceInventory);
            EquippedNameSync.OnItemChanged(item);
            return true;
        }

        internal static bool ClearCustomName(ItemDrop.ItemData item, Inventory sourceInventory = null)
        {
            if (item?.m_customData == null)
            {
                return false;
            }

            // Only a real removal triggers the refresh and republish; clearing an unnamed item
            // returns false and does nothing else.
            bool removed = item.m_customData.Remove(CustomNameKey);
            if (removed)
            {
                MarkDirty(item, sourceInventory);
                EquippedNameSync.OnItemChanged(item);
            }

            return removed;
        }

        internal static void MarkDirty(ItemDrop.ItemData item, Inventory sourceInventory = null)
        {
            if (item == null)
            {
                return;
            }

            // Up to three inventories get Changed(): the source, the local player's own and the
            // open container's. The != sourceInventory checks stop the source from being signalled
            // twice.
            if (sourceInventory != null && sourceInventory.ContainsItem(item))
            {
                sourceInventory.Changed();
            }

            Player player = Player.m_localPlayer;
            if (player != null)
            {
                Inventory own = player.GetInventory();
                if (own != null && own != sourceInventory && own.ContainsItem(item))
                {
                    own.Changed();
                }
            }

            InventoryGui inventoryGui = InventoryGui.instance;
            Container container = inventoryGui != null ? inventoryGui.m_currentContainer : null;
            if (container != null
                && container.m_inventory != null
                && container.m_inventory != sourceInventory
                && container.m_inventory.ContainsItem(item))
            {
                container.m_inventory.Changed();
            }
        }
    }
}
