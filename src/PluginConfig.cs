/*
 * Declares four settings and binds them through Jotunn's BindConfig. The Server and Compatibility
 * entries are marked synced, so clients use the server's values. The menu modifier is local to
 * each client. IsModifierHeld reads the modifier for the inventory click patch.
 */
using BepInEx.Configuration;
using Jotunn.Extensions;
using UnityEngine;

namespace WeaponRename
{
    internal static class PluginConfig
    {
        internal static ConfigEntry<bool> RenameEnabled;
        internal static ConfigEntry<int> NameCharacterLimit;
        internal static ConfigEntry<KeyboardShortcut> MenuModifier;
        internal static ConfigEntry<bool> DarwinAwardsShowWeapon;

        internal static void Bind(ConfigFile config)
        {
            RenameEnabled = config.BindConfig(
                "Server",
                "RenameEnabled",
                true,
                "When on, players may rename weapons from the inventory action panel.",
                synced: true);

            // Values are limited to 1–80. RenameData cuts names to this length, and RenameUI
            // copies it into the input field's characterLimit.
            NameCharacterLimit = config.BindConfig(
                "Server",
                "NameCharacterLimit",
                40,
                "Maximum length of a custom weapon name.",
                synced: true,
                acceptableValues: new AcceptableValueRange<int>(1, 80));

            MenuModifier = config.BindConfig(
                "UI",
                "MenuModifier",
                new KeyboardShortcut(KeyCode.LeftShift),
                "Hold this key and right-click a weapon in inventory to open the rename panel. Not synced so it will not fight other mods on each client.",
                synced: false);

            DarwinAwardsShowWeapon = config.BindConfig(
                "Compatibility",
                "DarwinAwardsShowWeapon",
                true,
                "When DarwinAwards is installed, replace {weapon} in PvP death lines with the killing weapon's display name (custom if set). Lines without {weapon} are left unchanged.",
                synced: true);
        }

        internal static bool IsModifierHeld()
        {
            KeyboardShortcut shortcut = MenuModifier.Value;
            // A shortcut with no main key drops the modifier requirement, so a plain right-click
            // opens the panel.
            if (shortcut.MainKey == KeyCode.None)
            {
                return true;
            }

            return shortcut.IsPressed();
        }
    }
}
