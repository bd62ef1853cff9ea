// Stand-in for the drawing that is open in AutoCAD: its entities by handle (each with a position and
// its Xrecords), the current UCS, and the user's answers to prompts, which are read from the console.
// AutoCAD can't run here; this is a plain in-memory model of what the plug-in asks of it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Drawing
    {
        #region Private members
        /// <summary>
        /// The last handle given out; handles are hexadecimal numbers, as AutoCAD's are.
        /// </summary>
        private static long lastHandle = 0x200;
        private static readonly Dictionary<string, Entity> entities = new Dictionary<string, Entity>(StringComparer.OrdinalIgnoreCase);

        private class Entity
        {
            public double[] Position;
            public readonly Dictionary<string, string> Xrecords = new Dictionary<string, string>();
        }
        #endregion

        #region UCS
        // The current UCS in world coordinates: its origin and its three axes.
        public static double[] UcsOrigin { get; set; } = { 0, 0, 0 };
        public static double[] UcsXAxis { get; set; } = { 1, 0, 0 };
        public static double[] UcsYAxis { get; set; } = { 0, 1, 0 };
        public static double[] UcsZAxis { get; set; } = { 0, 0, 1 };
        #endregion

        #region Entities
        /// <summary>
        /// Adds an entity at the given world position and returns its new handle.
        /// </summary>
        public static string AddEntity(double[] position)
        {
            string handle = (++lastHandle).ToString("X", CultureInfo.InvariantCulture);
            entities[handle] = new Entity { Position = (double[])position.Clone() };
            return handle;
        }

        public static bool Contains(string handle)
        {
            return handle != null && entities.ContainsKey(handle);
        }

        public static double[] GetPosition(string handle)
        {
            return (double[])entities[handle].Position.Clone();
        }

        public static void Move(string handle, double[] displacement)
        {
            double[] position = entities[handle].Position;
            for (int i = 0; i < 3; i++)
            {
                position[i] += displacement[i];
            }
        }

        /// <summary>
        /// Erases the entity with its Xrecords.
        /// </summary>
        public static void Erase(string handle)
        {
            entities.Remove(handle);
        }

        /// <summary>
        /// The text of the entity's Xrecord, or null where it has none.
        /// </summary>
        public static string GetXrecord(string handle, string application, string key)
        {
            return entities[handle].Xrecords.TryGetValue(application + "/" + key, out string text) ? text : null;
        }

        public static void SetXrecord(string handle, string application, string key, string text)
        {
            entities[handle].Xrecords[application + "/" + key] = text;
        }
        #endregion

        #region Prompts
        /// <summary>
        /// Asks the user to select objects: the handles typed on one line. An empty line or the end
        /// of the input selects nothing and gives null.
        /// </summary>
        public static string[] GetSelection(string prompt)
        {
            string line = Ask(prompt + " (handles, ENTER for none)");
            return string.IsNullOrWhiteSpace(line) ? null : line.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Asks the user for a point, typed as x,y,z. An empty line or the end of the input cancels
        /// and gives null.
        /// </summary>
        public static double[] GetPoint(string prompt)
        {
            string line = Ask(prompt + " (x,y,z, ENTER to cancel)");
            if (string.IsNullOrWhiteSpace(line))
            {
                return null;
            }
            string[] parts = line.Split(',');
            var point = new double[3];
            for (int i = 0; i < parts.Length && i < 3; i++)
            {
                point[i] = double.Parse(parts[i], CultureInfo.InvariantCulture);
            }
            return point;
        }

        private static string Ask(string prompt)
        {
            Console.Write(prompt + ": ");
            string line = Console.In.ReadLine();
            Console.WriteLine();
            return line;
        }
        #endregion
    }
}
