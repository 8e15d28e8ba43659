/*
 * Keeps one shared settings object whose DefaultLanguage is read and written through the base
 * class's indexer, and reaches disk only when Save runs.
 */
namespace Lormemex.Properties
{
    /// <summary>
    /// The user's settings, kept between runs once Save is called.
    /// </summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so calls from several threads are serialized.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("0")]
        public int DefaultLanguage
        {
            // The default "0" is converted to the property's int type, so the cast holds before
            // any value is stored.
            get { return (int)this["DefaultLanguage"]; }
            set { this["DefaultLanguage"] = value; }
        }
    }
}
