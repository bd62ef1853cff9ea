using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.ApplicationServices;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    /// <summary>
    /// Lets the user drag objects of the drawing into place.
    /// </summary>
    public static class JigglerUtils
    {
        public enum JigglingResult
        {
            MovedSuccessfully,
            Cancelled
        }

        /// <summary>
        /// The user gives the point to which the base point goes; all the objects move with it. When
        /// the user cancels, nothing moves.
        /// </summary>
        public static JigglingResult Jigg(AcadHandlesList acadHandlesList, Point3D basePoint, string prompt)
        {
            double[] point = Drawing.GetPoint(prompt ?? "Specify the position");
            if (point == null)
            {
                return JigglingResult.Cancelled;
            }
            double[] displacement = { point[0] - basePoint.X, point[1] - basePoint.Y, point[2] - basePoint.Z };
            foreach (string acadHandle in acadHandlesList.GetHandlesList())
            {
                Drawing.Move(acadHandle, displacement);
            }
            return JigglingResult.MovedSuccessfully;
        }
    }
}
