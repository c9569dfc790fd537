using System.Configuration;

namespace Zalverex.QClick.Common
{
    /// <summary>
    /// Typed reads of the application's appSettings (app.config).
    /// </summary>
    public static class AppConfig
    {
        /// <summary>
        /// A missing setting, or one that is not "true"/"false", gives bDefault.
        /// </summary>
        public static bool GetBoolean(string sSettingName, bool bDefault)
        {
            string sValue = ConfigurationManager.AppSettings[sSettingName];
            bool bValue;
            if (sValue == null || !bool.TryParse(sValue.Trim(), out bValue))
                return bDefault;
            return bValue;
        }
    }
}
