namespace BelviLix.Plugins.Models.Shunt
{
    /// <summary>
    /// The secondary (consumer) side of a shunt unit.
    /// </summary>
    public class SecondaryCircuit
    {
        public string SystemId1 { get; set; }
        public string TempSupply { get; set; }
        public string TempReturn { get; set; }
        public double Flow_ls { get; set; }
        public double PressureDrop_pa { get; set; }
    }
}
