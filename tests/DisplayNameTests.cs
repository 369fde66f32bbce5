/*
 * Checks that a custom weapon name replaces the game's name in the inventory tooltip, on the
 * dropped item and on an item stand, while an item without one keeps its own name. The plug-in's
 * private ReplaceVanillaName is also called directly on three texts. A last case checks that an
 * empty stand and a tooltip with no item keep the game's output.
 */
using UnityEngine;
using WeaponRename.Patches;
using Xunit;

namespace WeaponRename.Tests
{
    public class DisplayNameTests
    {
        [Fact]
        public void NamesShowTheCustomNameOnTooltipGroundAndStand()
        {
            using Host host = Game.Start();
            host.Run("add SwordBronze OneHandedWeapon Swords Bronze sword");
            host.Run("add Hammer Tool None Hammer");
            Game.RenameFirst(host, "Frostfang");

            string renamed = host.Run("names inv1");
            Assert.Contains("tooltip title: Frostfang", renamed);
            Assert.Contains("on the ground: Frostfang", renamed);
            Assert.Contains("hover text: Frostfang / [E] Pick up", renamed);
            Assert.Contains("item stand: Item stand ( Frostfang )", renamed);
            string plain = host.Run("names inv2");
            Assert.Contains("tooltip title: Hammer", plain);
            Assert.Contains("hover text: Hammer / [E] Pick up", plain);
            Assert.Contains("item stand: Item stand ( Hammer )", plain);
        }

        [Fact]
        public void HoverTextSwapsTheRawTokenAndTheLocalizedName()
        {
            using Host host = Game.Start();
            Localization.instance.AddWord("item_sword", "Bronze sword");
            ItemDrop.ItemData item = Game.Item(ItemDrop.ItemData.ItemType.OneHandedWeapon, Skills.SkillType.Swords);
            item.m_customData[RenameData.CustomNameKey] = "Frostfang";

            // The rewritten text is the second element that CallPrivate gives back. Both the raw
            // token and its localized name are replaced by the custom name.
            Assert.Equal("Frostfang, raw", Game.CallPrivate(typeof(DisplayNamePatches), "ReplaceVanillaName", item, "$item_sword, raw")[1]);
            Assert.Equal("Frostfang, localized", Game.CallPrivate(typeof(DisplayNamePatches), "ReplaceVanillaName", item, "Bronze sword, localized")[1]);
            Localization.instance.AddWord("item_sword", "Frostfang");
            // Once the token localizes to the custom name itself, the text already reads that name
            // and must come back unchanged.
            Assert.Equal("Frostfang, same", Game.CallPrivate(typeof(DisplayNamePatches), "ReplaceVanillaName", item, "Frostfang, same")[1]);
        }

        [Fact]
        public void AnEmptyStandAndATooltipWithNoItemKeepTheGamesText()
        {
            using Host host = Game.Start();
            Assert.Equal("Item stand ( empty )", new ItemStand { m_nview = new ZNetView(new ZDO()) }.GetHoverText());

            UITooltip tooltip = new UITooltip();
            tooltip.Set("old", "old", null);
            new InventoryGrid().CreateItemTooltip(null, tooltip);
            Assert.Equal(string.Empty, tooltip.m_topic);
        }
    }
}
