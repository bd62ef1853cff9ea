using System.Collections.Generic;
using System.Globalization;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    /// <summary>
    /// A list of AutoCAD handles, kept as their hexadecimal text.
    /// </summary>
    public class AcadHandlesList
    {
        private readonly List<string> handles = new List<string>();

        public int Count
        {
            get { return this.handles.Count; }
        }

        public void Add(string acadHandle)
        {
            this.handles.Add(acadHandle);
        }

        /// <summary>
        /// A copy of the handles, so callers may go on changing this list while they walk it.
        /// </summary>
        public List<string> GetHandlesList()
        {
            return new List<string>(this.handles);
        }

        /// <summary>
        /// True for a hexadecimal handle above zero; part creation gives anything else on failure.
        /// </summary>
        public static bool IsRealAcadHandle(string acadHandle)
        {
            return long.TryParse(acadHandle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long value) && value > 0;
        }
    }
}
