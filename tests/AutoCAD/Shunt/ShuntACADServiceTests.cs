/*
 * Checks ShuntACADService on shunt parts made by StandInProject. UpdateShuntData fills a shunt
 * from its part and from the heating and cooling project systems. UpdateShuntUnit writes a
 * recalculated shunt into the part's attributes and into its Xrecord. The recalculation test runs
 * that chain in the order it needs: create the part, read it, size it with
 * SiemensCM.CalculateShunt, then write it back. The tests share project and drawing state, so they
 * need the parallel runs that StandInProject's assembly attribute turns off.
 */
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Siemens.CM;
using BelviLix.Plugins.Tests;
using Xunit;

namespace BelviLix.Plugins.AutoCAD.Shunt
{
    /// <summary>
    /// The methods of ShuntACADService that name no WPF type, on shunt parts of the stand-in.
    /// </summary>
    public class ShuntACADServiceTests
    {
        /// <summary>
        /// The service stores the shunt's XML under this name, and the recalculation test reads the
        /// Xrecord back under it; it equals the XRecordApplicationName that SiemensShuntApplication
        /// reports.
        /// </summary>
        private const string PluginName = "Siemens BelviLix Plugin for AutoCAD";
        private readonly ShuntACADService service = new ShuntACADService(PluginName);
        private readonly MagiComUtils magiComUtils = MagiComUtils.GetMagiComUtilsInstance();

        [Fact]
        public void UpdateShuntData_ReadsThePartAndTheProjectSystems()
        {
            Models.Shunt.Shunt shunt = StandInProject.NewShunt(0);
            shunt.Handle = StandInProject.CreateShuntPart(shunt);
            // CreateShuntPart put 12000 under drivingpressure/min, so writing 11000 to the plain
            // drivingpressure path lets the first assertion show which attribute UpdateShuntData
            // reads the driving pressure from.
            this.magiComUtils.SetPartAttribute(shunt.Handle, "/part/shunt/drivingpressure/pa", 11000.0);

            this.service.UpdateShuntData(ref shunt, this.magiComUtils.GetProjectSystems("heating"), this.magiComUtils.GetProjectSystems("cooling"));

            Assert.Equal(11000, shunt.PrimCircuit.DrivingPressure_Pa);
            Assert.Equal(0.25, shunt.PrimCircuit.Flow_ls);
            // NewShunt set "80.0", but the result is H1's project text with its decimal comma, so
            // the temperatures are copied from the project system as written; the secondary ones
            // come from H2 with a point.
            Assert.Equal("80,0", shunt.PrimCircuit.TempSupply);
            Assert.Equal("40,0", shunt.PrimCircuit.TempReturn);
            Assert.Equal(0.5, shunt.SecCircuit.Flow_ls);
            Assert.Equal(15000, shunt.SecCircuit.PressureDrop_pa);
            Assert.Equal("60.0", shunt.SecCircuit.TempSupply);
            Assert.Equal("40.0", shunt.SecCircuit.TempReturn);
        }

        /// <summary>
        /// The recalculation of the update commands: the part's data, the Siemens calculation, and
        /// the figures of the valve type written back into the same part.
        /// </summary>
        [Theory]
        [InlineData(Valve.ControlValveType.ControlAndBalancingValve)]
        [InlineData(Valve.ControlValveType.Adjustable)]
        [InlineData(Valve.ControlValveType.PICV)]
        public void Recalculation_WritesTheFiguresOfTheValveTypeIntoThePart(Valve.ControlValveType valveType)
        {
            Models.Shunt.Shunt shunt = StandInProject.NewShunt((int)valveType);
            shunt.Handle = StandInProject.CreateShuntPart(shunt);
            this.service.UpdateShuntData(ref shunt, this.magiComUtils.GetProjectSystems("heating"), this.magiComUtils.GetProjectSystems("cooling"));
            // CalculateShunt returns a separate shunt; the old one keeps the part's handle, and
            // UpdateShuntUnit and every read below go through it.
            Models.Shunt.Shunt updatedShunt = new SiemensCM().CalculateShunt(shunt, null);
            // The last assertion finds this version in the Xrecord, which shows the record holds
            // the updated shunt.
            updatedShunt.PluginVersion = "1.0.0.0";

            Assert.True(this.service.UpdateShuntUnit(shunt, updatedShunt));

            Assert.Equal("SH-DN20", this.Read<string>(shunt, "/part/usercode"));
            Assert.Equal(updatedShunt.PrimCircuit.DrivingPressure_Pa, this.Read<double>(shunt, "/part/shunt/drivingpressure/min/pa"), 6);
            Assert.Equal(0.25, this.Read<double>(shunt, "/part/shunt/qv_sizing/ls"), 6);
            Assert.Equal("Custom", this.Read<string>(shunt, "/part/shunt/deltaTmode/id"));
            // 40 is the primary difference, 80 − 40 from H1's "80,0" and "40,0", written as
            // whole-number text.
            Assert.Equal("40", this.Read<string>(shunt, "/part/shunt/deltat/c"));
            // Each valve type writes its own attributes; one left unwritten reads as null through
            // GetPartAttribute<string>.
            switch (valveType)
            {
                case Valve.ControlValveType.PICV:
                    Assert.Equal(updatedShunt.CValve.DPMin_Pa, this.Read<int>(shunt, "/part/shunt/controlvalve/dpmin/pa"));
                    Assert.Equal(12000, this.Read<int>(shunt, "/part/shunt/controlvalve/dpmax/pa"));
                    Assert.Null(this.Read<string>(shunt, "/part/shunt/controlvalve/kv"));
                    break;
                case Valve.ControlValveType.Adjustable:
                    Assert.Equal(4.0, this.Read<double>(shunt, "/part/shunt/controlvalve/kv/dpmin"));
                    Assert.Equal(updatedShunt.CValve.KVSMin, this.Read<double>(shunt, "/part/shunt/controlvalve/kv/dpmax"), 6);
                    Assert.Null(this.Read<string>(shunt, "/part/shunt/controlvalve/kv"));
                    break;
                default:
                    Assert.Equal(4.0, this.Read<double>(shunt, "/part/shunt/controlvalve/kv"));
                    Assert.Equal(4.0, this.Read<double>(shunt, "/part/shunt/balancingvalve/kv/dpmin"));
                    Assert.Equal(updatedShunt.BValve.KvForMaxDp, this.Read<double>(shunt, "/part/shunt/balancingvalve/kv/dpmax"), 6);
                    break;
            }
            Models.Shunt.Shunt stored = XmlSerializeUtils.DeserializeObject<Models.Shunt.Shunt>(XDataUtils.GetXrecord(shunt.Handle, PluginName, "shuntAsXML"));
            Assert.Equal(updatedShunt.ProductID, stored.ProductID);
            Assert.Equal("1.0.0.0", stored.PluginVersion);
        }

        private T Read<T>(Models.Shunt.Shunt shunt, string path)
        {
            return this.magiComUtils.GetPartAttribute<T>(shunt.Handle, path);
        }
    }
}
