using BelviLix.Plugins.Models;

namespace BelviLix.Plugins.Application
{
    /// <summary>
    /// A manufacturer's connection module: the calculation program behind the shunt commands.
    /// </summary>
    public interface IShuntConnModule
    {
        /// <summary>
        /// Calculates the shunt from its circuit data. Returns the calculated shunt as a new object,
        /// or null when the calculation is cancelled or impossible.
        /// </summary>
        Models.Shunt.Shunt CalculateShunt(Models.Shunt.Shunt shunt, CustomerData customerData);

        /// <summary>
        /// The same shunt with the other hand, as a new object.
        /// </summary>
        Models.Shunt.Shunt GetMirroredShunt(Models.Shunt.Shunt shunt, CustomerData customerData);

        void ShowTechnicalData(Models.Shunt.Shunt shunt, CustomerData customerData);
    }
}
