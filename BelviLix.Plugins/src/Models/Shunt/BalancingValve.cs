namespace BelviLix.Plugins.Models.Shunt
{
    /// <summary>
    /// The balancing valve beside a control valve: its kv at the lowest and at the highest driving
    /// pressure.
    /// </summary>
    public class BalancingValve
    {
        public double KvForMinDp { get; set; }
        public double KvForMaxDp { get; set; }
    }
}
