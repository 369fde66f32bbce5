/*
 * Shows custom weapon names where the game displays an item name: dropped-item hover names and
 * hover texts, item-stand hover texts and inventory tooltips. Each patch finds the ItemData behind
 * the display and asks RenameData for a custom name. Hover names are replaced whole, while in
 * hover texts only the vanilla name is swapped and the surrounding text is kept. An item on a
 * stand is rebuilt from its prefab and the stand's ZDO, because the patch receives the stand and
 * not an ItemData.
 */
using HarmonyLib;
using UnityEngine;

namespace WeaponRename.Patches
{
    internal static class DisplayNamePatches
    {
        private static void ApplyItemName(ItemDrop.ItemData item, ref string result)
        {
            // Without a custom name the result is left alone, so items that were never renamed
            // keep the game's text.
            if (RenameData.TryGetCustomName(item, out string custom))
            {
                result = custom;
            }
        }

        private static void ReplaceVanillaName(ItemDrop.ItemData item, ref string result)
        {
            if (item == null || string.IsNullOrEmpty(result))
            {
                return;
            }

            if (!RenameData.TryGetCustomName(item, out string custom))
            {
                return;
            }

            // The raw shared name is replaced first, for text that still holds it, then the
            // localized form, for text already translated. E.g. "Sword\n[E] Pick up" with custom
            // "Frostbite" becomes "Frostbite\n[E] Pick up".
            string sharedName = item.m_shared?.m_name;
            if (!string.IsNullOrEmpty(sharedName) && result.Contains(sharedName))
            {
                result = result.Replace(sharedName, custom);
            }

            string localized = RenameData.GetVanillaDisplayName(item);
            // The localized != custom check skips a pointless replace when the custom name equals
            // the vanilla name.
            if (!string.IsNullOrEmpty(localized) && localized != custom && result.Contains(localized))
            {
                result = result.Replace(localized, custom);
            }
        }

        [HarmonyPatch(typeof(ItemDrop), nameof(ItemDrop.GetHoverName))]
        private static class ItemDropGetHoverNamePatch
        {
            private static void Postfix(ItemDrop __instance, ref string __result)
            {
                ApplyItemName(__instance?.m_itemData, ref __result);
            }
        }

        [HarmonyPatch(typeof(ItemDrop), nameof(ItemDrop.GetHoverText))]
        private static class ItemDropGetHoverTextPatch
        {
            private static void Postfix(ItemDrop __instance, ref string __result)
            {
                ReplaceVanillaName(__instance?.m_itemData, ref __result);
            }
        }

        [HarmonyPatch(typeof(ItemStand), nameof(ItemStand.GetHoverText))]
        private static class ItemStandGetHoverTextPatch
        {
            private static void Postfix(ItemStand __instance, ref string __result)
            {
                ReplaceVanillaName(LoadStandItem(__instance), ref __result);
            }
        }

        private static ItemDrop.ItemData LoadStandItem(ItemStand stand)
        {
            // Any missing piece yields null, which ReplaceVanillaName treats as having no custom
            // name, so the text stays as it is.
            if (stand == null || !stand.HaveAttachment() || ObjectDB.instance == null)
            {
                return null;
            }

            string prefabName = stand.GetAttachedItem();
            if (string.IsNullOrEmpty(prefabName))
            {
                return null;
            }

            GameObject prefab = ObjectDB.instance.GetItemPrefab(prefabName);
            if (prefab == null)
            {
                return null;
            }

            ItemDrop itemDrop = prefab.GetComponent<ItemDrop>();
            if (itemDrop == null)
            {
                return null;
            }

            // The stand's ZDO data is loaded onto a clone rather than onto the prefab's own
            // m_itemData, so the name check reads this stand's item.
            ItemDrop.ItemData data = itemDrop.m_itemData.Clone();
            if (stand.m_nview != null && stand.m_nview.IsValid())
            {
                ItemDrop.LoadFromZDO(data, stand.m_nview.GetZDO());
            }

            return data;
        }

        [HarmonyPatch(typeof(InventoryGrid), nameof(InventoryGrid.CreateItemTooltip))]
        private static class InventoryGridCreateItemTooltipPatch
        {
            /// <summary>
            /// Replaces the game's tooltip build: the title is the custom name or the raw
            /// unlocalized name, and the body is item.GetTooltip(). Returning false skips the
            /// original, and a null item or tooltip lets the original run.
            /// </summary>
            private static bool Prefix(InventoryGrid __instance, ItemDrop.ItemData item, UITooltip tooltip)
            {
                if (item == null || tooltip == null)
                {
                    return true;
                }

                string title = RenameData.GetDisplayName(item, false);
                tooltip.Set(title, item.GetTooltip(), __instance.m_tooltipAnchor);
                return false;
            }
        }
    }
}
