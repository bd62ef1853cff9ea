namespace BelviLix.Plugins.Models.Shunt
{
    /// <summary>
    /// The control valve of a shunt unit. Which figures count depends on its type.
    /// </summary>
    public class Valve
    {
        /// <summary>
        /// The valve type codes that BelviLix uses.
        /// </summary>
        public enum ControlValveType
        {
            ControlAndBalancingValve = 0,
            Adjustable = 1,
            PICV = 2
        }

        /// <summary>
        /// A ControlValveType code.
        /// </summary>
        public int Type { get; set; }
        public double KV { get; set; }
        public double KVSMin { get; set; }
        public double KVSMax { get; set; }
        public int DPMin_Pa { get; set; }
        public int DPMax_Pa { get; set; }
    }
}
