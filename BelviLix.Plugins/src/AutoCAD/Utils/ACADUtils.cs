using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.ApplicationServices;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    /// <summary>
    /// Object selection and coordinate transforms in the open drawing.
    /// </summary>
    public static class ACADUtils
    {
        public enum SelectObjectsRetVal
        {
            OK,
            None,
            NotFound,
            Cancel
        }

        /// <summary>
        /// Asks the user to select objects. OK: the handles of the selected objects of the drawing;
        /// None: nothing was selected; NotFound: none of the selected objects is in the drawing.
        /// </summary>
        public static AcadHandlesList SelectObjects(string prompt, ref SelectObjectsRetVal retVal)
        {
            var acadHandlesList = new AcadHandlesList();
            string[] selection = Drawing.GetSelection(prompt);
            if (selection == null)
            {
                retVal = SelectObjectsRetVal.None;
                return acadHandlesList;
            }
            foreach (string acadHandle in selection)
            {
                if (Drawing.Contains(acadHandle))
                {
                    acadHandlesList.Add(acadHandle.ToUpperInvariant());
                }
            }
            retVal = acadHandlesList.Count > 0 ? SelectObjectsRetVal.OK : SelectObjectsRetVal.NotFound;
            return acadHandlesList;
        }

        /// <summary>
        /// A point of the current UCS in world coordinates.
        /// </summary>
        public static Point3D TransformByUCS(Point3D point)
        {
            Vector3D vector = TransformByUCS(new Vector3D(point.X, point.Y, point.Z));
            return new Point3D(Drawing.UcsOrigin[0] + vector.X, Drawing.UcsOrigin[1] + vector.Y, Drawing.UcsOrigin[2] + vector.Z);
        }

        /// <summary>
        /// A vector of the current UCS in world coordinates.
        /// </summary>
        public static Vector3D TransformByUCS(Vector3D vector)
        {
            double[] x = Drawing.UcsXAxis, y = Drawing.UcsYAxis, z = Drawing.UcsZAxis;
            return new Vector3D(
                vector.X * x[0] + vector.Y * y[0] + vector.Z * z[0],
                vector.X * x[1] + vector.Y * y[1] + vector.Z * z[1],
                vector.X * x[2] + vector.Y * y[2] + vector.Z * z[2]);
        }
    }
}
