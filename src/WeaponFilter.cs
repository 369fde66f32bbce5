/*
 * Decides which items can be renamed: the feature must be enabled in config and the item must
 * count as a weapon. IsWeapon accepts bows and shields by type alone. One- and two-handed items
 * also need a combat skill. Ammo and consumables qualify through their ammo type, their skill, or
 * a case-insensitive word match on the shared name.
 */
using System;

namespace WeaponRename
{
    internal static class WeaponFilter
    {
        internal static bool CanRename(ItemDrop.ItemData item)
        {
            if (item?.m_shared == null)
            {
                return false;
            }

            if (!PluginConfig.RenameEnabled.Value)
            {
                return false;
            }

            return IsWeapon(item);
        }

        internal static bool IsWeapon(ItemDrop.ItemData item)
        {
            if (item?.m_shared == null)
            {
                return false;
            }

            // Item types not listed in this switch are never renameable.
            switch (item.m_shared.m_itemType)
            {
                case ItemDrop.ItemData.ItemType.Bow:
                case ItemDrop.ItemData.ItemType.Shield:
                    return true;

                case ItemDrop.ItemData.ItemType.OneHandedWeapon:
                case ItemDrop.ItemData.ItemType.TwoHandedWeapon:
                case ItemDrop.ItemData.ItemType.TwoHandedWeaponLeft:
                    // One- and two-handed items pass only when they have a combat skill, checked
                    // below.
                    return HasCombatSkill(item);

                case ItemDrop.ItemData.ItemType.Ammo:
                case ItemDrop.ItemData.ItemType.AmmoNonEquipable:
                    return IsListedAmmo(item);

                case ItemDrop.ItemData.ItemType.Consumable:
                    return IsBomb(item);

                default:
                    return false;
            }
        }

        private static bool HasCombatSkill(ItemDrop.ItemData item)
        {
            Skills.SkillType skill = item.m_shared.m_skillType;
            // Range test by enum order: every SkillType from Swords through Unarmed inclusive,
            // plus Crossbows listed separately.
            return (skill >= Skills.SkillType.Swords && skill <= Skills.SkillType.Unarmed)
                || skill == Skills.SkillType.Crossbows;
        }

        private static bool IsListedAmmo(ItemDrop.ItemData item)
        {
            // Ammo passes on any of these: a bomb-like name, an ammo type containing arrow, bolt
            // or missile, a Bows or Crossbows skill, or one of those words in its name.
            if (IsBomb(item))
            {
                return true;
            }

            string ammoType = item.m_shared.m_ammoType ?? string.Empty;
            if (ContainsIgnoreCase(ammoType, "arrow") || ContainsIgnoreCase(ammoType, "bolt") || ContainsIgnoreCase(ammoType, "missile"))
            {
                return true;
            }

            if (item.m_shared.m_skillType == Skills.SkillType.Bows
                || item.m_shared.m_skillType == Skills.SkillType.Crossbows)
            {
                return true;
            }

            return NameLooksLikeAmmo(item);
        }

        private static bool IsBomb(ItemDrop.ItemData item)
        {
            // Consumables count only when the shared name contains bomb, ooze or blob.
            return NameContains(item, "bomb") || NameContains(item, "ooze") || NameContains(item, "blob");
        }

        private static bool NameLooksLikeAmmo(ItemDrop.ItemData item)
        {
            return NameContains(item, "arrow") || NameContains(item, "bolt") || NameContains(item, "missile");
        }

        private static bool NameContains(ItemDrop.ItemData item, string token)
        {
            return ContainsIgnoreCase(item.m_shared.m_name, token);
        }

        private static bool ContainsIgnoreCase(string value, string token)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // Ordinal ignore-case search, so "Bomb" and "BOMB" both match the token "bomb"; null
            // or empty values return false.
            return value.IndexOf(token, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
