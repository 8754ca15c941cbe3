// Stand-in for the BepInEx mod loader's library, which can't be had here: the plug-in attribute, the
// plug-in base class with its config file and its logger, and only the members that the plug-in calls.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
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
        }

        public string GUID { get; }

        public string Name { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
            Logger = new ManualLogSource(info.Name);
        }

        /// <summary>
        /// The file BepInEx/config/GUID.cfg under the game's folder, the working directory.
        /// </summary>
        protected ConfigFile Config { get; }

        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string path;

        public ConfigFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Reads the key's value from the file when the file holds it under the section; a value that doesn't
        /// read as T keeps the default. Otherwise the entry is written to the file, for the user to edit.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigEntry<T> entry = new ConfigEntry<T> { Value = defaultValue };
            string currentSection = null;
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path).Select((string l) => l.Trim()) : Enumerable.Empty<string>())
            {
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    currentSection = line.Substring(1, line.Length - 2);
                }
                else if (currentSection == section && !line.StartsWith("#") && equals > 0 && line.Substring(0, equals).Trim() == key)
                {
                    try
                    {
                        entry.Value = (T)Convert.ChangeType(line.Substring(equals + 1).Trim(), typeof(T), CultureInfo.InvariantCulture);
                    }
                    catch (Exception e) when (e is FormatException || e is OverflowException)
                    {
                    }
                    return entry;
                }
            }
            string defaultText = Convert.ToString(defaultValue, CultureInfo.InvariantCulture);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, $"[{section}]\n\n## {description}\n# Setting type: {typeof(T).Name}\n# Default value: {defaultText}\n{key} = {defaultText}\n\n");
            return entry;
        }
    }

    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogWarning(object data)
        {
            Console.WriteLine($"[Warning:{sourceName}] {data}");
        }

        public void LogError(object data)
        {
            Console.WriteLine($"[Error  :{sourceName}] {data}");
        }
    }
}
