using System.Collections.Generic;
using System.Globalization;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.QPD;
using BelviLixAutomation;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelviLix.Plugins.Tests
{
    /// <summary>
    /// The BelviLix project on the stand-in that the tests work on. The stand-ins are static, as
    /// the programs they stand for are one per process, so the tests run one at a time.
    /// </summary>
    internal static class StandInProject
    {
        /// <summary>
        /// Heating system H1, 80/40 °C, feeds the primary circuits; H2, 60/40 °C, the secondary
        /// ones. H1's temperatures come with a decimal comma, as BelviLix may deliver them.
        /// </summary>
        public static void AddHeatingSystems()
        {
            BelviLixProgram.ProjectAttributes["/project/heating/system[0]/id"] = "H1";
            BelviLixProgram.ProjectAttributes["/project/heating/system[0]/temp/supply"] = "80,0";
            BelviLixProgram.ProjectAttributes["/project/heating/system[0]/temp/return"] = "40,0";
            BelviLixProgram.ProjectAttributes["/project/heating/system[1]/id"] = "H2";
            BelviLixProgram.ProjectAttributes["/project/heating/system[1]/temp/supply"] = "60.0";
            BelviLixProgram.ProjectAttributes["/project/heating/system[1]/temp/return"] = "40.0";
        }

        /// <summary>
        /// Registers the shunt's product from a QPD file and creates its part between H1 and H2,
        /// as ShuntACADService.InsertShunt does where WPF runs, and returns the part's handle.
        /// </summary>
        public static string CreateShuntPart(Models.Shunt.Shunt shunt)
        {
            AddHeatingSystems();
            var qpdManager = new QPDManager();
            qpdManager.OpenTempDb(ref shunt);
            qpdManager.CreateShuntRecords(shunt);
            qpdManager.CloseDB();
            MagiComUtils.GetMagiComUtilsInstance().AddDeviceToBelviLixProject(shunt.QpdTempFileName, "hShuntStationType", shunt.UserCode, shunt.ProductID, shunt.ProductID);
            qpdManager.DeleteDB(shunt.QpdTempFileName);
            return BelviLixProgram.CreateShunt(shunt.ProductID, "H1", "H2", new Dictionary<string, string>
            {
                ["/part/shunt/drivingpressure/min/pa"] = shunt.PrimCircuit.DrivingPressure_Pa.ToString(CultureInfo.InvariantCulture),
                ["/part/shunt/qv_sizing/ls"] = shunt.PrimCircuit.Flow_ls.ToString(CultureInfo.InvariantCulture)
            }, new double[3]);
        }

        /// <summary>
        /// A shunt between H1 (80/40 °C) and H2 (60/40 °C) with a secondary flow of 0.5 l/s and a
        /// driving pressure of 12 kPa, of the given valve type.
        /// </summary>
        public static Models.Shunt.Shunt NewShunt(int valveType)
        {
            var shunt = new Models.Shunt.Shunt { ProductID = "OLD-PRODUCT-L", UserCode = "SH-OLD" };
            shunt.CValve.Type = valveType;
            shunt.PrimCircuit.SystemId1 = "H1";
            shunt.PrimCircuit.TempSupply = "80.0";
            shunt.PrimCircuit.TempReturn = "40.0";
            shunt.PrimCircuit.Flow_ls = 0.25;
            shunt.PrimCircuit.DrivingPressure_Pa = 12000;
            shunt.SecCircuit.SystemId1 = "H2";
            shunt.SecCircuit.TempSupply = "60.0";
            shunt.SecCircuit.TempReturn = "40.0";
            shunt.SecCircuit.Flow_ls = 0.5;
            shunt.SecCircuit.PressureDrop_pa = 15000;
            return shunt;
        }
    }
}
