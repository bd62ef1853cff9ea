using System.Drawing;

namespace BelviLix.Plugins.Models
{
    /// <summary>
    /// What the plug-in tells about its customer: the names it shows and stores, and the logo.
    /// </summary>
    public class CustomerData
    {
        public string CustomerName { get; set; }
        public string PluginName { get; set; }
        public string ManufacturerId { get; set; }
        public string ModuleName { get; set; }
        public string XRecordApplicationName { get; set; }
        /// <summary>
        /// Caption of the messages the connection module shows.
        /// </summary>
        public string ApplicationName { get; set; }
        public Bitmap Logo { get; set; }

        public static CustomerData CreateCustomerData(string customerName, string pluginName)
        {
            return new CustomerData { CustomerName = customerName, PluginName = pluginName };
        }
    }
}
