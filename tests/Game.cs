using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Harmony's patches and the game's statics are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeaponRename.Tests
{
    internal static class Game
    {
        internal static readonly string ConfigFile = Path.Combine("BepInEx", "config", Plugin.PluginGUID + ".cfg");

        /// <summary>Loads the plug-in as the example does, on a new settings file or on the one given, with no key held.</summary>
        internal static Host Start(string settings = null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
            File.Delete(ConfigFile);
            if (settings != null)
            {
                File.WriteAllText(ConfigFile, settings);
            }

            foreach (KeyCode key in Enum.GetValues<KeyCode>())
            {
                Input.SetKey(key, false);
            }

            return new Host();
        }

        /// <summary>Renames the item in inv1 through the panel, as a player does, and returns what the Rename click printed.</summary>
        internal static string RenameFirst(Host host, string name)
        {
            foreach (string action in new[] { "hold LeftShift", "rightclick inv1", "type " + name })
            {
                host.Run(action);
            }

            return host.Run("click Rename");
        }

        internal static ItemDrop.ItemData Item(ItemDrop.ItemData.ItemType type, Skills.SkillType skill, string name = "$item_sword", string ammo = "")
        {
            ItemDrop.ItemData item = new ItemDrop.ItemData();
            item.m_shared.m_itemType = type;
            item.m_shared.m_skillType = skill;
            item.m_shared.m_name = name;
            item.m_shared.m_ammoType = ammo;
            return item;
        }

        /// <summary>Calls a private static method of the plug-in, and returns its arguments as they are after the call.</summary>
        internal static object[] CallPrivate(Type type, string method, params object[] args)
        {
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            return args;
        }
    }
}
