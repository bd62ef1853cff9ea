using Autodesk.AutoCAD.ApplicationServices;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    /// <summary>
    /// Text data that the plug-in keeps in the Xrecords of drawing objects, under its application
    /// name and a key.
    /// </summary>
    public static class XDataUtils
    {
        /// <summary>
        /// The stored text, or null where the object has none under that name and key.
        /// </summary>
        public static string GetXrecord(string acadHandle, string applicationName, string key)
        {
            return Drawing.GetXrecord(acadHandle, applicationName, key);
        }

        public static void SetXrecord(string acadHandle, string applicationName, string key, string text)
        {
            Drawing.SetXrecord(acadHandle, applicationName, key, text);
        }
    }
}
