// Stand-in for the BelviLix program's automation interface, which the plug-in reaches only through
// MagiComUtils. BelviLix can't run here; this is a plain in-memory project: its attributes (such as
// /project/heating/system[0]/id), the parts in the open drawing with their attributes and package
// parts, and the devices registered from QPD temp files.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;

namespace BelviLixAutomation
{
    public static class BelviLixProgram
    {
        #region Private members
        private static readonly Dictionary<string, Dictionary<string, string>> parts = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, List<string>> packageParts = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Properties
        /// <summary>
        /// The program version as a number such as 20174000 for 2017.4.
        /// </summary>
        public static int Version { get; set; } = 20180000;

        /// <summary>
        /// Project attributes by path; a null handle reads them.
        /// </summary>
        public static Dictionary<string, string> ProjectAttributes { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The product records of the registered devices, by product ID.
        /// </summary>
        public static Dictionary<string, DataRow> Devices { get; } = new Dictionary<string, DataRow>();
        #endregion

        #region Attributes
        /// <summary>
        /// The attribute's text, or null where the part or project has none. Project paths are read
        /// with or without a part's handle. A part's position is that of its entity in the drawing,
        /// as x,y,z.
        /// </summary>
        public static string GetAttribute(string handle, string path)
        {
            if (handle == null || path.StartsWith("/project/"))
            {
                return ProjectAttributes.TryGetValue(path, out string projectValue) ? projectValue : null;
            }
            if (path == "/part/position/wcs")
            {
                return string.Join(",", Drawing.GetPosition(handle).Select(value => value.ToString(CultureInfo.InvariantCulture)));
            }
            return parts[handle].TryGetValue(path, out string value) ? value : null;
        }

        public static void SetAttribute(string handle, string path, string value)
        {
            parts[handle][path] = value;
        }
        #endregion

        #region Parts
        /// <summary>
        /// Creates a part, such as a pipe, in the drawing and returns its handle.
        /// </summary>
        public static string CreatePart(IDictionary<string, string> attributes, double[] position)
        {
            string handle = Drawing.AddEntity(position);
            parts[handle] = new Dictionary<string, string>(attributes);
            packageParts[handle] = new List<string>();
            return handle;
        }

        /// <summary>
        /// Creates a shunt part of a registered product, with two package parts: the primary side
        /// first, the secondary side second. Gives an empty handle when the product is not registered.
        /// The program's own figures of the part are taken from what it was created with (driving
        /// pressure and primary flow) and from the product record (secondary flow and pressure drop).
        /// </summary>
        public static string CreateShunt(string productId, string primarySystemId, string secondarySystemId, IDictionary<string, string> attributes, double[] position)
        {
            if (productId == null || !Devices.TryGetValue(productId, out DataRow product))
            {
                return "";
            }
            var shuntAttributes = new Dictionary<string, string>(attributes)
            {
                ["/part/type/define"] = "EWAPART_SHUNT",
                ["/part/type/name"] = "Shunt unit",
                ["/part/system/id"] = primarySystemId,
                ["/part/shunt/drivingpressure/pa"] = attributes["/part/shunt/drivingpressure/min/pa"],
                ["/part/shunt/primary/qv/ls"] = attributes["/part/shunt/qv_sizing/ls"],
                ["/part/shunt/secondary/qv/ls"] = Convert.ToString(product["SecFlow_ls"], CultureInfo.InvariantCulture),
                ["/part/shunt/secondary/dp/pa"] = Convert.ToString(product["SecPressureDrop_Pa"], CultureInfo.InvariantCulture)
            };
            string handle = CreatePart(shuntAttributes, position);
            foreach (string systemId in new[] { primarySystemId, secondarySystemId })
            {
                packageParts[handle].Add(CreatePart(new Dictionary<string, string> { ["/part/type/name"] = "Shunt connection", ["/part/system/id"] = systemId }, position));
            }
            return handle;
        }

        public static List<string> GetPackageParts(string handle)
        {
            return new List<string>(packageParts[handle]);
        }

        /// <summary>
        /// Erases the part, with the package parts that belong to it. An erased handle is ignored.
        /// </summary>
        public static void Erase(string handle)
        {
            if (!parts.Remove(handle))
            {
                return;
            }
            packageParts[handle].ForEach(Erase);
            packageParts.Remove(handle);
            Drawing.Erase(handle);
        }
        #endregion

        #region Devices
        /// <summary>
        /// Registers the product of the QPD temp file in the project. Returns 0 when it is
        /// registered, 1 when the file can't be read, 2 when it holds no record of the product.
        /// </summary>
        public static int AddDevice(string qpdFile, string deviceType, string userCode, string nwProductId, string productId)
        {
            var database = new DataSet();
            try
            {
                database.ReadXml(qpdFile);
            }
            catch (Exception)
            {
                return 1;
            }
            DataRow product = database.Tables["Product"]?.Rows.Cast<DataRow>().FirstOrDefault(row => productId != null && (string)row["ProductID"] == productId);
            if (product == null)
            {
                return 2;
            }
            Devices[nwProductId] = product;
            return 0;
        }
        #endregion
    }
}
