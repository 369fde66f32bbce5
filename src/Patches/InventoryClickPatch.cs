/*
 * Opens the rename panel on a right-click of a renameable item while the modifier is held, and
 * otherwise lets the game handle the click.
 */
using HarmonyLib;

namespace WeaponRename.Patches
{
    [HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.OnRightClickItem))]
    internal static class InventoryClickPatch
    {
        private static bool Prefix(InventoryGrid grid, ItemDrop.ItemData item)
        {
            if (item == null || grid == null)
            {
                return true;
            }

            if (!PluginConfig.IsModifierHeld())
            {
                return true;
            }

            if (!WeaponFilter.CanRename(item))
            {
                return true;
            }

            RenameUI.Open(item, grid);
            // Returning false skips the game's own right-click handling, so only the panel
            // responds to this click.
            return false;
        }
    }
}
