using System.Configuration;

namespace Builder.Properties
{
    /// <summary>
    /// The user's settings, saved when the main window closes.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());
    }
}
