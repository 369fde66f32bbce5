/*
 * Republishes the local player's equipped-weapon name when it can change or is about to be needed:
 * after a successful equip, after any unequip, after spawning, and just before the local player
 * damages another player. Each hook filters to the local player, then calls
 * EquippedNameSync.PublishLocal, which writes only when the value differs.
 */
using HarmonyLib;

namespace WeaponRename.Patches
{
    internal static class EquippedNameSyncPatches
    {
        [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.EquipItem))]
        private static class EquipItemPatch
        {
            private static void Postfix(Humanoid __instance, bool __result)
            {
                // A failed equip changes nothing, so a false __result skips the publish.
                if (!__result || __instance != Player.m_localPlayer)
                {
                    return;
                }

                EquippedNameSync.PublishLocal();
            }
        }

        [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.UnequipItem))]
        private static class UnequipItemPatch
        {
            private static void Postfix(Humanoid __instance)
            {
                if (__instance != Player.m_localPlayer)
                {
                    return;
                }

                EquippedNameSync.PublishLocal();
            }
        }

        [HarmonyPatch(typeof(Player), nameof(Player.OnSpawned))]
        private static class PlayerOnSpawnedPatch
        {
            private static void Postfix(Player __instance)
            {
                if (__instance != Player.m_localPlayer)
                {
                    return;
                }

                EquippedNameSync.PublishLocal();
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.Damage))]
        private static class PublishOnAttackPatch
        {
            private static void Prefix(Character __instance, HitData hit)
            {
                // Runs as a prefix, so the attacker's name is already stored in the ZDO when the
                // hit is processed. Only Player victims hit by the local player qualify.
                if (!(__instance is Player)
                    || hit == null
                    || hit.GetAttacker() != Player.m_localPlayer)
                {
                    return;
                }

                EquippedNameSync.PublishLocal();
            }
        }
    }
}
