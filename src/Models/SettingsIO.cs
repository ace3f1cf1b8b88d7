/*
 * SettingsIO keeps every setting in static properties and moves them to and from one JSON object
 * keyed by property name. The stored set is found by reflection as the public static properties
 * that have a setter, so adding such a property stores it with no other change. Reset fills in the
 * defaults; the static constructor runs it once and Load runs it again. Load then overwrites each
 * property whose name appears in the file, so missing keys keep their defaults and unknown keys
 * are ignored. Save writes every stored property back, writing nulls as JSON null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MasterVolumeHotkeyController.Models
{
    /// <summary>
    /// The stored settings. Load reads them from one JSON file in the user's application-data
    /// folder; a missing or broken file gives the defaults. Save writes every setting back.
    /// </summary>
    public static class SettingsIO
    {
        /// <summary>
        /// This is a field rather than a property, so Stored skips it and it is never written into
        /// the file. Assigning it before Load or Save redirects both.
        /// </summary>
        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MasterVolumeHotkeyController", "settings.json");

        public static int DeviceRole { get; set; }
        public static OSDVolumeSettings OSDVolumeSettings { get; set; }
        public static bool CkMuteVolumeOnZero { get; set; }
        public static bool CkUnmuteVolumeOnHotkeys { get; set; }
        public static bool CkTickSoundEnabled { get; set; }
        public static bool RadTickSoundOnEachStep { get; set; }
        public static bool RadTickSoundOnCondition { get; set; }
        public static bool CkTickSoundOnPressed { get; set; }
        public static bool CkTickSoundOnRelease { get; set; }
        public static string TbTickSoundFilePath { get; set; }
        public static int TrackTickSoundVolume { get; set; }
        public static Hotkey HkVolumeIncrease { get; set; }
        public static Hotkey HkVolumeDecrease { get; set; }
        public static Hotkey HkVolumeMute { get; set; }
        public static Hotkey HkSwitchDevice { get; set; }
        public static Hotkey HkShowOSD { get; set; }
        public static Hotkey HkToggleOSD { get; set; }
        public static Hotkey HkWinVolumeMixer { get; set; }
        public static List<SpecialHotkey> SpecialHotkeys { get; set; }
        public static Dictionary<string, VolumeBehaviourSettings> VolumeBehaviours { get; set; }
        // Where ApiClient asks for updates; UPDATE_SERVER_URL points a run at another server. It is
        // read at each use and, having no setter, is not stored with the settings.
        public static string UpdateServerUrl => Environment.GetEnvironmentVariable("UPDATE_SERVER_URL") ?? "https://update-server.example/VolumeHotKeys/Update/";

        /// <summary>
        /// Runs before first use, so every property holds a default even if Load is never called.
        /// </summary>
        static SettingsIO()
        {
            Reset();
        }

        /// <summary>
        /// The defaults: hotkeys without keys until set, one volume behaviour that every device
        /// without its own falls back to.
        /// </summary>
        public static void Reset()
        {
            DeviceRole = 0;
            OSDVolumeSettings = new OSDVolumeSettings();
            CkMuteVolumeOnZero = true;
            CkUnmuteVolumeOnHotkeys = true;
            CkTickSoundEnabled = false;
            RadTickSoundOnEachStep = true;
            RadTickSoundOnCondition = false;
            CkTickSoundOnPressed = true;
            CkTickSoundOnRelease = false;
            TbTickSoundFilePath = string.Empty;
            TrackTickSoundVolume = 50;
            HkVolumeIncrease = new Hotkey { Name = HotkeysConstants.KHkVolumeIncrease };
            HkVolumeDecrease = new Hotkey { Name = HotkeysConstants.KHkVolumeDecrease };
            HkVolumeMute = new Hotkey { Name = HotkeysConstants.KHkVolumeMute };
            HkSwitchDevice = new Hotkey { Name = HotkeysConstants.KHkSwitchDevice };
            HkShowOSD = new Hotkey { Name = HotkeysConstants.KHkShowOSD };
            HkToggleOSD = new Hotkey { Name = HotkeysConstants.KHkToggleOSD };
            HkWinVolumeMixer = new Hotkey { Name = HotkeysConstants.KHkWinVolumeMixer };
            SpecialHotkeys = new List<SpecialHotkey>();
            // The empty-string key holds the fallback behaviour.
            VolumeBehaviours = new Dictionary<string, VolumeBehaviourSettings> { { string.Empty, new VolumeBehaviourSettings() } };
        }

        /// <summary>
        /// Replace makes nested objects and lists come fresh from the JSON instead of being filled
        /// into the instances that field initializers already made, so a stored list is not
        /// appended to a default one.
        /// </summary>
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });

        /// <summary>
        /// The reflection runs anew on each access.
        /// </summary>
        private static IEnumerable<PropertyInfo> Stored => typeof(SettingsIO).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.CanWrite);

        public static void Load()
        {
            // Resets first, so a property missing from the file gets its default instead of a
            // value left over from an earlier load.
            Reset();
            try
            {
                JObject stored = JObject.Parse(File.ReadAllText(FilePath));
                foreach (PropertyInfo property in Stored)
                {
                    if (stored.TryGetValue(property.Name, out JToken value))
                    {
                        // A key present with a JSON null sets the property to null.
                        property.SetValue(null, value.ToObject(property.PropertyType, Serializer));
                    }
                }
                // An empty VolumeBehaviours gets its fallback entry back. A null one throws a
                // NullReferenceException here, which sends the whole load to the catch and back to
                // the defaults.
                if (VolumeBehaviours.Count == 0)
                {
                    VolumeBehaviours.Add(string.Empty, new VolumeBehaviourSettings());
                }
            }
            catch (Exception)
            {
                // Any failure, such as a missing file, malformed JSON or a value that does not
                // convert, discards the values already set earlier in the loop and leaves only the
                // defaults.
                Reset();
            }
        }

        public static void Save()
        {
            var stored = new JObject();
            foreach (PropertyInfo property in Stored)
            {
                // A null property is written as JSON null; otherwise the same serializer that Load
                // uses turns the value into a token.
                stored[property.Name] = property.GetValue(null) == null ? JValue.CreateNull() : JToken.FromObject(property.GetValue(null), Serializer);
            }
            // Creates the folder on first save and does nothing when it already exists. Neither
            // this call nor the write below catches exceptions, so failures reach the caller.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, stored.ToString());
        }
    }
}
