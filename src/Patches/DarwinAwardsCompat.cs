/*
 * Replaces a {weapon} token in DarwinAwards death messages with the killer's weapon name before
 * the routed RPC goes out. A prefix on Character.ApplyDamage remembers the last hit taken by the
 * local player. A prefix on every InvokeRoutedRPC overload looks for the death RPC's name among
 * the call's arguments and rewrites the message text that follows it. The weapon name comes from
 * EquippedNameSync.ReadDisplayName for the attacking player, so a custom name published by the
 * killer's client appears.
 */
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;

namespace WeaponRename.Patches
{
    internal static class DarwinAwardsCompat
    {
        internal const string DeathRpcName = "DarwinAwards IDied";
        internal const string WeaponToken = "{weapon}";

        /// <summary>
        /// Written only by SaveHitPatch and read by ApplyWeapon, which takes the attacker from it.
        /// </summary>
        private static HitData lastHit;

        private static void TryRewriteDeathRpc(object[] args)
        {
            if (args == null || !PluginConfig.DarwinAwardsShowWeapon.Value)
            {
                return;
            }

            // The arguments are searched for the first slot equal to DeathRpcName rather than read
            // at a fixed index.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] as string != DeathRpcName)
                {
                    continue;
                }

                RewriteAfterName(args, i);
                return;
            }
        }

        private static void RewriteAfterName(object[] args, int nameIndex)
        {
            // Two layouts are tried in order: a string two slots after the name, else an object[]
            // right after the name whose element 1 is a string. E.g. {"DarwinAwards IDied", {x,
            // "slain by {weapon}"}} has element 1 of the inner array rewritten in place.
            if (nameIndex + 2 < args.Length)
            {
                if (args[nameIndex + 2] is string direct)
                {
                    args[nameIndex + 2] = ApplyWeapon(direct);
                    return;
                }
            }

            if (nameIndex + 1 < args.Length)
            {
                if (args[nameIndex + 1] is object[] boxed && boxed.Length >= 2)
                {
                    if (boxed[1] is string packed)
                    {
                        boxed[1] = ApplyWeapon(packed);
                    }
                }
            }
        }

        internal static string ApplyWeapon(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // No recorded hit, or an attacker that is not a Player, leaves the text unchanged.
            Player player = lastHit?.GetAttacker() as Player;
            if (player == null)
            {
                return text;
            }

            string weapon = EquippedNameSync.ReadDisplayName(player);
            if (string.IsNullOrEmpty(weapon))
            {
                return text;
            }

            if (!text.Contains(WeaponToken))
            {
                return text;
            }

            // E.g. "slain by {weapon}" with weapon "Frostbite" becomes "slain by Frostbite"; every
            // occurrence of the token is replaced.
            return text.Replace(WeaponToken, weapon);
        }

        [HarmonyPatch(typeof(Character), nameof(Character.ApplyDamage))]
        private static class SaveHitPatch
        {
            private static void Prefix(Character __instance, HitData hit)
            {
                // Only hits landing on this client's own player are kept.
                if (__instance != Player.m_localPlayer)
                {
                    return;
                }

                lastHit = hit;
            }
        }

        [HarmonyPatch]
        private static class DeathRpcPatch
        {
            private static IEnumerable<MethodBase> TargetMethods()
            {
                // Every method named InvokeRoutedRPC declared on ZRoutedRpc is patched, so each
                // overload goes through the same prefix.
                foreach (MethodInfo method in AccessTools.GetDeclaredMethods(typeof(ZRoutedRpc)))
                {
                    if (method.Name == "InvokeRoutedRPC")
                    {
                        yield return method;
                    }
                }
            }

            /// <summary>
            /// __args holds the call's own arguments, so editing the contents of a nested object[]
            /// changes what the original method receives.
            /// </summary>
            private static void Prefix(object[] __args)
            {
                TryRewriteDeathRpc(__args);
            }
        }
    }
}
