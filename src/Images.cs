using System.Drawing;

namespace FtpPlugin
{
    /// <summary>The plug-in's images. Folder7 is a blank placeholder for the toolbar button's icon.</summary>
    internal static class Images
    {
        public static Image Folder7
        {
            get { return new Bitmap(16, 16); }
        }
    }
}
