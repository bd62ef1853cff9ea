namespace BelviLix.Plugins.Models.Shunt
{
    /// <summary>
    /// A heating or cooling system of the BelviLix project.
    /// </summary>
    public class BelviLixProjectSystem
    {
        public string ID { get; set; }
        /// <summary>
        /// Supply temperature.
        /// </summary>
        public double Temp1 { get; set; }
        /// <summary>
        /// Return temperature.
        /// </summary>
        public double Temp2 { get; set; }
    }
}
