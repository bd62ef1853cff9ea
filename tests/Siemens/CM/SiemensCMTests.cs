/*
 * Tests SiemensCM's sizing, mirroring and technical data on shunts from StandInProject.NewShunt.
 * CalculateShunt returns a new shunt carrying the product ID, user code, primary flow and valve
 * figures, or null when no valve fits. GetMirroredShunt and GetTechnicalData work on such a
 * calculated shunt.
 */
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Tests;
using Xunit;

namespace BelviLix.Plugins.Siemens.CM
{
    public class SiemensCMTests
    {
        private readonly SiemensCM siemensCM = new SiemensCM();

        #region Calculation
        /// <summary>
        /// 0.5 l/s at 60/40 °C from 80/40 °C gives 0.25 l/s on the primary side; at 12 kPa it needs
        /// kv 3.6 x 0.25 / sqrt(0.12) = 2.598, so the kvs 4.0 valve (DN20), open at 5062.5 Pa.
        /// </summary>
        [Theory]
        [InlineData(Valve.ControlValveType.ControlAndBalancingValve, "SIE-CB-DN20-KVS4.0-L")]
        [InlineData(Valve.ControlValveType.Adjustable, "SIE-AD-DN20-KVS4.0-L")]
        [InlineData(Valve.ControlValveType.PICV, "SIE-PI-DN20-KVS4.0-L")]
        public void CalculateShunt_SizesTheValveOfItsType(Valve.ControlValveType valveType, string productId)
        {
            Models.Shunt.Shunt shunt = StandInProject.NewShunt((int)valveType);
            // Cleared so that the 0.25 l/s asserted below must come from the calculation, not from
            // NewShunt.
            shunt.PrimCircuit.Flow_ls = 0;

            Models.Shunt.Shunt calculated = this.siemensCM.CalculateShunt(shunt, null);

            Assert.Equal(productId, calculated.ProductID);
            Assert.Equal("SH-DN20", calculated.UserCode);
            Assert.Equal(0.25, calculated.PrimCircuit.Flow_ls, 6);
            // 0.25 l/s is 0.9 m³/h, and (0.9 / 4.0)² = 0.050625 bar, which is 5062.5 Pa.
            Assert.Equal(5062.5, calculated.PrimCircuit.DrivingPressure_Pa, 6);
            Assert.Equal((int)valveType, calculated.CValve.Type);
            Assert.Equal(4.0, calculated.CValve.KV);
            switch (valveType)
            {
                case Valve.ControlValveType.PICV:
                    // The minimum is the 5062.5 Pa as a whole number; the maximum is the 12 kPa
                    // driving pressure.
                    Assert.Equal(5063, calculated.CValve.DPMin_Pa);
                    Assert.Equal(12000, calculated.CValve.DPMax_Pa);
                    break;
                case Valve.ControlValveType.Adjustable:
                    Assert.Equal(4.0, calculated.CValve.KVSMax);
                    Assert.Equal(2.598, calculated.CValve.KVSMin, 3);
                    break;
                default:
                    // The balancing valve takes the 6937.5 Pa that the control valve leaves.
                    Assert.Equal(4.0, calculated.BValve.KvForMinDp);
                    // For 6937.5 Pa, kv = 0.9 / sqrt(0.069375 bar) = 3.417, while at the smallest
                    // pressure drop it stays at the full 4.0.
                    Assert.Equal(3.417, calculated.BValve.KvForMaxDp, 3);
                    break;
            }
            // The shunt handed in stays as it was.
            Assert.Equal(0, shunt.PrimCircuit.Flow_ls);
        }

        [Fact]
        public void CalculateShunt_TakesThePipesPressureForANewShunt_AndGivesNullWhenItCanNotBeSized()
        {
            Models.Shunt.Shunt shunt = StandInProject.NewShunt(0);
            // With no driving pressure the 40 kPa requirement is used: kv = 0.9 / sqrt(0.4) =
            // 1.423, which the kvs 1.6 valve in DN15 covers.
            shunt.PrimCircuit.DrivingPressure_Pa = 0;
            shunt.PrimCircuit.PressureReq_Pa = 40000;
            Assert.Equal("SIE-CB-DN15-KVS1.6-L", this.siemensCM.CalculateShunt(shunt, null).ProductID);

            // A secondary circuit without flow, and a flow beyond the largest valve.
            shunt.SecCircuit.Flow_ls = 0;
            Assert.Null(this.siemensCM.CalculateShunt(shunt, null));
            shunt.SecCircuit.Flow_ls = 100;
            Assert.Null(this.siemensCM.CalculateShunt(shunt, null));
        }
        #endregion

        #region Mirror and technical data
        [Fact]
        public void GetMirroredShunt_GivesTheOtherHandProduct()
        {
            Models.Shunt.Shunt shunt = this.siemensCM.CalculateShunt(StandInProject.NewShunt(0), null);

            // NewShunt's shunt is left-handed, as its -L product ID shows. Mirroring switches both
            // the hand and the ID's last letter, and mirroring back restores the first ID.
            Models.Shunt.Shunt mirrored = this.siemensCM.GetMirroredShunt(shunt, null);

            Assert.Equal(Models.Shunt.Shunt.ShuntHand.Right, mirrored.Hand);
            Assert.Equal("SIE-CB-DN20-KVS4.0-R", mirrored.ProductID);
            Assert.Equal(Models.Shunt.Shunt.ShuntHand.Left, this.siemensCM.GetMirroredShunt(mirrored, null).Hand);
            Assert.Equal(shunt.ProductID, this.siemensCM.GetMirroredShunt(mirrored, null).ProductID);
        }

        [Fact]
        public void GetTechnicalData_ShowsTheFiguresOfTheValveType()
        {
            Models.Shunt.Shunt shunt = this.siemensCM.CalculateShunt(StandInProject.NewShunt((int)Valve.ControlValveType.PICV), null);

            string text = this.siemensCM.GetTechnicalData(shunt);

            Assert.Contains("Product: SIE-PI-DN20-KVS4.0-L", text);
            // The dp range shows the PICV's whole-number minimum, 5063, and its 12000 Pa maximum;
            // kvs has two decimals and flow three.
            Assert.Contains("Valve: PICV, kvs 4.00, dp 5063 - 12000 Pa", text);
            Assert.Contains("Primary circuit: 0.250 l/s, 80.0 / 40.0 °C", text);
        }
        #endregion
    }
}
