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
