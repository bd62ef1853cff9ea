namespace BelviLix.Plugins.Models.Shunt
{
    /// <summary>
    /// The primary (network) side of a shunt unit.
    /// </summary>
    public class PrimaryCircuit
    {
        public string SystemId1 { get; set; }
        public string TempSupply { get; set; }
        public string TempReturn { get; set; }
        public double Flow_ls { get; set; }
        /// <summary>
        /// Read from the part: the driving pressure at the shunt; after a calculation: the least
        /// driving pressure the shunt needs.
        /// </summary>
        public double DrivingPressure_Pa { get; set; }
        /// <summary>
        /// Pressure difference between the primary supply and return pipes that the user selected.
        /// </summary>
        public double PressureReq_Pa { get; set; }
    }
}
