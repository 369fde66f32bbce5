/*
 * Keeps the local player's equipped-weapon display name in that player's ZDO under ZdoKey, so code
 * handling any player can read it back. The owning client writes it through PublishLocal, which
 * the equip, spawn and attack patches and OnItemChanged call. ReadDisplayName prefers the stored
 * value and otherwise works the name out from the player's current weapon.
 */
namespace WeaponRename
{
    internal static class EquippedNameSync
    {
        internal const string ZdoKey = "WeaponRename.Equipped";

        internal static void PublishLocal()
        {
            Player local = Player.m_localPlayer;
            if (local == null || local.m_nview == null || !local.m_nview.IsValid())
            {
                return;
            }

            // Only the ZDO owner writes, so this client never sets values on another peer's ZDO.
            if (!local.m_nview.IsOwner())
            {
                return;
            }

            ZDO zdo = local.m_nview.GetZDO();
            if (zdo == null)
            {
                return;
            }

            string name = GetDisplayName(local);
            // Skips the write when the stored name already matches, so the frequent calls from the
            // patches cost only a read.
            if (zdo.GetString(ZdoKey, string.Empty) == name)
            {
                return;
            }

            zdo.Set(ZdoKey, name);
        }

        internal static void OnItemChanged(ItemDrop.ItemData item)
        {
            Player local = Player.m_localPlayer;
            if (local == null || item == null)
            {
                return;
            }

            // Renaming an item that sits in the bag changes nothing others see, so the name is
            // republished only when the item is equipped or held.
            if (local.IsItemEquiped(item) || local.GetCurrentWeapon() == item)
            {
                PublishLocal();
            }
        }

        internal static string ReadDisplayName(Player player)
        {
            if (player == null)
            {
                return string.Empty;
            }

            if (player.m_nview != null && player.m_nview.IsValid())
            {
                ZDO zdo = player.m_nview.GetZDO();
                if (zdo != null)
                {
                    string synced = zdo.GetString(ZdoKey, string.Empty);
                    // An empty stored value means nothing was published yet, so the live lookup
                    // below is used instead.
                    if (!string.IsNullOrEmpty(synced))
                    {
                        return synced;
                    }
                }
            }

            return GetDisplayName(player);
        }

        private static string GetDisplayName(Player player)
        {
            // localize is true, so the published value is player-facing text: the custom name, or
            // the localized vanilla name.
            return RenameData.GetDisplayName(player.GetCurrentWeapon(), true);
        }
    }
}
