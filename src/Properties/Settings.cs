namespace Resto.Front.Api.ExciseStampControlPlugin.Properties
{
    /// <summary>
    /// Application settings, read from the host program's config file.
    /// </summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// How many days back a sold excise stamp blocks its sale again.
        /// </summary>
        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("30")]
        public int DaysForCheckingExciseStamps => (int)this[nameof(DaysForCheckingExciseStamps)];
    }
}
