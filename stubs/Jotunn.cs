// Stand-in for the Jotunn mod library (namespaces Jotunn, Jotunn.Managers, Jotunn.Utils,
// Jotunn.Extensions), not the library itself: its log, the custom GUI root with plain GameObjects
// for panels, texts, fields and buttons, the game-input block, and BindConfig. Nothing is drawn and
// no setting is synced with a server.
using System;
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace Jotunn
{
    public static class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }

    public static class Logger
    {
        public static void LogInfo(object data) => Console.WriteLine("[Info] " + data);

        public static void LogWarning(object data) => Console.WriteLine("[Warning] " + data);
    }
}

namespace Jotunn.Managers
{
    public class GUIManager
    {
        public static event Action OnCustomGUIAvailable;

        public static GUIManager Instance { get; private set; }

        public static GameObject CustomGUIFront { get; private set; }

        /// <summary>While true, the game ignores the player's input.</summary>
        public static bool InputBlocked { get; private set; }

        public Font AveriaSerifBold { get; } = new Font { name = "AveriaSerifBold" };

        public Color ValheimOrange { get; } = new Color(1f, 0.63f, 0.24f, 1f);

        /// <summary>What Jotunn does once the game's GUI exists: builds a new custom GUI root and tells the mods.</summary>
        public static void CreateCustomGUI()
        {
            Instance = new GUIManager();
            UnityEngine.Object.Destroy(CustomGUIFront);
            CustomGUIFront = new GameObject("CustomGUIFront");
            OnCustomGUIAvailable?.Invoke();
        }

        public static void BlockInput(bool state) => InputBlocked = state;

        public GameObject CreateWoodpanel(Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, float width = 0f, float height = 0f, bool draggable = true)
        {
            return Create("WoodPanel", parent);
        }

        public GameObject CreateText(string text, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, Font font, int fontSize, Color color, bool outline, Color outlineColor, float width, float height, bool addContentSizeFitter)
        {
            return Create(text, parent);
        }

        public GameObject CreateInputField(Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, InputField.ContentType contentType = InputField.ContentType.Standard, string placeholderText = null, int fontSize = 16, float width = 0f, float height = 0f)
        {
            GameObject go = Create("InputField", parent);
            go.AddComponent<InputField>().contentType = contentType;
            return go;
        }

        public GameObject CreateButton(string text, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, float width = 150f, float height = 40f)
        {
            GameObject go = Create(text, parent);
            go.AddComponent<Button>();
            return go;
        }

        private static GameObject Create(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent);
            return go;
        }
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel
    {
        EveryoneMustHaveMod,
    }

    public enum VersionStrictness
    {
        Minor,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : Attribute
    {
        public NetworkCompatibilityAttribute(CompatibilityLevel enforceModOnClients, VersionStrictness enforceSameVersion)
        {
            EnforceModOnClients = enforceModOnClients;
            EnforceSameVersion = enforceSameVersion;
        }

        public CompatibilityLevel EnforceModOnClients { get; }

        public VersionStrictness EnforceSameVersion { get; }
    }
}

namespace Jotunn.Extensions
{
    public static class ConfigFileExtensions
    {
        /// <summary>Binds an entry; synced would have the server's value win, and there is no server here.</summary>
        public static ConfigEntry<T> BindConfig<T>(this ConfigFile config, string section, string key, T defaultValue, string description, bool synced = true, AcceptableValueBase acceptableValues = null)
        {
            return config.Bind(section, key, defaultValue, new ConfigDescription(description, acceptableValues));
        }
    }
}
