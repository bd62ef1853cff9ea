/*
 * Connects the shunt commands to an external shunt calculator. CalculateShunt builds a request
 * from the shunt's secondary flow, both temperature differences, the available pressure, the valve
 * type and the hand, and on an answer returns a copy with the new product, user code, primary
 * flow, driving pressure and valve figures. GetMirroredShunt returns a copy with the other hand
 * and product. Both work on a copy, so the shunt they are given keeps its values.
 */
using System.Globalization;
using System.Windows;
using BelviLix.Plugins.Application;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Shunt;
using ProShunt;

namespace BelviLix.Plugins.Siemens.CM
{
    /// <summary>
    /// The Siemens connection module: it hands the shunt to the proShunt calculation and maps the
    /// answer back, and it knows the other-hand product and the technical data of a shunt.
    /// </summary>
    public class SiemensCM : IShuntConnModule
    {
        #region IShuntConnModule
        public Models.Shunt.Shunt CalculateShunt(Models.Shunt.Shunt shunt, CustomerData customerData)
        {
            // The secondary temperature difference is supply minus return, so 70 and 50 give 20;
            // the primary one comes from the shunt itself.
            ShuntCalculationResult result = ProShuntCalculator.Calculate(new ShuntCalculationRequest
            {
                SecFlow_ls = shunt.SecCircuit.Flow_ls,
                SecDeltaT = Models.Shunt.Shunt.ParseTemperature(shunt.SecCircuit.TempSupply) - Models.Shunt.Shunt.ParseTemperature(shunt.SecCircuit.TempReturn),
                PrimDeltaT = shunt.DeltaT(),
                // Read from the part, the driving pressure at the shunt counts; a new shunt has only
                // the pressure difference of its primary pipes.
                AvailablePressure_Pa = shunt.PrimCircuit.DrivingPressure_Pa > 0 ? shunt.PrimCircuit.DrivingPressure_Pa : shunt.PrimCircuit.PressureReq_Pa,
                ValveType = shunt.CValve.Type,
                RightHand = shunt.Hand == Models.Shunt.Shunt.ShuntHand.Right
            });
            // The null goes back to the callers in ShuntACADApplication, which then insert or
            // change nothing.
            if (result == null)
            {
                return null;
            }
            // The given shunt keeps its old ProductID and CValve.Type, which RecalculateShunt
            // compares with the result to choose between updating the part and replacing it.
            Models.Shunt.Shunt calculatedShunt = Copy(shunt);
            calculatedShunt.ProductID = result.ProductId;
            calculatedShunt.UserCode = result.UserCode;
            calculatedShunt.PrimCircuit.Flow_ls = result.PrimFlow_ls;
            // Once stored, this value is above zero, so the next calculation of this shunt takes
            // it as the available pressure.
            calculatedShunt.PrimCircuit.DrivingPressure_Pa = result.MinDrivingPressure_Pa;
            // The new valve keeps only the type of the old one; KVSMax takes the kv at minimum dp,
            // KVSMin the kv at maximum dp.
            calculatedShunt.CValve = new Valve
            {
                Type = shunt.CValve.Type,
                KV = result.Kvs,
                KVSMax = result.KvAtMinDp,
                KVSMin = result.KvAtMaxDp,
                DPMin_Pa = result.DpMin_Pa,
                DPMax_Pa = result.DpMax_Pa
            };
            calculatedShunt.BValve = new BalancingValve { KvForMinDp = result.BalancingKvAtMinDp, KvForMaxDp = result.BalancingKvAtMaxDp };
            return calculatedShunt;
        }

        public Models.Shunt.Shunt GetMirroredShunt(Models.Shunt.Shunt shunt, CustomerData customerData)
        {
            Models.Shunt.Shunt mirroredShunt = Copy(shunt);
            // Left turns to Right, and every other hand to Left.
            mirroredShunt.Hand = shunt.Hand == Models.Shunt.Shunt.ShuntHand.Left ? Models.Shunt.Shunt.ShuntHand.Right : Models.Shunt.Shunt.ShuntHand.Left;
            // Only the hand and the product change; the valve figures stay those of the copy.
            mirroredShunt.ProductID = ProShuntCalculator.OtherHandProductId(shunt.ProductID);
            return mirroredShunt;
        }

        public void ShowTechnicalData(Models.Shunt.Shunt shunt, CustomerData customerData)
        {
            // The box title comes from customerData, which must not be null here.
            MessageBox.Show(this.GetTechnicalData(shunt), customerData.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The technical data of the shunt as text, with the valve figures of its valve type.
        /// </summary>
        public string GetTechnicalData(Models.Shunt.Shunt shunt)
        {
            var ci = CultureInfo.InvariantCulture;
            string valveData;
            // PICV and adjustable valves each get a line of their own; any other type falls to the
            // default, which also reads BValve.
            switch (shunt.CValve.Type)
            {
                case (int)Valve.ControlValveType.PICV:
                    valveData = string.Format(ci, "Valve: PICV, kvs {0:0.00}, dp {1} - {2} Pa", shunt.CValve.KV, shunt.CValve.DPMin_Pa, shunt.CValve.DPMax_Pa);
                    break;
                case (int)Valve.ControlValveType.Adjustable:
                    valveData = string.Format(ci, "Valve: adjustable, kv {0:0.00} at min dp, {1:0.00} at max dp", shunt.CValve.KVSMax, shunt.CValve.KVSMin);
                    break;
                default:
                    valveData = string.Format(ci, "Valve: control valve kvs {0:0.00}, balancing valve kv {1:0.00} at min dp, {2:0.00} at max dp", shunt.CValve.KV, shunt.BValve.KvForMinDp, shunt.BValve.KvForMaxDp);
                    break;
            }
            // Flows show three decimals and pressures none, so 1234.56 Pa becomes 1235; the
            // invariant culture keeps a decimal point.
            return string.Format(ci,
                "Product: {0}\r\nUser code: {1}\r\nHand: {2}\r\n{3}\r\n" +
                "Primary circuit: {4:0.000} l/s, {5} / {6} °C, driving pressure {7:0} Pa\r\n" +
                "Secondary circuit: {8:0.000} l/s, {9} / {10} °C, pressure drop {11:0} Pa\r\nPlug-in version: {12}",
                shunt.ProductID, shunt.UserCode, shunt.Hand, valveData,
                shunt.PrimCircuit.Flow_ls, shunt.PrimCircuit.TempSupply, shunt.PrimCircuit.TempReturn, shunt.PrimCircuit.DrivingPressure_Pa,
                shunt.SecCircuit.Flow_ls, shunt.SecCircuit.TempSupply, shunt.SecCircuit.TempReturn, shunt.SecCircuit.PressureDrop_pa, shunt.PluginVersion);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// A deep copy, so that the commands can compare the shunt before and after.
        /// </summary>
        private static Models.Shunt.Shunt Copy(Models.Shunt.Shunt shunt)
        {
            // Only what XmlSerializer writes, the public read-write properties and fields, reaches
            // the copy.
            return XmlSerializeUtils.DeserializeObject<Models.Shunt.Shunt>(XmlSerializeUtils.SerializeObject(shunt));
        }
        #endregion
    }
}
