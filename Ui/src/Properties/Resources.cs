namespace Ui.Properties
{
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Files embedded in the program.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The empty recorder database (Resources/Cms.mdb) that DatabaseConfigure unpacks on the
        /// first start.
        /// </summary>
        internal static byte[] Cms
        {
            get { return GetResourceBytes("Ui.Resources.Cms.mdb"); }
        }

        /// <summary>
        /// The loading animation (Resources/loader.gif) the loader images play.
        /// </summary>
        internal static System.Drawing.Bitmap loader
        {
            // GDI+ reads a GIF's frames from its stream, so the stream stays open with the bitmap.
            get { return GetResourceBitmap("Ui.Resources.loader.gif"); }
        }

        /// <summary>
        /// The picture a player window shows while it plays nothing (Resources/Intro_Screen.png).
        /// </summary>
        internal static System.Drawing.Bitmap Intro_Screen
        {
            get { return GetResourceBitmap("Ui.Resources.Intro_Screen.png"); }
        }

        internal static System.Drawing.Bitmap ZoomIn
        {
            get { return GetResourceBitmap("Ui.Resources.ZoomIn.png"); }
        }

        internal static System.Drawing.Bitmap ZoomOut
        {
            get { return GetResourceBitmap("Ui.Resources.ZoomOut.png"); }
        }

        internal static System.Drawing.Bitmap CenterRect
        {
            get { return GetResourceBitmap("Ui.Resources.CenterRect.png"); }
        }

        private static System.Drawing.Bitmap GetResourceBitmap(string name)
        {
            return new System.Drawing.Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
        }

        private static byte[] GetResourceBytes(string name)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
