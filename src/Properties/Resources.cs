using System.Drawing;

namespace PhotoSyncShellExtension.Properties
{
    internal static class Resources
    {
        // A blank placeholder for the entry's icon.
        internal static Bitmap photosync_13 =>
            new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("photosync_13.png"));
    }
}
