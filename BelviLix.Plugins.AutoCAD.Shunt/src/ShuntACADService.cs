using BelviLix.Plugins.AutoCAD.Utils;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.MagiCOM;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Globalization;
using BelviLix.Plugins.QPD;
using static BelviLix.Plugins.AutoCAD.Utils.ACADUtils;
using static BelviLix.Plugins.AutoCAD.Utils.JigglerUtils;

namespace BelviLix.Plugins.AutoCAD.Shunt
{
    /// <summary>
    /// Provides the methods to manipulate the shunt unit BelviLix objects.
    /// </summary>
    public class ShuntACADService : ShuntService
    {
        #region Constants
        // XML Extended data record App Name
        private const string XRecAppKey = "shuntAsXML";

        /// <summary>
        /// Behaviour codes passed to the part so the Piping/Insulation Properties dialog limits
        /// what the user can edit on a shunt. The values must stay exactly as listed, because they
        /// are sent as text to the part creation call.
        /// </summary>
        private class ShuntBehaviorCodes
        {
            /// <summary>
            /// Shunt is not user editable in Piping/Insulation Properties 
            /// </summary>
            public const string ShuntNotUserEditableInPP = "125001";
            /// <summary>
            /// Valve configuration type selection is not available in Piping/Insulation Properties.
            /// </summary>
            public const string ShuntValveConfTypeDisabledInPP = "125002";
            /// <summary>
            /// User is not able to set KV values in Piping/Insulation Properties.
            /// </summary>
            public const string ShuntValveKVValuesDisabledInPP = "125003";
            /// <summary>
            /// Minimum driving pressure is not set by user in Piping/Insulation Properties.
            /// </summary>
            public const string ShuntMinDriveDPDisabledInPP = "125004";
            /// <summary>
            /// Sizing flow is not set by the user in Piping/Insulation Properties.
            /// </summary>
            public const string ShuntSizingFlowDisabledInPP = "125005";
            /// <summary>
            /// Temperature difference is not able to define in Piping/Insulation Properties.
            /// </summary>
            public const string ShuntTempDiffDisabledinPP = "125006";
        }
        #endregion

        #region Properties
        // BelviLix extended data record App name
        public string XRecAppName
        {
            // The plugin name doubles as the Xrecord application name, so a shunt written under
            // one plugin name is only found again by a service built with the same name.
            get;
            private set;
        }

        #region Private members
        /// <summary>
        /// Shared singleton instance. Every read and write of part attributes and every part
        /// creation or erase goes through it.
        /// </summary>
        private MagiComUtils magiComUtils;
        /// <summary>
        /// Set only by CreateTempDatabase. DeleteTempDatabase relies on it, so a temp database must
        /// have been created on this instance before it can be deleted.
        /// </summary>
        private QPDManager qpdManager;
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// The plugin name also prefixes the secondary pipe selection prompts.
        /// </summary>
        public ShuntACADService(string pluginName_)
        {
            this.XRecAppName = pluginName_;
            this.magiComUtils = MagiComUtils.GetMagiComUtilsInstance();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Insert a BelviLix control valve shunt unit.
        /// </summary>
        /// <param name="shunt_">Shunt unit to be inserted</param>
        /// <returns>True if the insertion was successful.</returns>
        public override bool InsertShunt(Models.Shunt.Shunt shunt_)
        {
            // The product is registered in the project before the part is created, so the part
            // creation can refer to the product ID. Any failure along the way, including a part
            // that was not created, ends in the single error message below.
            try
            {
                // Add the shunt product to the BelviLix project
                AddShuntToBelviLixProject(shunt_);

                // get insertion point, direction vector, normal vector
                Point3D position = ACADUtils.TransformByUCS(new Point3D());
                // X and Z of the current UCS give the direction and normal of the new part, with
                // the UCS origin as its insertion point.
                Vector3D direction = ACADUtils.TransformByUCS(new Vector3D(1, 0, 0));
                Vector3D normal = ACADUtils.TransformByUCS(new Vector3D(0, 0, 1));

                // create the basic part
                int belviLixVersion = this.magiComUtils.GetVersion();
                // The version decides which creation call can be used. PICV and adjustable valve
                // types throw on versions below 20174000.
                string shuntId = CreateShunt(shunt_, belviLixVersion, position, direction, normal);

                // check if new shunt object is created successfully
                if (AcadHandlesList.IsRealAcadHandle(shuntId))
                {
                    // Write additional shunt information to BelviLix part
                    this.SetShuntXMLDataToXRec(shuntId, shunt_);
                    // The Xrecord is written before the move, so the data is attached even if the
                    // user moves the part. If the move does not complete, the part and its data
                    // are erased together, and the method returns false.
                    return this.MakeShuntObjectMovable(shuntId);
                }
                else
                {
                    // An invalid handle is turned into an exception so it reaches the same message
                    // and false result as the other failures.
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Cannot insert shunt unit to BelviLix project.", "Shunt insert operation", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return false;
        }

        /// <summary>
        /// Reads the primary circuit system data (system id, supply and return temperatures)
        /// of the first given system id from the heating systems list.
        /// </summary>
        /// <returns>returns a valid PrimaryCircuit if successful and NULL if
        ///  operation is not be successful</returns>
        public override PrimaryCircuit ReadPrimaryCircuitDataFromSystem(List<BelviLixProjectSystem> heatingSystems, List<BelviLixProjectSystem> coolingSystems, List<string> systemIds)
        {
            // Primary circuit can be selected from the heating systems
            try
            {
                // Only the first ID in systemIds is used. An empty ID list or an ID missing from
                // the heating systems raises an exception, which the catch below turns into a null
                // result.
                var primarySystem = heatingSystems.Find(system => system.ID == systemIds[0]);

                // CultureInfo for correct data type formatting 
                var ci = CultureInfo.InvariantCulture;

                // Temperatures are stored as invariant-culture text, so 60.5 becomes "60.5" and
                // never "60,5", whatever the machine locale is.
                PrimaryCircuit primCircuit = new PrimaryCircuit();
                primCircuit.SystemId1 = primarySystem.ID;
                primCircuit.TempSupply = primarySystem.Temp1.ToString(ci); // return value ex: 60.0
                primCircuit.TempReturn = primarySystem.Temp2.ToString(ci); // return value ex: 35.0

                return primCircuit;
            }
            catch { return null; }
        }

        /// <summary>
        /// Read secondary circuit data from the supply and return pipe selections.
        /// The selection is repeated until a valid pipe has been selected or the user cancels.
        /// </summary>
        /// <returns>returns a valid SecondaryCircuit if successful and 
        /// NULL if operation failed.</returns>
        public override SecondaryCircuit ReadSecCircuitPipeData(List<BelviLixProjectSystem> heatingSystems, List<BelviLixProjectSystem> coolingSystems)
        {
            // One caption, button and icon are shared by every error message in this method.
            string message = string.Empty;
            string caption = "Secondary circuit pipe selection";
            MessageBoxButton button = MessageBoxButton.OK;
            MessageBoxImage icon = MessageBoxImage.Error;
            // Filled only when the RETURN pipe is read, using the SUPPLY data kept in the first
            // list entry. The supply prompt must therefore stay first in the list.
            SecondaryCircuit secCircuit = new SecondaryCircuit();
            // List for pipe selection data
            var pipeSelectionDataList = new List<PipeSelectionData>
            {
                new PipeSelectionData(XRecAppName + " - Select the SUPPLY pipe in the secondary circuit to be connected to the shunt unit"),
                new PipeSelectionData(XRecAppName + " - Select the RETURN pipe in the secondary circuit to be connected to the shunt unit")
            };

            // For the promts - first for supply pipe and second for return pipe
            foreach (PipeSelectionData pipeData in pipeSelectionDataList)
            {
                // Repeat the selection until the pipe has been read
                bool pipeSelected = false;
                // A failed selection (neither OK nor None) shows a message and asks for the same
                // pipe again. Cancelling (None) or an invalid pipe leaves the whole method with
                // null.
                while (!pipeSelected)
                {
                    // Make the pipe selection
                    SelectObjectsRetVal returnValue = new SelectObjectsRetVal();
                    // The prompt text is also how the loop tells supply from return below, so it
                    // must keep the words "SUPPLY" and "RETURN".
                    AcadHandlesList acadHandleList = this.PipeSelection(ref returnValue, pipeData.Prompt);

                    // react to the pipe selection result
                    switch (returnValue)
                    {
                        // Every selected handle is checked. For RETURN, the break after the data
                        // is complete leaves the handle loop at the first valid pipe.
                        case SelectObjectsRetVal.OK:
                            // Get system data for all pipes in the system
                            foreach (var acadHandle in acadHandleList.GetHandlesList())
                            {
                                try
                                {
                                    // Read pipe type from BelviLix part
                                    // An "Open end" part is accepted as both supply and return
                                    // pipe.
                                    string partType = this.magiComUtils.GetPartAttribute<string>(acadHandle, "/part/type/name");

                                    // Get the System index, get corresponding system
                                    pipeData.SystemID = this.magiComUtils.GetPartAttribute<string>(acadHandle, "/part/system/id");

                                    // Find the system index 
                                    string systemIndex = FindSystemIndex(ref heatingSystems, pipeData.SystemID);

                                    //check if selected object is appropriate
                                    if (pipeData.Prompt.Contains("SUPPLY"))//supply pipe check
                                    {
                                        // FindSystemIndex returns text such as "2" for the third
                                        // system, or null when the ID is not found.
                                        if (partType == "Pipe/supply" || partType.Contains("Open end")) //returns true if both has same beginningWith string
                                        {
                                            if (!string.IsNullOrEmpty(systemIndex))
                                            {
                                                // Total pressure at sizing flow, in Pa. The pressure
                                                // drop later is taken as the difference between the
                                                // supply and return readings.
                                                pipeData.Pressure = this.magiComUtils.GetPartAttribute<double>(acadHandle, "/part/ptot_sizingflow/pa");
                                                // convert to double since potentially delivered as 12,0000000 which would cause error
                                                pipeData.Temperature = this.magiComUtils.GetPartAttribute<double>(acadHandle, "/project/heating/system[" + systemIndex + "]/temp/supply");
                                                // The supply flow is only used for the balancing
                                                // check here. The stored circuit flow comes from the
                                                // return pipe.
                                                pipeData.Flow = this.magiComUtils.GetPartAttribute<double>(acadHandle, "/part/qv_sizingflow/ls");
                                                //Warning message when needed
                                                this.CheckSecCircuitBalancing(pipeData.Pressure, pipeData.Flow);
                                            }
                                            else throw new Exception("Selected object is not a supply pipe.");
                                        }
                                        else throw new Exception("Selected object is not a supply pipe.");

                                    }
                                    else if (pipeData.Prompt.Contains("RETURN"))//return pipe check
                                    {
                                        // The SystemID of the first entry was set while the supply
                                        // pipe was read, so this comparison needs the supply pipe
                                        // to have been selected first.
                                        if (partType == "Pipe/return" || partType.Contains("Open end")) //returns true if both has same beginningWith string
                                        {
                                            if (!string.IsNullOrEmpty(systemIndex))
                                            {
                                                // Both pipes must belong to the same system.
                                                // Otherwise the temperatures and the pressure
                                                // difference would mix two systems.
                                                if (pipeSelectionDataList[0].SystemID == pipeSelectionDataList[1].SystemID)
                                                {
                                                    // Supply and return pressure of the same circuit.
                                                    // The absolute difference is taken so that the order
                                                    // of the readings does not matter.
                                                    pipeData.Pressure = this.magiComUtils.GetPartAttribute<double>(acadHandle, "/part/ptot_sizingflow/pa");
                                                    // convert to double since potentially delivered as 12,0000000 which would cause error
                                                    pipeData.Temperature = this.magiComUtils.GetPartAttribute<double>(acadHandle, "/project/heating/system[" + systemIndex + "]/temp/return");
                                                    // Circuit flow in l/s from the return pipe.
                                                    secCircuit.Flow_ls = this.magiComUtils.GetPartAttribute<double>(acadHandle, "/part/qv_sizingflow/ls");
                                                    //write sec sys data
                                                    secCircuit.SystemId1 = pipeSelectionDataList[0].SystemID;
                                                    // Supply temperature from the first list entry and
                                                    // return temperature from the second, both as
                                                    // invariant-culture text.
                                                    secCircuit.TempSupply = pipeSelectionDataList[0].Temperature.ToString(CultureInfo.InvariantCulture);
                                                    // Invariant culture keeps the decimal point, so 40.5
                                                    // is stored as "40.5".
                                                    secCircuit.TempReturn = pipeSelectionDataList[1].Temperature.ToString(CultureInfo.InvariantCulture);
                                                    // For example, a supply of 12000 Pa and a return of
                                                    // 9500 Pa give a drop of 2500 Pa.
                                                    secCircuit.PressureDrop_pa = Math.Abs(pipeSelectionDataList[0].Pressure - pipeSelectionDataList[1].Pressure);
                                                    //Warning message when needed
                                                    this.CheckSecCircuitBalancing(secCircuit.PressureDrop_pa, secCircuit.Flow_ls);
                                                    // secondary circuit data is complete
                                                    break;
                                                }
                                                else throw new Exception("Selected pipes are not in the same system.");
                                            }
                                            else throw new Exception("Selected object is not a return pipe.");

                                        }
                                        else throw new Exception("Selected object is not a return pipe.");

                                    }

                                    else throw new Exception("Selected object is not a supply or return pipe.");
                                }
                                catch (Exception ex)
                                {
                                    //see if message is empty if yes add some info
                                    if (ex.Message == string.Empty) message = "Object system definition is missing.";
                                    else message = ex.Message;

                                    // show error message
                                    MessageBox.Show(message, caption, button, icon);
                                    // Any invalid pipe aborts the whole secondary read. An
                                    // exception with an empty message gets the missing-system text
                                    // instead.
                                    return null;
                                }
                            }
                            // continue with the next pipe selection
                            pipeSelected = true;
                            // Leaves only the switch. The while loop then ends because
                            // pipeSelected is true.
                            break;
                        // Cancel ends the method at once, without returning partial data.
                        case SelectObjectsRetVal.None:                    // Operation is canceled by the user
                            return null;
                        // Error messages for failed pipe selections
                        default:
                            // Any other selection result reaches here. The while loop asks for the
                            // same pipe again.
                            if (pipeData.Prompt.Contains("SUPPLY"))     // Check if user has selected supply pipe
                            {
                                // Same wording as the type check above, so the user sees one
                                // message for both cases.
                                message = "Selected object is not a supply pipe.";
                            }
                            else if (pipeData.Prompt.Contains("RETURN"))// Check if user has selected return pipe
                            {
                                // Return counterpart of the supply message.
                                message = "Selected object is not a return pipe.";
                            }
                            // show error message
                            MessageBox.Show(message, caption, button, icon);
                            // pipeSelected stays false, so the same prompt repeats.
                            break;
                    }
                }
            }
            // Reached only after both pipes were read successfully.
            return secCircuit;
        }

        /// <summary>
        /// given the start and end point of the piperun, read the data about system pressure difference from the object data. In case systems differ, alert the user
        /// </summary>
        /// <param name="systems">List of systems in the BelviLix project.</param>
        /// <returns>returns the pressure difference if successful and NULL if
        ///  operation is not be successful</returns>
        public override double? ReadPrimCircuitPipeData(List<BelviLixProjectSystem> systems)
        {
            // List for pipe selection data
            var pipeSelectionDataList = new List<PipeSelectionData>
            {
                new PipeSelectionData("Select the outermost part of SUPPLY pipe in the primary circuit"),
                new PipeSelectionData("Select the outermost part of RETURN pipe in the primary circuit")
            };
            // For the promts - first for supply pipe and second for return pipe
            for (int i = 0; i < pipeSelectionDataList.Count; i++)
            {
                // The entry is fetched by index so that i-- in the catch can repeat the same
                // prompt.
                var pipeData = pipeSelectionDataList[i];
                // The result value is filled by the selection call.
                SelectObjectsRetVal returnValue = new SelectObjectsRetVal();
                // Make the pipe selection
                AcadHandlesList acadHandleList = this.PipeSelection(ref returnValue, pipeData.Prompt);

                // react to the pipe selection result
                switch (returnValue)
                {
                    // Each handle overwrites Pressure and SystemID, so with several handles the
                    // last valid one wins.
                    case SelectObjectsRetVal.OK:
                        // Get system data for all pipes in the system
                        foreach (var acadHandle in acadHandleList.GetHandlesList())
                        {
                            // Any failure here, including a missing attribute, leads to the same
                            // retry path.
                            try
                            {
                                // Read pipe type from BelviLix part
                                string partType = this.magiComUtils.GetPartAttribute<string>(acadHandle, "/part/type/name");

                                // Get the System index, get corresponding system
                                pipeData.SystemID = this.magiComUtils.GetPartAttribute<string>(acadHandle, "/part/system/id");

                                // Find the system index 
                                string systemIndex = this.FindSystemIndex(ref systems, pipeData.SystemID);
                                //check if selected object is appropriate
                                if (pipeData.Prompt.Contains("SUPPLY") && partType == "Pipe/supply" ||
                                    pipeData.Prompt.Contains("RETURN") && partType == "Pipe/return" || partType.Contains("Open end")) //returns true if both has same beginningWith string
                                {
                                    // Only pressure is read for the primary circuit. Temperatures
                                    // come from the project systems.
                                    if (!string.IsNullOrEmpty(systemIndex))
                                    {
                                        pipeData.Pressure = this.magiComUtils.GetPartAttribute<double>(acadHandle, "/part/ptot_sizingflow/pa");
                                    }
                                    else throw new Exception();
                                }
                                else { throw new Exception(); }
                            }
                            catch (Exception)
                            {
                                // After this message the same pipe is asked for again.
                                MessageBox.Show("Selected object is not a supply or return pipe\r\nor object has no defined system.",
                                    "Primary circuit pipe selection", MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                                // Stepping i back makes the for loop repeat this prompt once the
                                // foreach is left.
                                i--;
                                // exit foreach loop and try read data again
                                break;
                            }

                        }
                        break;
                    // Cancel is pressed or no object is found -> return NULL
                    default:
                        // Cancel on either prompt returns null, discarding the other pipe.
                        return null;
                }
            }
            // Both SystemIDs were set during selection. Pipes from different systems give no
            // pressure difference.
            if (pipeSelectionDataList[0].SystemID != pipeSelectionDataList[1].SystemID)
            {
                MessageBox.Show("Selected pipes are not in the same system.",
                    "Primary circuit pipe selection", MessageBoxButton.OK,
                    MessageBoxImage.Error);
                // Null signals the caller that no pressure requirement could be read.
                return null;
            }
            // For example, 30000 Pa and 22000 Pa give 8000 Pa.
            return Math.Abs(pipeSelectionDataList[0].Pressure - pipeSelectionDataList[1].Pressure);
        }

        /// <summary>
        /// Select a shunt by dynamic selection. 
        /// </summary>
        ///  <param name="prompt_">Prompt text for the selection.</param>
        ///  <returns>Selected shunt details wrapped on a shunt object, null if shunt selection was not successful.</returns>
        public override Models.Shunt.Shunt ShuntSelection(String prompt_)
        {
            // The result value is filled by the selection call.
            SelectObjectsRetVal returnValue = new SelectObjectsRetVal();

            // Make the object selection
            AcadHandlesList acadHandleList = ACADUtils.SelectObjects(prompt_, ref returnValue);

            // react to the object selection result
            switch (returnValue)
            {
                // The first selected object that is a shunt with stored data is returned. Objects
                // that fail only show a message, and the loop goes on to the next one.
                case SelectObjectsRetVal.OK:
                    // The enumerated list is taken when the loop starts.
                    foreach (string acadHandle in acadHandleList.GetHandlesList())
                    {
                        try
                        {
                            // Only parts defined as EWAPART_SHUNT are treated as shunts.
                            string checkedShuntPart = this.magiComUtils.GetPartAttribute<string>(acadHandle, "/part/type/define");
                            // Constant first, so a null attribute compares as false and does not
                            // throw.
                            if ("EWAPART_SHUNT" == checkedShuntPart)
                            {
                                // Get the extended data for the shunt object
                                string xmlString = XDataUtils.GetXrecord(acadHandle, this.XRecAppName, XRecAppKey);
                                // A shunt without an Xrecord under this plugin name cannot be
                                // restored.
                                if (String.IsNullOrEmpty(xmlString) == false)
                                {
                                    // Deserialize the shunt object from the XML data
                                    Models.Shunt.Shunt belviLixshunt = XmlSerializeUtils.DeserializeObject<Models.Shunt.Shunt>(xmlString);
                                    // Set System IDs and Handle from BelviLix
                                    belviLixshunt.Handle = acadHandle;
                                    // System IDs are read from the drawing rather than the XML, so
                                    // the part's current systems take precedence.
                                    belviLixshunt.PrimCircuit.SystemId1 = this.magiComUtils.GetPartAttribute<string>(acadHandle, "/part/system/id");
                                    // Package parts of the shunt. The entry at index 1 supplies
                                    // the secondary system ID, so at least two entries are needed.
                                    acadHandleList = MagiComUtils.GetMagiComUtilsInstance().GetPackagePartList(acadHandle);
                                    // With fewer than two package parts the shunt is rejected with
                                    // the generic message.
                                    if (acadHandleList.Count > 1)
                                    {
                                        // The second package part is taken as the secondary
                                        // circuit connection.
                                        belviLixshunt.SecCircuit.SystemId1 = this.magiComUtils.GetPartAttribute<string>(acadHandleList.GetHandlesList()[1], "/part/system/id");
                                    }
                                    else
                                    {
                                        // An exception with an empty message shows an empty
                                        // message box.
                                        throw new Exception();
                                    }

                                    // The first valid shunt ends the selection.
                                    return belviLixshunt;
                                }
                                else throw new Exception("Unable to access shunt data.");
                            }
                            else throw new Exception("Selected object is not a shunt unit.");
                        }
                        catch (Exception except)
                        {
                            // The error is shown, and the loop continues with the next selected
                            // handle.
                            MessageBox.Show(except.Message, "Shunt selection", MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                        }
                    }
                    // Reaching this point means no selected object produced a shunt.
                    break;
                // None, NotFound and Cancel all mean that no shunt was selected.
                case SelectObjectsRetVal.None:
                // NotFound is handled the same way as a cancel.
                case SelectObjectsRetVal.NotFound:
                // Cancel is handled the same way as None.
                case SelectObjectsRetVal.Cancel:
                    // No object has been selected.
                    return null;
            }
            // Also covers any other selection result.
            return null;
        }

        /// <summary>
        /// Update shunt data based on XRec values 
        /// </summary>
        /// <param name="shunt">Shunt object to be updated.</param>
        /// <param name="heatingSystems">List of heating systems in the BelviLix project.</param>
        /// <param name="coolingSystems">List of cooling systems in the BelviLix project.</param>
        public override void UpdateShuntData(ref Models.Shunt.Shunt shunt, List<BelviLixProjectSystem> heatingSystems, List<BelviLixProjectSystem> coolingSystems)
        {
            // The system is looked up in the heating systems, and its index is put into the project
            // attribute path below.
            string systemIndex = FindSystemIndex(ref heatingSystems, shunt.PrimCircuit.SystemId1);

            // Driving pressure value
            shunt.PrimCircuit.DrivingPressure_Pa = this.magiComUtils.GetPartAttribute<double>(shunt.Handle, "/part/shunt/drivingpressure/pa");
            // Qv umber [l/s]
            shunt.PrimCircuit.Flow_ls = this.magiComUtils.GetPartAttribute<double>(shunt.Handle, "/part/shunt/primary/qv/ls");
            // System Primary circuit supply and return temperature
            shunt.PrimCircuit.TempSupply = this.magiComUtils.GetPartAttribute<string>(null, "/project/heating/system[" + systemIndex + "]/temp/supply");
            // A null handle reads project-level attributes rather than part attributes.
            // Temperatures are kept as text, as the part delivers them.
            shunt.PrimCircuit.TempReturn = this.magiComUtils.GetPartAttribute<string>(null, "/project/heating/system[" + systemIndex + "]/temp/return");

            // The secondary system is also looked up in the heating systems.
            systemIndex = FindSystemIndex(ref heatingSystems, shunt.SecCircuit.SystemId1);

            // Qv umber [l/s]
            shunt.SecCircuit.Flow_ls = this.magiComUtils.GetPartAttribute<double>(shunt.Handle, "/part/shunt/secondary/qv/ls");
            // Secondary circuit pressure drop
            shunt.SecCircuit.PressureDrop_pa = this.magiComUtils.GetPartAttribute<double>(shunt.Handle, "/part/shunt/secondary/dp/pa");
            // System Secondary circuit supply and return temperature
            shunt.SecCircuit.TempSupply = this.magiComUtils.GetPartAttribute<string>(null, "/project/heating/system[" + systemIndex + "]/temp/supply");
            // Same project-level read as the primary circuit, using the secondary system index.
            shunt.SecCircuit.TempReturn = this.magiComUtils.GetPartAttribute<string>(null, "/project/heating/system[" + systemIndex + "]/temp/return");
        }

        /// <summary>
        /// Update shunt driving pressure Req. based on XRec values 
        /// </summary>
        /// <param name="shunt">Shunt object to be updated.</param>
        /// <param name="primaryPressure">primaryPressure pressure difference</param>
        public override void UpdateShuntPressureReq(ref Models.Shunt.Shunt shunt, double? primaryPressure)
        {
            // A missing pressure reading is stored as 0 Pa.
            shunt.PrimCircuit.PressureReq_Pa = primaryPressure ?? 0;
        }

        /// <summary>
        /// Update a BelviLix control valve shunt unit.
        /// </summary>
        /// <param name="belviLixShunt">Currently selected shunt unit</param>
        /// <param name="updatedShunt">Updated shunt object.</param>
        /// <returns>True if update is successful.</returns>
        public override bool UpdateShuntUnit(Models.Shunt.Shunt belviLixShunt, Models.Shunt.Shunt updatedShunt)
        {
            // Attributes are written first and the Xrecord last. A failure part way through can
            // leave some attributes written while the Xrecord keeps the old data.
            try
            {
                // Update user code to BelviLix project part
                this.magiComUtils.SetPartAttribute<string>(belviLixShunt.Handle, "/part/usercode", updatedShunt.UserCode);
                // Update driving pressure value 
                this.magiComUtils.SetPartAttribute<double>(belviLixShunt.Handle, "/part/shunt/drivingpressure/min/pa", updatedShunt.PrimCircuit.DrivingPressure_Pa);
                // Update sizing flow value 
                this.magiComUtils.SetPartAttribute<double>(belviLixShunt.Handle, "/part/shunt/qv_sizing/ls", updatedShunt.PrimCircuit.Flow_ls);
                //Update deltaT mode to custom 
                this.magiComUtils.SetPartAttribute<string>(belviLixShunt.Handle, "/part/shunt/deltaTmode/id", Models.Shunt.Shunt.DeltaTMode.Custom.ToString());
                // Update DeltaT 
                this.magiComUtils.SetPartAttribute<string>(belviLixShunt.Handle, "/part/shunt/deltat/c", updatedShunt.DeltaT().ToString(CultureInfo.InvariantCulture));

                // The branch follows the valve type of the shunt in the drawing, not that of the
                // updated object.
                switch (belviLixShunt.CValve.Type)
                {
                    // PICV valves store their pressure range as whole Pa.
                    case (int)Models.Shunt.Valve.ControlValveType.PICV:
                        // Update valve dp values 
                        this.magiComUtils.SetPartAttribute<int>(belviLixShunt.Handle, "/part/shunt/controlvalve/dpmin/pa", updatedShunt.CValve.DPMin_Pa);
                        // Upper limit of the same range.
                        this.magiComUtils.SetPartAttribute<int>(belviLixShunt.Handle, "/part/shunt/controlvalve/dpmax/pa", updatedShunt.CValve.DPMax_Pa);
                        break;
                    // Adjustable valves store a pair of kv values.
                    case (int)Models.Shunt.Valve.ControlValveType.Adjustable:
                        // Update valve kv values 
                        this.magiComUtils.SetPartAttribute<double>(belviLixShunt.Handle, "/part/shunt/controlvalve/kv/dpmin", updatedShunt.CValve.KVSMax);
                        // Second value of the pair.
                        this.magiComUtils.SetPartAttribute<double>(belviLixShunt.Handle, "/part/shunt/controlvalve/kv/dpmax", updatedShunt.CValve.KVSMin);
                        break;
                    // Control plus balancing valve: one control valve kv and a pair for the
                    // balancing valve.
                    default:
                        // Update valve kv values 
                        this.magiComUtils.SetPartAttribute<double>(belviLixShunt.Handle, "/part/shunt/controlvalve/kv", updatedShunt.CValve.KV);
                        // balancing valve kv values 
                        this.magiComUtils.SetPartAttribute<double>(belviLixShunt.Handle, "/part/shunt/balancingvalve/kv/dpmin", updatedShunt.BValve.KvForMinDp);
                        // Second balancing valve value.
                        this.magiComUtils.SetPartAttribute<double>(belviLixShunt.Handle, "/part/shunt/balancingvalve/kv/dpmax", updatedShunt.BValve.KvForMaxDp);
                        // The XML stored below holds the updated object.
                        break;
                }

                // Save changes to XRec 
                this.SetShuntXMLDataToXRec(belviLixShunt.Handle, updatedShunt);

                // Any exception is swallowed and reported only through the false result.
                return true;
            }
            catch (Exception) { }
            // No message is shown here, unlike insert and replace.
            return false;
        }

        /// <summary>
        /// Replace a BelviLix control valve shunt unit with a new one.
        /// </summary>
        /// <param name="belviLixshunt_">Currently selected shunt unit</param>
        /// <param name="updatedShunt_">Updated shunt object.</param>
        /// <returns>True if update is successful.</returns>
        public override bool ReplaceShuntUnit(Models.Shunt.Shunt belviLixshunt_, Models.Shunt.Shunt updatedShunt_)
        {
            // The new product is registered before the old part is erased. A registration failure
            // therefore leaves the old shunt in place.
            try
            {
                //update Shunt product to BelviLix
                this.AddShuntToBelviLixProject(updatedShunt_);

                // Replace BelviLix object 
                if (AcadHandlesList.IsRealAcadHandle(belviLixshunt_.Handle))
                {
                    // Get Position, direction and normal of the old shunt object
                    Point3D position = this.magiComUtils.GetPartAttribute<Point3D>(belviLixshunt_.Handle, "/part/position/wcs");
                    // Position, direction and normal must be read before the erase, because the
                    // handle is gone afterwards.
                    Vector3D direction = this.magiComUtils.GetPartAttribute<Vector3D>(belviLixshunt_.Handle, "/part/direction/wcs");
                    // WCS values are read, so the new part keeps the placement whatever the
                    // current UCS is.
                    Vector3D normal = this.magiComUtils.GetPartAttribute<Vector3D>(belviLixshunt_.Handle, "/part/normal/wcs");

                    //Create a new shunt object with the new data 
                    int belviLixVersion = this.magiComUtils.GetVersion();
                    // If creation fails here, the old part stays and the method reports failure.
                    string shuntId = CreateShunt(updatedShunt_, belviLixVersion, position, direction, normal);

                    // Check if new shunt object is created successfully
                    if (AcadHandlesList.IsRealAcadHandle(shuntId))
                    {
                        // Erase old shunt object 
                        this.magiComUtils.ErasePart(belviLixshunt_.Handle);
                        // Copy the Handle
                        updatedShunt_.Handle = shuntId;
                        // Copy circuit System Ids 
                        updatedShunt_.PrimCircuit.SystemId1 = belviLixshunt_.PrimCircuit.SystemId1;
                        // System IDs are copied from the old shunt, because the updated object may
                        // not carry them.
                        updatedShunt_.SecCircuit.SystemId1 = belviLixshunt_.SecCircuit.SystemId1;

                        // Write additional shunt information to BelviLix part
                        this.SetShuntXMLDataToXRec(shuntId, updatedShunt_);

                        // The XML is written with the new handle and the copied system IDs.
                        return true;
                    }

                    else
                    {
                        // No valid new part was created.
                        throw new Exception();
                    }
                }
                else
                {
                    // The old shunt has no valid handle, so nothing is replaced.
                    throw new Exception();
                }
            }

            catch (Exception)
            {
                // One message covers every failure path of the replacement.
                MessageBox.Show("Cannot update shunt unit model.", "Shunt update operation", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Get the behavior attribute list for Shunt BelviLix objects. 
        /// This method defines the list of attributes that affects the behavior of the custom shunt BelviLix object in the PP dialog.
        /// </summary>
        /// <returns>Attribute list for PartInitPropertyEx MagiCOM tool function.</returns>
        private string GetShuntPPDialogAttributeList()
        {
            // get BelviLix version
            int belviLixVersion = this.magiComUtils.GetVersion();

            // Define the attribute list
            List<string> attributeList = new List<string>();

            // Versions from 20172300 on take the fine-grained codes. Older versions take the
            // single code that locks the whole shunt.
            if (belviLixVersion >= 20172300)
            {
                // Together these give, for example, "125002 125003 125005 125006".
                attributeList.Add(ShuntBehaviorCodes.ShuntValveConfTypeDisabledInPP);
                // KV values are locked in the dialog.
                attributeList.Add(ShuntBehaviorCodes.ShuntValveKVValuesDisabledInPP);
                // Sizing flow is locked in the dialog.
                attributeList.Add(ShuntBehaviorCodes.ShuntSizingFlowDisabledInPP);
                // Temperature difference is locked in the dialog.
                attributeList.Add(ShuntBehaviorCodes.ShuntTempDiffDisabledinPP);
            }
            else
            {
                // Older versions get the single code that makes the shunt not editable at all.
                attributeList.Add(ShuntBehaviorCodes.ShuntNotUserEditableInPP);
            }

            // We need to add a white space between each attribute to be read 
            // correctly by BelviLix PartInitPropertyEx MagiCOM tool function
            return String.Join(" ", attributeList);
        }
        /// <summary>
        /// Make shunt object movable. Lets the user move the inserted shunt unit together 
        /// with its package parts into position. If the move is not completed, 
        /// the shunt unit and its package parts are erased.
        /// </summary>
        /// <param name="acadHandle">Shunt unit AutoCAD handle.</param>
        /// <returns>True if the shunt unit was moved into position.</returns>
        private bool MakeShuntObjectMovable(string acadHandle)
        {
            // Read all the shunt package parts.
            AcadHandlesList acadHandlesList = MagiComUtils.GetMagiComUtilsInstance().GetPackagePartList(acadHandle);
            // To move the shunt object as well, add the acadHandle of the shunt itself.
            acadHandlesList.Add(acadHandle);
            // Get the part position from the BelviLix part and change the Z-coordinate. 
            Point3D basePoint = this.magiComUtils.GetPartAttribute<Point3D>(acadHandle, "/part/position/wcs");
            // Only the Z of the base point is changed, to -1000, before it is passed to the jig. X
            // and Y stay at the part position.
            basePoint.Z = -1000;

            // Jig the objects in the AutoCAD model space
            JigglerUtils.JigglingResult jiggleCommandResult = JigglerUtils.Jigg(acadHandlesList, basePoint, null);

            // Any result other than a completed move erases the shunt and all its package parts,
            // including the shunt handle added above.
            if (jiggleCommandResult != JigglerUtils.JigglingResult.MovedSuccessfully)
            {
                // Erase the shunt object and its package parts if the jigg was not successful.
                this.magiComUtils.ErasePart(acadHandlesList);
            }
            return jiggleCommandResult == JigglerUtils.JigglingResult.MovedSuccessfully;
        }

        /// <summary>
        /// Wrapper for PipeSelection method with settings for this class.
        /// </summary>
        /// <param name="returnValue">Return value for the pipe selection.</param>
        /// <param name="prompt">Prompt text for the pipe selection.</param>
        /// <returns>List of valid BelviLix objects or null if selections failed.</returns>
        private AcadHandlesList PipeSelection(ref SelectObjectsRetVal returnValue, String prompt)
        {
            // Thin wrapper, so all pipe prompts go through one selection call.
            return ACADUtils.SelectObjects(prompt, ref returnValue);
        }

        /// <summary>
        /// Return the index of the system list array for the given system Id.
        /// </summary>
        /// <param name="heatSystems">List of heating system.</param>
        /// <param name="systemId">Selected system Id</param>
        /// <returns>Index of the system list array</returns>
        private string FindSystemIndex(ref List<BelviLixProjectSystem> heatSystems, string systemId)
        {
            // Returns the zero-based index as text, for example "0" for the first system, and null
            // when no system matches.
            int index = heatSystems.FindIndex(projectSystem => projectSystem.ID == systemId);
            return index < 0 ? null : index.ToString();
        }

        /// <summary>
        /// Utility method to serialize the shunt object to XML
        /// and write it to the XRec of the shunt insert.
        /// </summary>
        /// <param name="acadHandle">Shunt unit AutoCAD handle</param>
        /// <param name="shunt">Shunt object with relevant information that should be serialized</param>
        private void SetShuntXMLDataToXRec(string acadHandle, Models.Shunt.Shunt shunt)
        {
            // Serialize to XML
            string xmlString = XmlSerializeUtils.SerializeObject<Models.Shunt.Shunt>(shunt);
            // Save the XML code to the AutoCAD Xrecord
            XDataUtils.SetXrecord(acadHandle, this.XRecAppName, XRecAppKey, xmlString);
        }
        #endregion

        #region QPD

        /// <summary>
        /// The temp database must be created and closed before the file is handed to the project
        /// registration. OpenTempDb may change the shunt passed by ref, such as its temp file name.
        /// </summary>
        private void CreateTempDatabase(Models.Shunt.Shunt customerShunt)
        {
            qpdManager = new QPDManager();
            // The shunt is passed by ref, so values set here are visible to the caller.
            qpdManager.OpenTempDb(ref customerShunt);
            // Records are written into the database opened above.
            qpdManager.CreateShuntRecords(customerShunt);
            // Closed here so the file can be read by the registration call.
            qpdManager.CloseDB();
        }

        /// <summary>
        /// Needs the qpdManager created by CreateTempDatabase on this instance.
        /// </summary>
        private void DeleteTempDatabase(Models.Shunt.Shunt shunt_)
        {
            // Uses the temp file name held by the shunt.
            qpdManager.DeleteDB(shunt_.QpdTempFileName);
        }

        /// <summary>
        /// Registers the product from a temporary database file, then deletes that file.
        /// </summary>
        private void AddShuntToBelviLixProject(Models.Shunt.Shunt shunt_)
        {
            //Create a temp db
            this.CreateTempDatabase(shunt_);

            // Length of product ID is limited to 30 characters
            string productId = shunt_.LengthLimitedProductID(30);

            // Add shunt to BelviLix project. The same limited ID is passed twice.
            int qpdResult = this.magiComUtils.AddDeviceToBelviLixProject(shunt_.QpdTempFileName, "hShuntStationType", shunt_.UserCode, productId, productId);
            // delete the temp db
            this.DeleteTempDatabase(shunt_);
            // Any non-zero result counts as failure. The temp database is deleted before the
            // exception is thrown.
            if (qpdResult != 0)
            {
                // Callers catch this and show their own message.
                throw new Exception();
            }
        }

        /// <summary>
        /// Returns the handle of the new part. Callers check it with IsRealAcadHandle.
        /// </summary>
        private string CreateShunt(
            Models.Shunt.Shunt shunt_,
            int belviLixVersion,
            Point3D position_,
            Vector3D direction_,
            Vector3D normal_)
        {
            // CultureInfo for correct data type formatting 
            var ci = CultureInfo.InvariantCulture;

            // Valve type codes: 2 is PICV and 1 is adjustable. Any other value creates a control
            // and balancing valve shunt.
            switch (shunt_.CValve.Type)
            {
                // check if valve type is PICV
                case (int)Models.Shunt.Valve.ControlValveType.PICV:

                    // New shunt commands can be used only in BelviLix 2017.4 and newer
                    if (belviLixVersion < 20174000)
                    {
                        // Thrown to the caller, which shows its failure message.
                        throw new Exception();
                    }
                    // The product ID is limited to 30 characters, the same limit used when the
                    // product was registered, so both refer to the same product.
                    return
                        magiComUtils.CreatePressureIndependentControlValveShunt(
                            shunt_.UserCode,
                            shunt_.LengthLimitedProductID(30),
                            shunt_.LengthLimitedProductID(30),
                            shunt_.PrimCircuit.SystemId1,
                            shunt_.SecCircuit.SystemId1,
                            this.GetShuntPPDialogAttributeList(),
                            shunt_.PrimCircuit.Flow_ls.ToString(ci),
                            shunt_.PrimCircuit.DrivingPressure_Pa.ToString(ci),
                            shunt_.CValve.DPMin_Pa.ToString(),
                            shunt_.CValve.DPMax_Pa.ToString(),
                            1.ToString(ci),
                            shunt_.DeltaT().ToString(ci),
                            5d.ToString(ci),
                            5d.ToString(ci),
                            position_,
                            direction_,
                            normal_
                        );


                // Check if valve type is adjustable
                case (int)Models.Shunt.Valve.ControlValveType.Adjustable:
                    // New shunt commands can be used only in BelviLix 2017.4 and newer
                    if (belviLixVersion < 20174000)
                    {
                        // The same version limit applies as for PICV.
                        throw new Exception();
                    }
                    // The kv pair is passed as invariant-culture text.
                    return
                        magiComUtils.CreateAdjustableControlValveShunt(
                            shunt_.UserCode,
                            shunt_.LengthLimitedProductID(30),
                            shunt_.LengthLimitedProductID(30),
                            shunt_.PrimCircuit.SystemId1,
                            shunt_.SecCircuit.SystemId1,
                            this.GetShuntPPDialogAttributeList(),
                            shunt_.PrimCircuit.Flow_ls.ToString(ci),
                            shunt_.PrimCircuit.DrivingPressure_Pa.ToString(ci),
                            shunt_.CValve.KVSMax.ToString(ci),
                            shunt_.CValve.KVSMin.ToString(ci),
                            1.ToString(),
                            shunt_.DeltaT().ToString(ci),
                            5d.ToString(ci),
                            5d.ToString(ci),
                            position_,
                            direction_,
                            normal_
                        );

                // Works on every version, because it has no version check.
                default: // CONTROL_WS_BALANCING_VALVE
                    // The balancing valve kv pair goes before the control valve kv.
                    return
                        magiComUtils.CreateControlAndBalancingValveShunt(
                            shunt_.UserCode,
                            shunt_.LengthLimitedProductID(30),
                            shunt_.LengthLimitedProductID(30),
                            shunt_.PrimCircuit.SystemId1,
                            shunt_.SecCircuit.SystemId1,
                            this.GetShuntPPDialogAttributeList(),
                            shunt_.PrimCircuit.Flow_ls.ToString(ci),
                            shunt_.PrimCircuit.DrivingPressure_Pa.ToString(ci),
                            shunt_.BValve.KvForMinDp.ToString(ci),
                            shunt_.BValve.KvForMaxDp.ToString(ci),
                            shunt_.CValve.KV.ToString(ci),
                            1.ToString(ci),
                            shunt_.DeltaT().ToString(ci),
                            5d.ToString(ci),
                            5d.ToString(ci),
                            position_,
                            direction_,
                            normal_
                        );
            }
        }



        #endregion
    }
}
