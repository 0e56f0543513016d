// Stand-in for BepInEx, the plug-in loader, which does not run here: the plug-in attribute and
// base class, the config file and the log, with only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    /// Names a plug-in class for the loader.
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }

        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
            Version = version;
        }
    }

    /// A plug-in: its log and its config file are set up from its BepInPlugin attribute.
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Logging
{
    /// Writes a plug-in's messages to standard output.
    public class ManualLogSource
    {
        private readonly string m_name;

        public ManualLogSource(string name)
        {
            m_name = name;
        }

        public void LogInfo(object data)
        {
            // Writes straight to standard output, where BepInEx hands the message to its
            // registered log listeners.
            Console.WriteLine($"[Info: {m_name}] {data}");
        }
    }
}

namespace BepInEx.Configuration
{
    /// A settings file: every bound entry under [Section], its description as a comment and
    /// Key = value. A value found in the file wins over the default.
    public class ConfigFile
    {
        private readonly string m_path;
        private readonly Dictionary<string, string> m_read = new Dictionary<string, string>();
        /// <summary>
        /// Each Bind adds another line here even for a section and key that are already bound,
        /// unlike BepInEx, which returns the entry already bound.
        /// </summary>
        private readonly List<KeyValuePair<string, Func<string>>> m_lines = new List<KeyValuePair<string, Func<string>>>();

        public ConfigFile(string path)
        {
            m_path = path;
            if (!File.Exists(path))
                return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("["))
                    section = line.Trim('[', ']');
                else if (!line.StartsWith("#") && equals > 0)
                    m_read[section + "." + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            ConfigEntry<T> entry = new ConfigEntry<T>();
            string text;
            T value = m_read.TryGetValue(section + "." + key, out text) ? (T)Parse(text, typeof(T)) : defaultValue;
            entry.Value = description.AcceptableValues != null ? (T)description.AcceptableValues.Clamp(value) : value;
            // Only the description is written as a comment, while BepInEx writes it after '##' and
            // adds lines for the setting's type and default value.
            m_lines.Add(new KeyValuePair<string, Func<string>>(section,
                () => $"# {description.Description}\n{key} = {Format(entry.Value)}\n"));
            Save();
            return entry;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_path)));
            using (StreamWriter writer = new StreamWriter(m_path))
            {
                foreach (IGrouping<string, KeyValuePair<string, Func<string>>> section in m_lines.GroupBy(l => l.Key))
                {
                    writer.Write($"[{section.Key}]\n\n");
                    foreach (KeyValuePair<string, Func<string>> line in section)
                        writer.Write(line.Value() + "\n");
                }
            }
        }

        private static string Format(object value)
        {
            if (value is Color)
            {
                Color c = (Color)value;
                return string.Concat(Array.ConvertAll(new[] { c.r, c.g, c.b, c.a },
                    f => ((int)Math.Round(Mathf.Clamp01(f) * 255f)).ToString("X2")));
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture).ToLowerInvariant();
        }

        private static object Parse(string text, Type type)
        {
            if (type != typeof(Color))
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            float[] parts = new float[4];
            for (int i = 0; i < 4; i++)
                parts[i] = int.Parse(text.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f;
            return new Color(parts[0], parts[1], parts[2], parts[3]);
        }
    }

    public class ConfigEntry<T>
    {
        /// <summary>
        /// Setting Value here does not clamp, save the file or raise an event, unlike BepInEx,
        /// whose ConfigEntry clamps to its acceptable values, raises SettingChanged and saves.
        /// </summary>
        public T Value { get; set; }
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }

        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    /// Keeps a setting between a minimum and a maximum.
    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        private readonly T m_min;
        private readonly T m_max;

        public AcceptableValueRange(T min, T max)
        {
            m_min = min;
            m_max = max;
        }

        public override object Clamp(object value)
        {
            if (m_min.CompareTo(value) > 0) return m_min;
            if (m_max.CompareTo(value) < 0) return m_max;
            return value;
        }
    }
}
