/*
 * Checks the equipped weapon's name that each player publishes on its own network object. The name
 * follows equipping, renaming, spawning, being hit and unequipping, travels with the weapon when
 * it is given away, and fills the {weapon} token of DarwinAwards' death line. Other cases check
 * that only the owner writes, and only on a change, that reading falls back to the weapon in hand,
 * and when the death line is left alone.
 */
using WeaponRename.Patches;
using Xunit;

namespace WeaponRename.Tests
{
    public class SyncTests
    {
        [Fact]
        public void SharedNameFollowsEquipRenameSpawnHitAndUnequipAndReachesTheDeathLine()
        {
            using Host host = Game.Start();
            ZDO zdo = host.You.m_nview.GetZDO();
            host.Run("add SwordBronze OneHandedWeapon Swords Bronze sword");
            Assert.Contains("your shared weapon name: \"Bronze sword\"", host.Run("equip inv1"));
            Game.RenameFirst(host, "Frostfang");
            Assert.Equal("Frostfang", zdo.GetString(EquippedNameSync.ZdoKey));
            foreach (string action in new[] { "spawn", "hit" })
            {
                // The value is spoiled first, so the test shows that spawning and being hit each
                // publish the name again.
                zdo.Set(EquippedNameSync.ZdoKey, "stale");
                Assert.Contains("your shared weapon name: \"Frostfang\"", host.Run(action));
            }

            Assert.Contains("your shared weapon name: \"\"", host.Run("unequip inv1"));
            Assert.Contains("Other's shared weapon name: \"Frostfang\"", host.Run("give inv1"));
            Assert.Contains("DarwinAwards shows: You slain by Frostfang", host.Run("die slain by {weapon}"));
        }

        [Fact]
        public void OnlyTheOwnerPublishesAndOnlyAChangedEquippedName()
        {
            using Host host = Game.Start();
            ZDO zdo = host.You.m_nview.GetZDO();
            host.Run("add SwordBronze OneHandedWeapon Swords Bronze sword");
            host.Run("add Axe OneHandedWeapon Axes Axe");
            host.Run("equip inv1");
            // An unchanged revision means nothing was written: renaming an item that is not in
            // hand changes nothing that is published.
            uint revision = zdo.DataRevision;
            EquippedNameSync.PublishLocal();
            RenameData.SetCustomName(host.You.m_inventory.GetItemAt(1), "Splitter");
            Assert.Equal(revision, zdo.DataRevision);

            // You's object is owned by session 1, so from session 2 even renaming the held sword
            // writes nothing.
            ZDO.s_sessionID = 2L;
            RenameData.SetCustomName(host.You.m_inventory.GetItemAt(0), "Frostfang");
            Assert.Equal(revision, zdo.DataRevision);
        }

        [Fact]
        public void ReadDisplayNameFallsBackToTheWeaponInHand()
        {
            using Host host = Game.Start();
            host.Run("add SwordBronze OneHandedWeapon Swords Bronze sword");
            ItemDrop.ItemData item = host.You.m_inventory.GetItemAt(0);
            host.Other.m_inventory.AddItem(item);
            host.Other.EquipItem(item);
            // The sword is equipped directly rather than through OnClientOf, so nothing was
            // published for Other and the name comes from the weapon in its hand.
            Assert.Equal(string.Empty, host.Other.m_nview.GetZDO().GetString(EquippedNameSync.ZdoKey));
            Assert.Equal("Bronze sword", EquippedNameSync.ReadDisplayName(host.Other));
        }

        [Fact]
        public void DeathLineTakesBothLayoutsAndIsLeftAloneWhenOffTokenlessOrNotByAPlayer()
        {
            using Host host = Game.Start();
            host.Run("add SwordBronze OneHandedWeapon Swords Bronze sword");
            host.Run("give inv1");
            // Other kills you first, so the killer is a player holding the given sword, whose name
            // fills the token.
            host.Run("die first");

            // The arguments come in two layouts: the name and line right after the call's name, or
            // packed in an array after a leading value and the call's name. In both, the token is
            // replaced in place.
            object[] direct = { Host.DeathRpc, "You", "slain by {weapon}" };
            Game.CallPrivate(typeof(DarwinAwardsCompat), "TryRewriteDeathRpc", new object[] { direct });
            Assert.Equal("slain by Bronze sword", direct[2]);
            object[] packed = { "You", "slain by {weapon}" };
            Game.CallPrivate(typeof(DarwinAwardsCompat), "TryRewriteDeathRpc", new object[] { new object[] { 0L, Host.DeathRpc, packed } });
            Assert.Equal("slain by Bronze sword", packed[1]);

            Assert.Equal("no token", DarwinAwardsCompat.ApplyWeapon("no token"));
            PluginConfig.DarwinAwardsShowWeapon.Value = false;
            Assert.Contains("shows: You slain by {weapon}", host.Run("die slain by {weapon}"));
            PluginConfig.DarwinAwardsShowWeapon.Value = true;
            // After a hit by a plain Character the last attacker is no player, so the token stays.
            host.You.Damage(new HitData { m_attacker = new Character() });
            Assert.Equal("slain by {weapon}", DarwinAwardsCompat.ApplyWeapon("slain by {weapon}"));
        }
    }
}
