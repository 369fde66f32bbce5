/*
 * Entry point of the plugin. On load it binds the configuration, hooks the rename panel's creation
 * to Jotunn's GUI-available event and applies all Harmony patches in the assembly. Each frame it
 * closes an open panel when the inventory hides or Cancel/Escape is pressed. On destroy it removes
 * the hook and the patches.
 */
using BepInEx;
using HarmonyLib;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;

namespace WeaponRename
{
    /// <summary>
    /// Jotunn's NetworkCompatibility requires every peer to run the mod, with versions that match
    /// up to the minor number.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency(Jotunn.Main.ModGuid, BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("org.bepinex.plugins.darwinawards", BepInDependency.DependencyFlags.SoftDependency)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    internal class Plugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.ixsanex.weaponrename";
        public const string PluginName = "WeaponRename";
        public const string PluginVersion = "0.1.4";

        internal static Plugin Instance { get; private set; }

        private readonly Harmony harmony = new Harmony(PluginGUID);

        private void Awake()
        {
            Instance = this;
            // Config is bound before PatchAll because the patched methods read PluginConfig
            // entries, which stay null until bound.
            PluginConfig.Bind(Config);
            GUIManager.OnCustomGUIAvailable += RenameUI.OnCustomGuiAvailable;
            harmony.PatchAll();
            Jotunn.Logger.LogInfo($"{PluginName} {PluginVersion} loaded");
        }

        private void Update()
        {
            // Early exit on every frame in which the panel is closed.
            if (!RenameUI.IsOpen)
            {
                return;
            }

            if (!InventoryGui.IsVisible())
            {
                RenameUI.Close();
                return;
            }

            if (ZInput.GetButtonDown("Cancel") || Input.GetKeyDown(KeyCode.Escape))
            {
                RenameUI.Close();
            }
        }

        private void OnDestroy()
        {
            GUIManager.OnCustomGUIAvailable -= RenameUI.OnCustomGuiAvailable;
            harmony.UnpatchSelf();
        }
    }
}
