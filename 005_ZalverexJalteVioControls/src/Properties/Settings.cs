/*
 * Exposes five user-scoped capture settings through one shared instance. Each property reads and
 * writes the base class indexer under its own name, so the string key must match the property
 * name. When nothing is stored yet, the DefaultSettingValue text is converted to the property's
 * type.
 */
using System.Configuration;

namespace Zalverex.JalteVio.Controls.Properties
{
    /// <summary>
    /// Capture settings of SettingsWindow, kept per user by the .NET settings store.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized.
        /// Changes persist only after Save is called on Default.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PlayShutterSound
        {
            get { return (bool)this["PlayShutterSound"]; }
            set { this["PlayShutterSound"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int AutoSaveInterval
        {
            get { return (int)this["AutoSaveInterval"]; }
            set { this["AutoSaveInterval"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("png")]
        public string SaveFormat
        {
            get { return (string)this["SaveFormat"]; }
            set { this["SaveFormat"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Capture")]
        public string SaveBasename
        {
            get { return (string)this["SaveBasename"]; }
            set { this["SaveBasename"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SaveLocation
        {
            get { return (string)this["SaveLocation"]; }
            set { this["SaveLocation"] = value; }
        }
    }
}
