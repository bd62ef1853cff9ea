/*
 * Tests MagiComUtils on parts and project systems made through BelviLixProgram and StandInProject:
 * typed attribute reads, reading the project systems of one kind, and a shunt's package parts and
 * their erasure.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Tests;
using BelviLixAutomation;
using Xunit;

namespace BelviLix.Plugins.MagiCOM
{
    public class MagiComUtilsTests
    {
        private readonly MagiComUtils magiComUtils = MagiComUtils.GetMagiComUtilsInstance();

        #region Attributes
        [Fact]
        public void GetPartAttribute_ConvertsTheTextOfThePart()
        {
            // The texts mix a decimal comma and a decimal point, so the reads below show that
            // GetPartAttribute parses both into the same double.
            string pipe = BelviLixProgram.CreatePart(new Dictionary<string, string>
            {
                ["/part/ptot_sizingflow/pa"] = "12,5",
                ["/part/qv_sizingflow/ls"] = "12.5",
                ["/part/count"] = "3",
                ["/part/type/name"] = "Pipe/supply"
            }, new double[3]);

            Assert.Equal(12.5, this.magiComUtils.GetPartAttribute<double>(pipe, "/part/ptot_sizingflow/pa"));
            Assert.Equal(12.5, this.magiComUtils.GetPartAttribute<double>(pipe, "/part/qv_sizingflow/ls"));
            Assert.Equal(3, this.magiComUtils.GetPartAttribute<int>(pipe, "/part/count"));
            Assert.Equal("Pipe/supply", this.magiComUtils.GetPartAttribute<string>(pipe, "/part/type/name"));
            // A path the part was never given reads as null rather than failing.
            Assert.Null(this.magiComUtils.GetPartAttribute<string>(pipe, "/part/system/id"));
        }

        [Fact]
        public void GetProjectSystems_ReadsTheSystemsInTheirOrder()
        {
            StandInProject.AddHeatingSystems();

            List<BelviLixProjectSystem> systems = this.magiComUtils.GetProjectSystems("heating");

            // The order follows the index in the attribute paths, system[0] then system[1]; H1's
            // "80,0" with a comma still reads as 80.
            Assert.Equal(new[] { "H1", "H2" }, systems.ConvertAll(system => system.ID));
            Assert.Equal(80, systems[0].Temp1);
            Assert.Equal(40, systems[0].Temp2);
            Assert.Equal(60, systems[1].Temp1);
            // No cooling system was added, so GetProjectSystems gives an empty list, not null.
            Assert.Empty(this.magiComUtils.GetProjectSystems("cooling"));
        }
        #endregion

        #region Parts
        [Fact]
        public void ShuntPart_HasItsPackageParts_AndErasesWithThem()
        {
            string shuntHandle = StandInProject.CreateShuntPart(StandInProject.NewShunt(0));

            AcadHandlesList packageParts = this.magiComUtils.GetPackagePartList(shuntHandle);

            // The primary side comes first, the secondary side second.
            Assert.Equal(2, packageParts.Count);
            Assert.Equal("H1", this.magiComUtils.GetPartAttribute<string>(packageParts.GetHandlesList()[0], "/part/system/id"));
            Assert.Equal("H2", this.magiComUtils.GetPartAttribute<string>(packageParts.GetHandlesList()[1], "/part/system/id"));

            // Adding the shunt's own handle lets one ErasePart call remove the shunt together with
            // its two package parts.
            packageParts.Add(shuntHandle);
            this.magiComUtils.ErasePart(packageParts);

            // Drawing.Contains serves as the predicate, so the assertion fails if any of the three
            // handles is still in the drawing.
            Assert.DoesNotContain(packageParts.GetHandlesList(), Drawing.Contains);
        }
        #endregion
    }
}
