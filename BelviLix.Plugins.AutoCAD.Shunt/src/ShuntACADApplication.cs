using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Autodesk.AutoCAD.Ribbon;
using BelviLix.Plugins.Application;
using BelviLix.Plugins.AutoCAD.Common;
using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Shunt;

namespace BelviLix.Plugins.AutoCAD.Shunt
{
    /// <summary>
    /// The shunt application that a manufacturer's plug-in derives from: its ribbon panel, the update
    /// guard and the six shunt commands, which run through one ShuntACADService and the
    /// manufacturer's connection module.
    /// </summary>
    public class ShuntACADApplication
    {
        #region Constants
        private const string RibbonTabId = "BELVILIX_PLUGINS";
        #endregion

        #region Private members
        private readonly ShuntService shuntService;
        private readonly MagiComUtils magiComUtils = MagiComUtils.GetMagiComUtilsInstance();
        private RibbonTab ribbonTab;
        #endregion

        #region Constructor
        public ShuntACADApplication(string pluginName)
        {
            this.PluginName = pluginName;
            this.shuntService = new ShuntACADService(pluginName);
        }
        #endregion

        #region Properties
        public string PluginName { get; }
        public IShuntConnModule ShuntConnModule { get; set; }
        public CustomerData CustomerData { get; set; }
        #endregion

        #region Initialization
        /// <summary>
        /// Finds the ribbon tab of the BelviLix plug-ins, or makes it.
        /// </summary>
        public virtual void Initialize()
        {
            this.ribbonTab = RibbonBar.Tabs.Find(tab => tab.Id == RibbonTabId);
            if (this.ribbonTab == null)
            {
                this.ribbonTab = new RibbonTab { Id = RibbonTabId, Title = "BelviLix Plugins" };
                RibbonBar.Tabs.Add(this.ribbonTab);
            }
        }

        /// <summary>
        /// Adds the plug-in's panel to the tab, with one button for each definition.
        /// </summary>
        public void CreateRibbonPanel(List<RibbonCommandData> commandDefinitions)
        {
            var panel = new RibbonPanel { Title = this.PluginName };
            foreach (RibbonCommandData definition in commandDefinitions)
            {
                panel.Buttons.Add(new RibbonButton
                {
                    Command = definition.Command,
                    Text = definition.Title,
                    Description = definition.Description,
                    ToolTip = definition.Tooltip,
                    LargeImage = definition.LargeImage,
                    Image = definition.SmallImage,
                    ToolTipImage = definition.CustomerLogo
                });
            }
            this.ribbonTab.Panels.Add(panel);
        }

        /// <summary>
        /// The version of the plug-in's own assembly, not of this one.
        /// </summary>
        public Version GetAssemblyPluginVersion()
        {
            return this.GetType().Assembly.GetName().Version;
        }

        public string GetAssemblyTitle()
        {
            return this.GetType().Assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
        }

        /// <summary>
        /// True when a newer version is published and its installer is started, so the command
        /// stops. A forced update is always installed; otherwise the user may go on with this one.
        /// </summary>
        public bool CheckForUpdates(Updater.Updater updater)
        {
            if (!updater.IsNewerVersionPublished(this.GetAssemblyPluginVersion()) || !ConfirmUpdate(updater))
            {
                return false;
            }
            updater.StartInstaller();
            return true;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Reads the secondary and primary circuits from the pipes the user selects, calculates the
        /// shunt and inserts it.
        /// </summary>
        public void CommandInsert(Version pluginVersion)
        {
            List<BelviLixProjectSystem> heatingSystems = this.magiComUtils.GetProjectSystems("heating");
            List<BelviLixProjectSystem> coolingSystems = this.magiComUtils.GetProjectSystems("cooling");
            SecondaryCircuit secCircuit = this.shuntService.ReadSecCircuitPipeData(heatingSystems, coolingSystems);
            if (secCircuit == null)
            {
                return;
            }
            PrimaryCircuit primCircuit = this.shuntService.ReadPrimaryCircuitDataFromSystem(heatingSystems, coolingSystems, this.SelectSystemIds("Select a pipe in the primary circuit"));
            if (primCircuit == null)
            {
                this.ShowMessage("The selected primary circuit pipe has no heating system of the project.");
                return;
            }
            var shunt = new Models.Shunt.Shunt { PrimCircuit = primCircuit, SecCircuit = secCircuit };
            this.shuntService.UpdateShuntPressureReq(ref shunt, this.shuntService.ReadPrimCircuitPipeData(heatingSystems));
            Models.Shunt.Shunt calculatedShunt = this.ShuntConnModule.CalculateShunt(shunt, this.CustomerData);
            if (calculatedShunt != null)
            {
                calculatedShunt.PluginVersion = pluginVersion.ToString();
                this.shuntService.InsertShunt(calculatedShunt);
            }
        }

        public void CommandCopy(string prompt)
        {
            Models.Shunt.Shunt shunt = this.shuntService.ShuntSelection(prompt);
            if (shunt != null)
            {
                this.shuntService.InsertShunt(shunt);
            }
        }

        public void CommandUpdate(Version pluginVersion, string prompt)
        {
            Models.Shunt.Shunt shunt = this.shuntService.ShuntSelection(prompt);
            if (shunt != null)
            {
                this.RecalculateShunt(shunt, pluginVersion);
            }
        }

        /// <summary>
        /// Recalculates shunt after shunt until the user ends the selection with ENTER.
        /// </summary>
        public void CommandRecalculate(Version pluginVersion, string prompt)
        {
            Models.Shunt.Shunt shunt;
            while ((shunt = this.shuntService.ShuntSelection(prompt)) != null)
            {
                this.RecalculateShunt(shunt, pluginVersion);
            }
        }

        public void CommandMirror(string prompt)
        {
            Models.Shunt.Shunt shunt = this.shuntService.ShuntSelection(prompt);
            if (shunt != null)
            {
                this.shuntService.ReplaceShuntUnit(shunt, this.ShuntConnModule.GetMirroredShunt(shunt, this.CustomerData));
            }
        }

        public void CommandView(string prompt)
        {
            Models.Shunt.Shunt shunt = this.shuntService.ShuntSelection(prompt);
            if (shunt != null)
            {
                this.ShuntConnModule.ShowTechnicalData(shunt, this.CustomerData);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads the shunt's data from its part and the project, calculates it again and stores the
        /// result: in the same part while product and valve type stay, else in a new part.
        /// </summary>
        private void RecalculateShunt(Models.Shunt.Shunt shunt, Version pluginVersion)
        {
            this.shuntService.UpdateShuntData(ref shunt, this.magiComUtils.GetProjectSystems("heating"), this.magiComUtils.GetProjectSystems("cooling"));
            Models.Shunt.Shunt updatedShunt = this.ShuntConnModule.CalculateShunt(shunt, this.CustomerData);
            if (updatedShunt == null)
            {
                return;
            }
            updatedShunt.PluginVersion = pluginVersion.ToString();
            if (updatedShunt.ProductID == shunt.ProductID && updatedShunt.CValve.Type == shunt.CValve.Type)
            {
                if (!this.shuntService.UpdateShuntUnit(shunt, updatedShunt))
                {
                    this.ShowMessage("Cannot update shunt unit data.");
                }
            }
            else
            {
                this.shuntService.ReplaceShuntUnit(shunt, updatedShunt);
            }
        }

        /// <summary>
        /// The system IDs of the parts the user selects.
        /// </summary>
        private List<string> SelectSystemIds(string prompt)
        {
            ACADUtils.SelectObjectsRetVal returnValue = ACADUtils.SelectObjectsRetVal.None;
            var systemIds = new List<string>();
            foreach (string acadHandle in ACADUtils.SelectObjects(prompt, ref returnValue).GetHandlesList())
            {
                systemIds.Add(this.magiComUtils.GetPartAttribute<string>(acadHandle, "/part/system/id"));
            }
            return systemIds;
        }

        // The message boxes stay in methods of their own, so that the methods that call them run
        // where WPF is not at hand.

        private void ShowMessage(string message)
        {
            MessageBox.Show(message, this.PluginName, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private static bool ConfirmUpdate(Updater.Updater updater)
        {
            string message = "Version " + updater.PublishedVersion + " of " + updater.PluginName + " is published.";
            if (updater.ForceUpdate)
            {
                MessageBox.Show(message + "\r\nIt is installed now.", updater.PluginName, MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            }
            return MessageBox.Show(message + "\r\nInstall it now?", updater.PluginName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
        #endregion
    }
}
