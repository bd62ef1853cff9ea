/*
 * Tests rules of the Shunt model that need no drawing: how DeltaT reads temperature texts, how
 * product IDs are cut to a length, and a round trip through the XML that XmlSerializeUtils writes
 * for the shunt's Xrecord.
 */
using BelviLix.Plugins.AutoCAD.Utils;
using Xunit;

namespace BelviLix.Plugins.Models.Shunt
{
    public class ShuntTests
    {
        #region Rules
        [Fact]
        public void DeltaT_ReadsTemperaturesWithDecimalPointOrComma()
        {
            var shunt = new Shunt();
            shunt.PrimCircuit.TempSupply = "70.5";
            shunt.PrimCircuit.TempReturn = "40,25";

            // 70.5 − 40.25 = 30.25, so DeltaT parses the point and the comma alike.
            Assert.Equal(30.25, shunt.DeltaT(), 6);
        }

        [Fact]
        public void LengthLimitedProductID_CutsOnlyLongerIDs()
        {
            // BelviLix registers at most 30 characters of a product ID.
            var shunt = new Shunt { ProductID = "SIE-CB-DN20-KVS4.0-L" };
            Assert.Equal("SIE-CB-DN20-KVS4.0-L", shunt.LengthLimitedProductID(30));
            // The ID has 20 characters, so a limit of 30 leaves it whole and a limit of 6 keeps
            // only the first six.
            Assert.Equal("SIE-CB", shunt.LengthLimitedProductID(6));
        }
        #endregion

        #region XML
        [Fact]
        public void Shunt_SurvivesTheXmlOfItsXrecord()
        {
            var shunt = new Shunt { ProductID = "SIE-PI-DN20-KVS4.0-R", Hand = Shunt.ShuntHand.Right, PluginVersion = "1.0.0.0" };
            shunt.CValve.Type = (int)Valve.ControlValveType.PICV;
            shunt.CValve.DPMax_Pa = 10000;
            shunt.BValve.KvForMaxDp = 1.5;
            shunt.PrimCircuit.TempSupply = "80,0";
            shunt.SecCircuit.PressureDrop_pa = 15000;

            Shunt read = XmlSerializeUtils.DeserializeObject<Shunt>(XmlSerializeUtils.SerializeObject(shunt));

            Assert.Equal(shunt.ProductID, read.ProductID);
            Assert.Equal(Shunt.ShuntHand.Right, read.Hand);
            Assert.Equal("1.0.0.0", read.PluginVersion);
            // The valve type is stored as an integer, and PICV comes back as 2.
            Assert.Equal(2, read.CValve.Type);
            Assert.Equal(10000, read.CValve.DPMax_Pa);
            Assert.Equal(1.5, read.BValve.KvForMaxDp);
            // Temperatures are kept as text, so the decimal comma survives unchanged.
            Assert.Equal("80,0", read.PrimCircuit.TempSupply);
            Assert.Equal(15000, read.SecCircuit.PressureDrop_pa);
        }
        #endregion
    }
}
