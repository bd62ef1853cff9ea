using System.Collections.Generic;
using System.Windows;
using BelviLix.Plugins.Models.Shunt;

namespace BelviLix.Plugins.AutoCAD.Shunt
{
    /// <summary>
    /// The drawing work that the shunt commands need, whatever the CAD program.
    /// </summary>
    public abstract class ShuntService
    {
        #region Public Methods
        public abstract bool InsertShunt(Models.Shunt.Shunt shunt_);
        public abstract PrimaryCircuit ReadPrimaryCircuitDataFromSystem(List<BelviLixProjectSystem> heatingSystems, List<BelviLixProjectSystem> coolingSystems, List<string> systemIds);
        public abstract SecondaryCircuit ReadSecCircuitPipeData(List<BelviLixProjectSystem> heatingSystems, List<BelviLixProjectSystem> coolingSystems);
        public abstract double? ReadPrimCircuitPipeData(List<BelviLixProjectSystem> systems);
        public abstract Models.Shunt.Shunt ShuntSelection(string prompt_);
        public abstract void UpdateShuntData(ref Models.Shunt.Shunt shunt, List<BelviLixProjectSystem> heatingSystems, List<BelviLixProjectSystem> coolingSystems);
        public abstract void UpdateShuntPressureReq(ref Models.Shunt.Shunt shunt, double? primaryPressure);
        public abstract bool UpdateShuntUnit(Models.Shunt.Shunt belviLixShunt, Models.Shunt.Shunt updatedShunt);
        public abstract bool ReplaceShuntUnit(Models.Shunt.Shunt belviLixshunt_, Models.Shunt.Shunt updatedShunt_);

        /// <summary>
        /// Warns the user when the secondary circuit has no pressure drop or no flow: it is not
        /// sized yet, so the shunt would be calculated from empty figures.
        /// </summary>
        public void CheckSecCircuitBalancing(double pressure, double flow)
        {
            if (pressure <= 0 || flow <= 0)
            {
                MessageBox.Show("The secondary circuit has no " + (pressure <= 0 ? "pressure drop" : "flow") + ".\r\nBalance the secondary circuit in BelviLix before the shunt unit is calculated.",
                    "Secondary circuit balancing", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion
    }
}
