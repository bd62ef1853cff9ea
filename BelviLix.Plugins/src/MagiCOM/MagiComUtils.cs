using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media.Media3D;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.Models.Shunt;
using BelviLixAutomation;

namespace BelviLix.Plugins.MagiCOM
{
    /// <summary>
    /// The plug-in's way to BelviLix's automation interface: part and project attributes, part
    /// creation and erase, device registration and the project's systems. One instance is shared.
    /// </summary>
    public class MagiComUtils
    {
        private static readonly MagiComUtils instance = new MagiComUtils();

        private MagiComUtils()
        {
        }

        public static MagiComUtils GetMagiComUtilsInstance()
        {
            return instance;
        }

        #region Attributes
        /// <summary>
        /// The BelviLix version as a number such as 20174000 for 2017.4.
        /// </summary>
        public int GetVersion()
        {
            return BelviLixProgram.Version;
        }

        /// <summary>
        /// Reads an attribute of the part, or of the project when the handle is null, as T. BelviLix
        /// delivers text; numbers may come with a decimal comma, such as 12,0000000.
        /// </summary>
        public T GetPartAttribute<T>(string acadHandle, string path)
        {
            string text = BelviLixProgram.GetAttribute(acadHandle, path);
            if (typeof(T) == typeof(string))
            {
                return (T)(object)text;
            }
            if (typeof(T) == typeof(double))
            {
                return (T)(object)double.Parse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            // Points and vectors come as x,y,z. Their type converters read them, so that no
            // Media3D type is named here.
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
        }

        public void SetPartAttribute<T>(string acadHandle, string path, T value)
        {
            BelviLixProgram.SetAttribute(acadHandle, path, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The heating ("heating") or cooling ("cooling") systems of the project, in their order.
        /// </summary>
        public List<BelviLixProjectSystem> GetProjectSystems(string systemType)
        {
            var systems = new List<BelviLixProjectSystem>();
            while (true)
            {
                string path = "/project/" + systemType + "/system[" + systems.Count + "]";
                string id = this.GetPartAttribute<string>(null, path + "/id");
                if (id == null)
                {
                    return systems;
                }
                systems.Add(new BelviLixProjectSystem
                {
                    ID = id,
                    Temp1 = this.GetPartAttribute<double>(null, path + "/temp/supply"),
                    Temp2 = this.GetPartAttribute<double>(null, path + "/temp/return")
                });
            }
        }
        #endregion

        #region Parts
        public AcadHandlesList GetPackagePartList(string acadHandle)
        {
            var acadHandlesList = new AcadHandlesList();
            BelviLixProgram.GetPackageParts(acadHandle).ForEach(acadHandlesList.Add);
            return acadHandlesList;
        }

        /// <summary>
        /// Erases the part with its package parts.
        /// </summary>
        public void ErasePart(string acadHandle)
        {
            BelviLixProgram.Erase(acadHandle);
        }

        public void ErasePart(AcadHandlesList acadHandlesList)
        {
            acadHandlesList.GetHandlesList().ForEach(this.ErasePart);
        }

        /// <summary>
        /// Registers the product of the QPD temp file in the project. 0 means success.
        /// </summary>
        public int AddDeviceToBelviLixProject(string qpdFileName, string deviceType, string userCode, string nwProductId, string productId)
        {
            return BelviLixProgram.AddDevice(qpdFileName, deviceType, userCode, nwProductId, productId);
        }

        // The three creation calls take the figures as invariant text and return the handle of the
        // new shunt part. extraFigure1 and extraFigure2 are two further figures of the call, which
        // the plug-in always sends as 5.

        public string CreatePressureIndependentControlValveShunt(string userCode, string nwProductId, string productId, string primSystemId, string secSystemId, string behaviorCodes,
            string flow_ls, string drivingPressure_Pa, string dpMin_Pa, string dpMax_Pa, string deltaTMode, string deltaT, string extraFigure1, string extraFigure2,
            Point3D position, Vector3D direction, Vector3D normal)
        {
            return this.CreateShunt(userCode, nwProductId, productId, primSystemId, secSystemId, behaviorCodes, flow_ls, drivingPressure_Pa, deltaTMode, deltaT, position, direction, normal,
                new Dictionary<string, string> { ["/part/shunt/controlvalve/dpmin/pa"] = dpMin_Pa, ["/part/shunt/controlvalve/dpmax/pa"] = dpMax_Pa });
        }

        public string CreateAdjustableControlValveShunt(string userCode, string nwProductId, string productId, string primSystemId, string secSystemId, string behaviorCodes,
            string flow_ls, string drivingPressure_Pa, string kvForMinDp, string kvForMaxDp, string deltaTMode, string deltaT, string extraFigure1, string extraFigure2,
            Point3D position, Vector3D direction, Vector3D normal)
        {
            return this.CreateShunt(userCode, nwProductId, productId, primSystemId, secSystemId, behaviorCodes, flow_ls, drivingPressure_Pa, deltaTMode, deltaT, position, direction, normal,
                new Dictionary<string, string> { ["/part/shunt/controlvalve/kv/dpmin"] = kvForMinDp, ["/part/shunt/controlvalve/kv/dpmax"] = kvForMaxDp });
        }

        public string CreateControlAndBalancingValveShunt(string userCode, string nwProductId, string productId, string primSystemId, string secSystemId, string behaviorCodes,
            string flow_ls, string drivingPressure_Pa, string balancingKvForMinDp, string balancingKvForMaxDp, string controlValveKv, string deltaTMode, string deltaT, string extraFigure1, string extraFigure2,
            Point3D position, Vector3D direction, Vector3D normal)
        {
            return this.CreateShunt(userCode, nwProductId, productId, primSystemId, secSystemId, behaviorCodes, flow_ls, drivingPressure_Pa, deltaTMode, deltaT, position, direction, normal,
                new Dictionary<string, string>
                {
                    ["/part/shunt/balancingvalve/kv/dpmin"] = balancingKvForMinDp,
                    ["/part/shunt/balancingvalve/kv/dpmax"] = balancingKvForMaxDp,
                    ["/part/shunt/controlvalve/kv"] = controlValveKv
                });
        }

        /// <summary>
        /// Creates the shunt part of a registered product with the figures that all valve types
        /// share and those of its valve.
        /// </summary>
        private string CreateShunt(string userCode, string nwProductId, string productId, string primSystemId, string secSystemId, string behaviorCodes,
            string flow_ls, string drivingPressure_Pa, string deltaTMode, string deltaT, Point3D position, Vector3D direction, Vector3D normal, Dictionary<string, string> attributes)
        {
            attributes["/part/usercode"] = userCode;
            attributes["/part/product/id"] = productId;
            attributes["/part/shunt/behavior"] = behaviorCodes;
            attributes["/part/shunt/qv_sizing/ls"] = flow_ls;
            attributes["/part/shunt/drivingpressure/min/pa"] = drivingPressure_Pa;
            attributes["/part/shunt/deltaTmode/id"] = deltaTMode;
            attributes["/part/shunt/deltat/c"] = deltaT;
            attributes["/part/direction/wcs"] = direction.ToString(CultureInfo.InvariantCulture);
            attributes["/part/normal/wcs"] = normal.ToString(CultureInfo.InvariantCulture);
            return BelviLixProgram.CreateShunt(nwProductId, primSystemId, secSystemId, attributes, new[] { position.X, position.Y, position.Z });
        }
        #endregion
    }
}
