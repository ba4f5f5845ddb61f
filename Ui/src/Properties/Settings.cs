namespace Ui.Properties
{
    using System.Configuration;

    /// <summary>
    /// The program's user settings, saved per user by the settings provider.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Shows the AVL button when avl.url lies beside the program.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsArmorUser
        {
            get { return (bool)this["IsArmorUser"]; }
            set { this["IsArmorUser"] = value; }
        }

        /// <summary>
        /// Asks to update the source list and database when a recorder reports another company
        /// or vehicle than the one stored.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool IsChangeVehicleName
        {
            get { return (bool)this["IsChangeVehicleName"]; }
            set { this["IsChangeVehicleName"] = value; }
        }
    }
}
