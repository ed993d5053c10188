/*
 * Loads the program's toolbar images and its window icon from the embedded resources named
 * Builder.Properties.Resources, reading them on demand. Each property asks the one shared resource
 * manager for the entry with its own name and casts the result.
 */
using System.Drawing;
using System.Resources;

namespace Builder.Properties
{
    /// <summary>
    /// The images and the icon in Resources.resx.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The base name must match the embedded .resources name in this assembly; otherwise every
        /// property throws MissingManifestResourceException on first use.
        /// </summary>
        static readonly ResourceManager s_ResourceManager = new ResourceManager("Builder.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap BuyLicense1 => GetImage(nameof(BuyLicense1));
        internal static Bitmap Key => GetImage(nameof(Key));
        internal static Bitmap UpdateSources => GetImage(nameof(UpdateSources));
        internal static Bitmap New => GetImage(nameof(New));
        internal static Bitmap Open => GetImage(nameof(Open));
        internal static Bitmap Save => GetImage(nameof(Save));
        internal static Bitmap About => GetImage(nameof(About));
        internal static Bitmap Debug => GetImage(nameof(Debug));
        internal static Icon Builder => (Icon)s_ResourceManager.GetObject(nameof(Builder));

        /// <summary>
        /// GetObject gives null for a name with no entry, and casting null to Bitmap succeeds, so a
        /// misspelt name only shows up where the image is used.
        /// </summary>
        static Bitmap GetImage(string strName)
        {
            return (Bitmap)s_ResourceManager.GetObject(strName);
        }
    }
}
