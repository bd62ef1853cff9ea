/*
 * Registers Siemens-branded shunt-unit commands in AutoCAD on top of the shared
 * ShuntACADApplication base, which does the real work for each command. The constructor sets up
 * the Siemens connection module, an updater, the version and title read from the assembly, and the
 * customer branding. Initialize then adds a ribbon panel whose buttons use the same command names
 * that the CommandMethod attributes register. Each command first calls CheckForUpdates and stops
 * if it returns true; otherwise it forwards to the matching base method with a prompt and, for
 * insert, update and recalculate, the plugin version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins.Application;
using BelviLix.Plugins.AutoCAD.Common;
using BelviLix.Plugins.AutoCAD.Shunt;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Siemens.CM;
using BelviLix.Plugins.Updater;
using CommandFlags = Autodesk.AutoCAD.Runtime.CommandFlags;

namespace BelviLix.Plugins.AutoCAD.Siemens
{
    /// <summary>
    /// Implements IExtensionApplication, so AutoCAD calls Initialize when it loads the assembly and
    /// Terminate when it unloads it.
    /// </summary>
    public class SiemensShuntApplication : ShuntACADApplication, IExtensionApplication
    {
        #region Constructor

        public SiemensShuntApplication()
                : base(AppPluginName)
        {
            // The first argument is the folder that holds this plugin's assembly; the instance
            // goes into a readonly field, so all six commands share it.
            updater = new Updater.Updater(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "mcaca", AppPluginName, "", false);
            ShuntConnModule = new SiemensCM();
            PluginVersion = GetAssemblyPluginVersion();
            AppName = GetAssemblyTitle();
            // This call must stay after the AppName assignment, because SetCustomerData copies
            // AppName into CustomerData.ApplicationName; called earlier, it would store null.
            SetCustomerData();
        }

        #endregion

        #region Properties

        public Version PluginVersion { get; set; }
        public String AppName { get; set; }

        #endregion

        #region IExtensionApplication

        public override void Initialize()
        {
            // Base initialization runs before the ribbon panel is added.
            base.Initialize();
            CreateRibbonPanel(CreateRibbonButtonDefinitions());
        }

        /// <summary>
        /// This is an explicit interface implementation, so it can only be reached through
        /// IExtensionApplication; this class does nothing when the extension is unloaded.
        /// </summary>
        void IExtensionApplication.Terminate()
        {
        }
        #endregion

        #region Commands

        /// <summary>
        /// CommandFlags.Session runs the command in the application context rather than in a single
        /// document's context.
        /// </summary>
        [CommandMethod(BelviLixPluginCmdInsert, CommandFlags.Session)]
        public void CommandInsertShunt()
        {
            // The same guard opens every command: a true result ends the command before any
            // drawing work starts.
            if (CheckForUpdates(updater))
            {
                return;
            }
            CommandInsert(PluginVersion);
        }

        [CommandMethod(BelviLixPluginCmdCopy, CommandFlags.Session)]
        public void CommandCopyShunt()
        {
            if (CheckForUpdates(updater))
            {
                return;
            }
            // Copy, mirror and view pass only a selection prompt and no plugin version.
            CommandCopy("Select the shunt unit to be copied");
        }

        [CommandMethod(BelviLixPluginCmdUpdate, CommandFlags.Session)]
        public void CommandUpdateShunt()
        {
            if (CheckForUpdates(updater))
            {
                return;
            }
            CommandUpdate(PluginVersion, "Select the shunt unit to be updated");
        }

        [CommandMethod(BelviLixPluginCmdRecalculate, CommandFlags.Session)]
        public void CommandRecalculateShunt()
        {
            if (CheckForUpdates(updater))
            {
                return;
            }
            // The plural prompt reflects that several units can be selected, with ENTER ending the
            // selection.
            CommandRecalculate(PluginVersion, "Select the shunt unit(s) for recalculation and press ENTER");
        }

        [CommandMethod(BelviLixPluginCmdMirror, CommandFlags.Session)]
        public void CommandMirrorShunt()
        {
            if (CheckForUpdates(updater))
            {
                return;
            }
            CommandMirror("Select the shunt unit to be mirrored");
        }

        [CommandMethod(BelviLixPluginCmdViewData, CommandFlags.Session)]
        public void CommandViewShunt()
        {
            if (CheckForUpdates(updater))
            {
                return;
            }
            CommandView("Select the shunt unit to view technical data");
        }

        #endregion

        #region Private Methods


        private const string AppPluginName = "Siemens BelviLix Plugin for AutoCAD";

        private const string DimensionApp = "proShunt";

        /// <summary>
        /// These strings become the AutoCAD command names and are reused as the command IDs of the
        /// ribbon entries, so buttons and typed commands stay in step through these constants.
        /// </summary>
        private const string BelviLixPluginCmdInsert = "SIE_INSERT";
        private const string BelviLixPluginCmdCopy = "SIE_COPY";
        private const string BelviLixPluginCmdUpdate = "SIE_UPDATE";
        private const string BelviLixPluginCmdRecalculate = "SIE_RECALC";
        private const string BelviLixPluginCmdMirror = "SIE_MIRROR";
        private const string BelviLixPluginCmdViewData = "SIE_VIEW";

        /// <summary>
        /// Set once in the constructor and read by every command's CheckForUpdates guard.
        /// </summary>
        private readonly Updater.Updater updater;

        /// <summary>
        /// Creates a list that contains custom BelviLix command definitions.
        /// </summary>
        private List<RibbonCommandData> CreateRibbonButtonDefinitions()
        {
            // The ribbon logo is loaded once and the same reference is shared by all six entries.
            var customerLogo = Properties.Resources.customerLogoRibbon;
            // Each entry holds the command name, a title, a tooltip whose \r\n sequences break it
            // into lines, a short description, a 32 and a 16 pixel icon, and the shared logo.
            return new List<RibbonCommandData>
            {
                new RibbonCommandData(BelviLixPluginCmdInsert,
                                    "Insert shunt unit",
                                    "Insert a new shunt unit to BelviLix project\r\nwith proShunt calculation program.",
                                    "Command inserts a new shunt unit",
                                    Properties.Resources.insert_shunt_unit_32,
                                    Properties.Resources.insert_shunt_unit_16,
                                    customerLogo),
                new RibbonCommandData(BelviLixPluginCmdCopy,
                                    "Copy shunt unit",
                                    "Copy selected shunt unit to BelviLix project.\r\nCalculation for the copied shunt unit can be\r\nexecuted with recalculate command.",
                                    "Command copies a shunt unit",
                                    Properties.Resources.copy_shunt_unit_32,
                                    Properties.Resources.copy_shunt_unit_16,
                                    customerLogo),
                new RibbonCommandData(BelviLixPluginCmdUpdate,
                                    "Update shunt unit",
                                    "Update selected shunt unit to BelviLix project\r\nwith proShunt calculation program.\r\nBefore starting the update operation,\r\nthe primary circuit should be balanced\r\nin BelviLix in order to get the accurate\r\ndriving pressure at the shunt unit.",
                                    "Command updates a shunt unit",
                                    Properties.Resources.update_shunt_unit_32,
                                    Properties.Resources.update_shunt_unit_16,
                                    customerLogo),
                new RibbonCommandData(BelviLixPluginCmdRecalculate,
                                    "Recalculate shunt units",
                                    "Recalculate selected shunt units to BelviLix\r\nproject with proShunt web service calculation program.\r\nConvenient way to update the shunt units\r\ncalculations once the primary circuit is completed.",
                                    "Command recalculates shunt units",
                                    Properties.Resources.recalculate_shunt_units_32,
                                    Properties.Resources.recalculate_shunt_units_16,
                                    customerLogo),                                    
                new RibbonCommandData(BelviLixPluginCmdMirror,
                                    "Mirror shunt unit",
                                    "Mirror selected shunt unit to BelviLix project from left hand version to right hand version or vice versa.",
                                    "Command mirrors a shunt unit",
                                    Properties.Resources.mirror_shunt_unit_32,
                                    Properties.Resources.mirror_shunt_unit_16,
                                    customerLogo),
                new RibbonCommandData(BelviLixPluginCmdViewData,
                                    "View technical data",
                                    "View technical data from selected shunt unit\r\nin BelviLix project.",
                                    "Command shows a shunt technical data",
                                    Properties.Resources.view_shunt_tecnical_data_32,
                                    Properties.Resources.view_shunt_tecnical_data_16,
                                    customerLogo),
            };
        }

        /// <summary>
        /// Sets customer data to plugin.
        /// </summary>
        private void SetCustomerData()
        {
            // Replaces whatever CustomerData held before with a new object built from the
            // manufacturer label and the constant plugin name; the assignments that follow fill in
            // the rest.
            CustomerData = CustomerData.CreateCustomerData("Siemens", AppPluginName);
            CustomerData.ManufacturerId = "00000000-0000-0000-0000-000000000000";
            CustomerData.ModuleName = "Siemens";
            // The XRecord application name uses the constant plugin name, while ApplicationName on
            // the last line uses the assembly title, so the two values can differ.
            CustomerData.XRecordApplicationName = AppPluginName;
            CustomerData.Logo = Properties.Resources.customerLogo;
            CustomerData.ApplicationName = AppName;
        }
        #endregion
    }
}
