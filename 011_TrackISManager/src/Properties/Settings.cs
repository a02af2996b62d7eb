namespace TrackIS.Manager.Properties
{
    /// <summary>
    /// The manager's user settings: the connection string received from the service.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so settings read and written from several threads are
        /// locked.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// User scoped: kept per Windows user, changeable at run time and saved; empty until the
        /// service's string is stored.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TrackIS_ConnectionString
        {
            // The key must equal the property name.
            get { return ((string)(this["TrackIS_ConnectionString"])); }
            set { this["TrackIS_ConnectionString"] = value; }
        }
    }
}
