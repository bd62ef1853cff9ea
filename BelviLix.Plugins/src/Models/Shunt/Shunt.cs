using System.Globalization;

namespace BelviLix.Plugins.Models.Shunt
{
    /// <summary>
    /// A shunt unit as the plug-in knows it. It is stored as XML in the Xrecord of its BelviLix part
    /// and read back from there, so every member is public and read-write.
    /// </summary>
    public class Shunt
    {
        #region Enums
        /// <summary>
        /// How the part's temperature difference is set. The plug-in always sets its own (Custom).
        /// </summary>
        public enum DeltaTMode
        {
            FromSystem,
            Custom
        }

        /// <summary>
        /// The side of the shunt unit's connections. Mirroring switches it.
        /// </summary>
        public enum ShuntHand
        {
            Left,
            Right
        }
        #endregion

        #region Properties
        public string Handle { get; set; }
        public string UserCode { get; set; }
        public string ProductID { get; set; }
        public string QpdTempFileName { get; set; }
        /// <summary>
        /// Version of the plug-in that last calculated the shunt.
        /// </summary>
        public string PluginVersion { get; set; }
        public ShuntHand Hand { get; set; }
        public PrimaryCircuit PrimCircuit { get; set; } = new PrimaryCircuit();
        public SecondaryCircuit SecCircuit { get; set; } = new SecondaryCircuit();
        public Valve CValve { get; set; } = new Valve();
        public BalancingValve BValve { get; set; } = new BalancingValve();
        #endregion

        #region Public Methods
        /// <summary>
        /// The product ID cut to at most the given number of characters.
        /// </summary>
        public string LengthLimitedProductID(int maxLength)
        {
            return this.ProductID == null || this.ProductID.Length <= maxLength ? this.ProductID : this.ProductID.Substring(0, maxLength);
        }

        /// <summary>
        /// Primary supply minus primary return temperature.
        /// </summary>
        public double DeltaT()
        {
            return ParseTemperature(this.PrimCircuit.TempSupply) - ParseTemperature(this.PrimCircuit.TempReturn);
        }

        /// <summary>
        /// Temperatures are kept as text as BelviLix delivers them, with a decimal point or comma.
        /// A missing or unreadable one gives NaN, so no calculation can use it.
        /// </summary>
        public static double ParseTemperature(string temperature)
        {
            return double.TryParse(temperature?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : double.NaN;
        }
        #endregion
    }
}
