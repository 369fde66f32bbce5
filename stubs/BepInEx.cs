// Stand-in for the BepInEx mod loader (namespaces BepInEx and BepInEx.Configuration), not the loader
// itself: the plug-in attributes, BaseUnityPlugin, and a ConfigFile that reads and writes the
// plug-in's .cfg file. The example program does the loader's part of finding and starting the plug-in.
// BepInEx ships its own Harmony, which has UnpatchSelf; it is added here to the served Lib.Harmony.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }

        public string Name { get; }

        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
            this.DependencyGUID = DependencyGUID;
            this.Flags = Flags;
        }

        public enum DependencyFlags
        {
            HardDependency = 1,
            SoftDependency = 2,
        }

        public string DependencyGUID { get; }

        public DependencyFlags Flags { get; }
    }

    public static class Paths
    {
        /// <summary>BepInEx/config under the game's folder, here the working directory.</summary>
        public static string ConfigPath => Path.Combine("BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }

        public ConfigFile Config { get; }
    }
}

namespace HarmonyLib
{
    public static class HarmonyUnpatchSelf
    {
        /// <summary>Removes every patch that this Harmony instance made.</summary>
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// Settings by section and key. Values in the file are read when it is opened and taken by Bind;
    /// the file is written again with every entry, its description and default, on each bind or change.
    /// </summary>
    public class ConfigFile
    {
        private readonly Dictionary<string, string> fileValues = new Dictionary<string, string>();
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            if (!File.Exists(configPath))
            {
                return;
            }

            string section = string.Empty;
            foreach (string rawLine in File.ReadAllLines(configPath))
            {
                string line = rawLine.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (!line.StartsWith("#") && equals > 0)
                {
                    fileValues[section + "." + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public string ConfigFilePath { get; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            // Each Bind adds a new entry, so binding the same section and key twice saves it
            // twice; BepInEx's ConfigFile returns the entry already bound for that key instead.
            ConfigEntry<T> entry = new ConfigEntry<T>(this, section, key, defaultValue, configDescription);
            if (fileValues.TryGetValue(section + "." + key, out string text))
            {
                try
                {
                    entry.Value = (T)ConfigEntryBase.Parse(text, typeof(T));
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    // A value that cannot be read keeps the default.
                }
            }

            entries.Add(entry);
            Save();
            return entry;
        }

        public void Save()
        {
            List<string> lines = new List<string>();
            foreach (IGrouping<string, ConfigEntryBase> section in entries.GroupBy(entry => entry.Section))
            {
                lines.Add("[" + section.Key + "]");
                lines.Add(string.Empty);
                foreach (ConfigEntryBase entry in section)
                {
                    lines.Add("## " + entry.Description.Description);
                    lines.Add("# Setting type: " + entry.SettingType.Name);
                    lines.Add("# Default value: " + ConfigEntryBase.Write(entry.DefaultValue));
                    if (entry.Description.AcceptableValues != null)
                    {
                        lines.Add(entry.Description.AcceptableValues.ToDescriptionString());
                    }

                    lines.Add(entry.Definition + " = " + ConfigEntryBase.Write(entry.BoxedValue));
                    lines.Add(string.Empty);
                }
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            File.WriteAllLines(ConfigFilePath, lines);
        }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(ConfigFile configFile, string section, string key, object defaultValue, ConfigDescription description)
        {
            ConfigFile = configFile;
            Section = section;
            Definition = key;
            DefaultValue = defaultValue;
            Description = description ?? new ConfigDescription(string.Empty);
        }

        public ConfigFile ConfigFile { get; }

        public string Section { get; }

        public string Definition { get; }

        public object DefaultValue { get; }

        public ConfigDescription Description { get; }

        public Type SettingType => DefaultValue.GetType();

        public abstract object BoxedValue { get; }

        internal static string Write(object value)
        {
            return value is bool flag ? (flag ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static object Parse(string text, Type type)
        {
            return type == typeof(KeyboardShortcut)
                ? KeyboardShortcut.Deserialize(text)
                : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        internal ConfigEntry(ConfigFile configFile, string section, string key, T defaultValue, ConfigDescription description)
            : base(configFile, section, key, defaultValue, description)
        {
            value = defaultValue;
        }

        /// <summary>A value set here is kept within the acceptable values and saved.</summary>
        public T Value
        {
            get => value;
            set
            {
                // This saves on every set, even of the same value, and raises no change event;
                // BepInEx's entry returns early when the value is unchanged.
                this.value = Description.AcceptableValues != null ? (T)Description.AcceptableValues.Clamp(value) : value;
                ConfigFile.Save();
            }
        }

        public override object BoxedValue => value;
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }

        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);

        public abstract string ToDescriptionString();
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        /// <summary>
        /// Nothing checks that the minimum is below the maximum; BepInEx's range throws
        /// ArgumentException in that case.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }

        public T MaxValue { get; }

        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0)
            {
                return MinValue;
            }

            return MaxValue.CompareTo(value) < 0 ? MaxValue : value;
        }

        public override string ToDescriptionString() => $"# Acceptable value range: From {MinValue} to {MaxValue}";
    }

    /// <summary>A key to hold; written to the file as the key's name, or None.</summary>
    public struct KeyboardShortcut
    {
        public KeyboardShortcut(KeyCode mainKey)
        {
            MainKey = mainKey;
        }

        public KeyCode MainKey { get; }

        /// <summary>
        /// Only the main key is checked; BepInEx's shortcut also takes modifier keys and requires
        /// them to be held.
        /// </summary>
        public bool IsPressed() => MainKey != KeyCode.None && Input.GetKey(MainKey);

        public override string ToString() => MainKey.ToString();

        public static KeyboardShortcut Deserialize(string text)
        {
            // A bad name throws here, so Bind keeps the default; BepInEx's Deserialize logs the
            // error and returns an empty shortcut instead.
            if (!Enum.TryParse(text, true, out KeyCode key) || !Enum.IsDefined(typeof(KeyCode), key))
            {
                throw new FormatException($"'{text}' is not a key name");
            }

            return new KeyboardShortcut(key);
        }
    }
}
