/*
 * Drives the host through the rename panel. A right-click opens it only on a weapon with the
 * modifier held, Rename and Reset change the item's custom name, and several inputs close it.
 * Other cases call WeaponFilter, RenameData and PluginConfig directly, to check which items count
 * as weapons, how names are trimmed and cut, and when the modifier counts as held.
 */
using BepInEx.Configuration;
using UnityEngine;
using Xunit;
using ItemType = ItemDrop.ItemData.ItemType;
using SkillType = Skills.SkillType;

namespace WeaponRename.Tests
{
    public class RenameTests
    {
        [Fact]
        public void ModifierRightClickOpensThePanelAndRenameResetCancelEscapeAndClosingWork()
        {
            using Host host = Game.Start();
            host.Run("add SwordBronze OneHandedWeapon Swords Bronze sword");
            host.Run("add Hammer Tool None Hammer");
            // Without the modifier, a right-click does the game's own equip. With it held, the
            // hammer is no weapon, so it is still just equipped.
            Assert.Contains("you hold Bronze sword", host.Run("rightclick inv1"));
            host.Run("hold LeftShift");
            Assert.Contains("you hold Hammer", host.Run("rightclick inv2"));

            // The field starts with the current name, and game input stays blocked while the panel
            // is open.
            string opened = host.Run("rightclick inv1");
            Assert.Contains("panel open, field: \"Bronze sword\"", opened);
            Assert.Contains("game input blocked", opened);
            host.Run("type Frostfang");
            string renamed = host.Run("click Rename");
            Assert.Contains("panel closed", renamed);
            Assert.Contains("game input free", renamed);
            Assert.Contains("Bronze sword: custom name \"Frostfang\"", renamed);
            // The renamed item was in your inventory, so that inventory is refreshed; after the
            // move, the chest is refreshed instead.
            Assert.Contains("refreshed: your inventory", renamed);

            host.Run("move inv1");
            Assert.Contains("panel open, field: \"Frostfang\"", host.Run("rightclick chest1"));
            string reset = host.Run("click Reset");
            Assert.Contains("Bronze sword: custom name none", reset);
            Assert.Contains("refreshed: chest", reset);
            // Each way of closing starts from a freshly opened panel. The inventory is opened
            // again after each one, since the last way closes it.
            foreach (string close in new[] { "click Cancel", "press Escape", "press JoystickButton1", "inventory close" })
            {
                host.Run("rightclick chest1");
                string closed = host.Run(close);
                Assert.Contains("panel closed", closed);
                Assert.Contains("game input free", closed);
                host.Run("inventory open");
            }
        }

        [Fact]
        public void WeaponFilterTakesWeaponsShieldsAmmoAndBombsOnly()
        {
            using Host host = Game.Start();
            Assert.True(WeaponFilter.IsWeapon(Game.Item(ItemType.Bow, SkillType.None)));
            Assert.True(WeaponFilter.IsWeapon(Game.Item(ItemType.Shield, SkillType.None)));
            Assert.True(WeaponFilter.IsWeapon(Game.Item(ItemType.OneHandedWeapon, SkillType.Swords)));
            Assert.True(WeaponFilter.IsWeapon(Game.Item(ItemType.TwoHandedWeapon, SkillType.Unarmed)));
            Assert.True(WeaponFilter.IsWeapon(Game.Item(ItemType.TwoHandedWeaponLeft, SkillType.Crossbows)));
            // A one-handed item with no skill, or a two-handed pickaxe, is not a weapon even
            // though its item type is.
            Assert.False(WeaponFilter.IsWeapon(Game.Item(ItemType.OneHandedWeapon, SkillType.None)));
            Assert.False(WeaponFilter.IsWeapon(Game.Item(ItemType.TwoHandedWeapon, SkillType.Pickaxes)));

            Assert.True(WeaponFilter.IsWeapon(Game.Item(ItemType.Ammo, SkillType.None, "$item_x", "ARROW")));
            Assert.True(WeaponFilter.IsWeapon(Game.Item(ItemType.AmmoNonEquipable, SkillType.Crossbows, "$item_x")));
            Assert.True(WeaponFilter.IsWeapon(Game.Item(ItemType.Ammo, SkillType.None, "$item_boltbone")));
            Assert.False(WeaponFilter.IsWeapon(Game.Item(ItemType.Ammo, SkillType.None, "$item_stone")));
            Assert.True(WeaponFilter.IsWeapon(Game.Item(ItemType.Consumable, SkillType.None, "$item_bombooze")));
            Assert.False(WeaponFilter.IsWeapon(Game.Item(ItemType.Consumable, SkillType.None, "$item_mead")));
            Assert.False(WeaponFilter.IsWeapon(Game.Item(ItemType.Material, SkillType.Swords, "$item_arrow")));

            PluginConfig.RenameEnabled.Value = false;
            Assert.False(WeaponFilter.CanRename(Game.Item(ItemType.Bow, SkillType.Bows)));
        }

        [Fact]
        public void SetCustomNameTrimsCutsToTheLimitAndClearsOnBlank()
        {
            using Host host = Game.Start();
            PluginConfig.NameCharacterLimit.Value = 4;
            ItemDrop.ItemData item = Game.Item(ItemType.Bow, SkillType.Bows);
            // With a limit of 4, "  Frostfang " is trimmed to "Frostfang" and then cut to "Fros".
            // A blank name removes the key rather than storing an empty value.
            RenameData.SetCustomName(item, "  Frostfang ");
            Assert.Equal("Fros", item.m_customData[RenameData.CustomNameKey]);
            RenameData.SetCustomName(item, "   ");
            Assert.False(item.m_customData.ContainsKey(RenameData.CustomNameKey));
        }

        [Fact]
        public void ModifierIsHeldWhenItsKeyIsDownOrWhenItIsNone()
        {
            using Host host = Game.Start();
            Assert.False(PluginConfig.IsModifierHeld());
            host.Run("hold LeftShift");
            Assert.True(PluginConfig.IsModifierHeld());
            host.Run("release LeftShift");
            // A modifier of None counts as always held.
            PluginConfig.MenuModifier.Value = new KeyboardShortcut(KeyCode.None);
            Assert.True(PluginConfig.IsModifierHeld());
        }

        [Fact]
        public void RenameRefusesAnEmptyFieldAndAWeaponThatHasLeft()
        {
            using Host host = Game.Start();
            host.Run("add SwordBronze OneHandedWeapon Swords Bronze sword");
            string empty = Game.RenameFirst(host, string.Empty);
            Assert.Contains("message: \"Enter a name, or use Reset to restore the default.\"", empty);
            // The empty name keeps the panel open, so the Rename click below lands on that same
            // panel after the sword has gone to Other.
            Assert.DoesNotContain("panel closed", empty);

            host.Run("give inv1");
            string gone = host.Run("click Rename");
            Assert.Contains("message: \"That weapon is no longer in this inventory.\"", gone);
            Assert.Contains("panel closed", gone);
        }
    }
}
