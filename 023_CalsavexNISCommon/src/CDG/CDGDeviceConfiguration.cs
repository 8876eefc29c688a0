/*
 * Loads a CDG central's configuration from a file and merges it into the application's object
 * list. LoadConfigurationFromFile must run first: it creates the file manager and the parsed
 * centralConfig that updateConfiguration depends on. updateConfiguration finds the selected
 * central, copies its Modbus serial settings, and, for each section that has content (zones,
 * detectors, inputs, outputs), finds or creates a group under the central and then finds or
 * creates each child by its number or register address. Every object kept or created goes into
 * NewElements, only newly created ones are appended to AppObjects, and the selected element's
 * children are then passed to RemoveElements.
 */
using Calsavex.NIS.Common.CDG;
using Calsavex.NIS.Common.Essential.Integrations;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

using Calsavex.NIS.Common.Essential;

namespace Calsavex.NIS.Common.CDG
{
    public class CDGDeviceConfiguration : DeviceFileConfiguration
    {
        /// <summary>
        /// Sensor count handed to the file manager at load time; updateConfiguration later
        /// overwrites the manager's copy with the central's MaxDetectorsCount.
        /// </summary>
        public int AvailableSensors { get; set; }

        /// <summary>
        /// Assigned by LoadConfigurationFromFile even when it reports an error text; while it is
        /// null, updateConfiguration adds nothing and returns false.
        /// </summary>
        private CDGConfigCentralElement centralConfig;
        /// <summary>
        /// Kept after loading so updateConfiguration can update the sensor count it uses.
        /// </summary>
        private CDGConfigFileManager cf;

        public CDGDeviceConfiguration(int sensors) { this.AvailableSensors = sensors; }

        /// <summary>
        /// Only filename[0] is read; an empty array throws inside the try and ends in the catch,
        /// returning false. A non-empty error text from the parser also returns false.
        /// </summary>
        public override bool LoadConfigurationFromFile(params string[] filename)
        {
            try
            {
                this.cf = new CDGConfigFileManager(filename[0]);
                this.cf.AvailableSensors = this.AvailableSensors;
                string err = "";
                this.centralConfig = cf.GetConfiguration(ref err);
                if (!String.IsNullOrEmpty(err))
                {
                    this.ErrorMessage = err;
                    return false;
                }
                else
                    return true;
            }
            catch (Exception _ex) { this.ErrorMessage = Translation.dictionary.Instance["Error"]; this.Error = _ex; }
            return false;
        }

        /// <summary>
        /// Returns true only when a configuration was loaded. The selection is cast to CDGCentral
        /// when cf exists, so selecting another type throws and is caught, returning false. The
        /// progress reporter is called once, with 100, only on success.
        /// </summary>
        public override bool updateConfiguration(List<AppObject> appObjectsList, AppObject selectedObject, progressTextPercentReportDel progressReporter)
        {
            try
            {
                this.SelectedElement = selectedObject;
                if (this.cf != null)
                    this.cf.AvailableSensors = ((CDGCentral)this.SelectedElement).MaxDetectorsCount;
                if (this.centralConfig != null)
                {
                    // AppObjects now refers to the caller's list itself, so every AppObjects.Add
                    // in the helpers appends to appObjectsList and later lookups in the same pass
                    // can find objects created earlier.
                    AppObjects = appObjectsList;
                    this.AddCentralElements(appObjectsList);
                    // Runs after AddCentralElements, so NewElements already holds every group and
                    // element kept or created in this pass when the children are passed to
                    // RemoveElements.
                    List<AppObject> children = GetAllChildren(this.AppObjects, this.SelectedElement.Id);
                    this.RemoveElements(children);
                    progressReporter(Translation.dictionary.Instance["Complete"], 100);
                    return true;
                }
            }
            catch (Exception _ex) { this.ErrorMessage = Translation.dictionary.Instance["Error"]; this.Error = _ex; }
            return false;
        }

        /// <summary>
        /// Baud rate maps 115200 and 19200 directly, and any other enum value falls back to 9600;
        /// parity maps ODD and EVEN to the serial port Parity values and anything else to None.
        /// </summary>
        private void SetCentralSettings(CDGCentral central)
        {
            central.SlaveAddress = this.centralConfig.CentralSettings.ModbusConfig.SlaveAddr;
            if (this.centralConfig.CentralSettings.ModbusConfig.ModbusBaudRate == BaudRate_TypeDef._115200)
                central.BaudRate = 115200;
            else if (this.centralConfig.CentralSettings.ModbusConfig.ModbusBaudRate == BaudRate_TypeDef._19200)
                central.BaudRate = 19200;
            else
                central.BaudRate = 9600;

            if (this.centralConfig.CentralSettings.ModbusConfig.ModbusParity == Parity_TypeDef.ODD)
                central.ParityRS = Parity.Odd;
            else if (this.centralConfig.CentralSettings.ModbusConfig.ModbusParity == Parity_TypeDef.EVEN)
                central.ParityRS = Parity.Even;
            else
                central.ParityRS = Parity.None;
        }

        /// <summary>
        /// If no CDGCentral has the selected Id, nothing is added. The outputs section also runs
        /// when the regular output list is empty but a MAG output exists.
        /// </summary>
        private void AddCentralElements(List<AppObject> appObjectsList)
        {
            CDGCentral curCentral = (CDGCentral)appObjectsList.
                Where((AppObject x) => x is CDGCentral && x.Id == this.SelectedElement.Id).FirstOrDefault();

            if (curCentral != null)
            {
                this.SetCentralSettings(curCentral);

                if (this.centralConfig.Zones.Count > 0)
                {
                    this.AddZones(appObjectsList, curCentral.Id);
                }

                if (this.centralConfig.Elements.Count > 0)
                {
                    this.AddDetectors(appObjectsList, curCentral.Id);
                }

                if (this.centralConfig.Inputs.Count > 0)
                {
                    this.AddInputs(appObjectsList, curCentral.Id);
                }

                if (this.centralConfig.Outputs.Count > 0 || this.centralConfig.MagOutput != null)
                {
                    this.AddOutputs(appObjectsList, curCentral.Id);
                }
            }
        }

        /// <summary>
        /// The detector group under the central is reused if present, otherwise created and
        /// appended; either way it goes into NewElements. Each configuration line is then matched
        /// within that group by Modbus register address.
        /// </summary>
        private void AddDetectors(List<AppObject> appObjectsList, long parent)
        {
            AppObject detectorGroup = appObjectsList.
                Where((AppObject x) => x is CDGGroup && ((CDGGroup)x).ParentId == parent && ((CDGGroup)x).GroupType == CDGElemType.Detector).
                FirstOrDefault();

            if (detectorGroup == null)
            {
                detectorGroup = new CDGGroup(Translation.dictionary.Instance["Detectors"], parent, CDGElemType.Detector);
                this.NewElements.Add(detectorGroup);
                this.AppObjects.Add(detectorGroup);
            }
            else
                this.NewElements.Add(detectorGroup);

            foreach (CDGConfigLineElement cfLineElem in this.centralConfig.Elements)
            {
                CDGBaseElement elem = (CDGBaseElement)appObjectsList.
                    Where((AppObject x) => x is CDGBaseElement &&
                        ((CDGBaseElement)x).ParentId == detectorGroup.Id &&
                        ((CDGBaseElement)x).RegisterAddress == cfLineElem.ModbusRegisterAddress).
                    FirstOrDefault();
                if (elem == null)
                {
                    // A new detector's class comes from the DetectedSensor code: 0xA0, 0xA1, 0xA4,
                    // 0xA5 and 0xA6 each select a specific class and add the detector type text to
                    // the name, while any other code yields a plain CDGBaseElement named only with
                    // the translated "Detector".
                    if (cfLineElem.DetectedSensor == 0xA0)
                        elem = new CDG_PSG6000(Translation.dictionary.Instance["Detector"] +
                            CDGTools.getDetectorType(cfLineElem.DetectedSensor), cfLineElem.ModbusRegisterAddress, detectorGroup.Id);
                    else if (cfLineElem.DetectedSensor == 0xA1)
                        elem = new CDG_PSG6100(Translation.dictionary.Instance["Detector"] +
                            CDGTools.getDetectorType(cfLineElem.DetectedSensor), cfLineElem.ModbusRegisterAddress, detectorGroup.Id);
                    else if (cfLineElem.DetectedSensor == 0xA4)
                        elem = new CDG_PSG6000_6001(Translation.dictionary.Instance["Detector"] +
                            CDGTools.getDetectorType(cfLineElem.DetectedSensor), cfLineElem.ModbusRegisterAddress, detectorGroup.Id);
                    else if (cfLineElem.DetectedSensor == 0xA5)
                        elem = new CDG_PSG6000_6002(Translation.dictionary.Instance["Detector"] +
                            CDGTools.getDetectorType(cfLineElem.DetectedSensor), cfLineElem.ModbusRegisterAddress, detectorGroup.Id);
                    else if (cfLineElem.DetectedSensor == 0xA6)
                        elem = new CDG_PSG6000_6003(Translation.dictionary.Instance["Detector"] +
                            CDGTools.getDetectorType(cfLineElem.DetectedSensor), cfLineElem.ModbusRegisterAddress, detectorGroup.Id);
                    else
                        elem = new CDGBaseElement(Translation.dictionary.Instance["Detector"], cfLineElem.ModbusRegisterAddress, detectorGroup.Id);

                    // Configuration is applied in both branches, so existing detectors take the
                    // file's settings too.
                    elem.SetConfig(cfLineElem);
                    this.NewElements.Add(elem);
                    this.AppObjects.Add(elem);
                }
                else
                {
                    // If two configuration lines share a register address, the second finds the
                    // element created for the first, reapplies its own settings and adds that
                    // element to NewElements a second time.
                    elem.SetConfig(cfLineElem);
                    this.NewElements.Add(elem);
                }
            }
        }

        /// <summary>
        /// Zones are matched by ZoneNb within the zone group; unlike the other sections, no
        /// SetConfig is called, so a new zone gets only its number and an existing one keeps its
        /// properties.
        /// </summary>
        private void AddZones(List<AppObject> appObjectsList, long parent)
        {
            AppObject zoneGroup = appObjectsList.
                Where((AppObject x) => x is CDGGroup && ((CDGGroup)x).ParentId == parent && ((CDGGroup)x).GroupType == CDGElemType.Zone).
                FirstOrDefault();

            if (zoneGroup == null)
            {
                zoneGroup = new CDGGroup(Translation.dictionary.Instance["Zones"], parent, CDGElemType.Zone);
                this.NewElements.Add(zoneGroup);
                this.AppObjects.Add(zoneGroup);
            }
            else
                this.NewElements.Add(zoneGroup);

            foreach (CDGConfigZone cfZone in this.centralConfig.Zones)
            {
                AppObject zone = appObjectsList.
                    Where((AppObject x) => x is CDGZone && ((CDGZone)x).ParentId == zoneGroup.Id && ((CDGZone)x).ZoneNb == cfZone.ZoneNb).
                    FirstOrDefault();
                if (zone == null)
                {
                    zone = new CDGZone(Translation.dictionary.Instance["Zone"], zoneGroup.Id, cfZone.ZoneNb);
                    this.NewElements.Add(zone);
                    this.AppObjects.Add(zone);
                }
                else
                    this.NewElements.Add(zone);
            }
        }

        /// <summary>
        /// Inputs are matched by Nb within the input group and take the file's settings whether new
        /// or existing.
        /// </summary>
        private void AddInputs(List<AppObject> appObjectsList, long parent)
        {
            AppObject inputGroup = appObjectsList.
                Where((AppObject x) => x is CDGGroup && ((CDGGroup)x).ParentId == parent && ((CDGGroup)x).GroupType == CDGElemType.Input).
                FirstOrDefault();

            if (inputGroup == null)
            {
                inputGroup = new CDGGroup(Translation.dictionary.Instance["Inputs"], parent, CDGElemType.Input);
                this.NewElements.Add(inputGroup);
                this.AppObjects.Add(inputGroup);
            }
            else
                this.NewElements.Add(inputGroup);

            foreach (CDGConfigInput cfInput in this.centralConfig.Inputs)
            {
                CDGInput input = (CDGInput)appObjectsList.
                    Where((AppObject x) => x is CDGInput && ((CDGInput)x).ParentId == inputGroup.Id && ((CDGInput)x).Nb == cfInput.Nb).
                    FirstOrDefault();
                if (input == null)
                {
                    input = new CDGInput(Translation.dictionary.Instance["Input"], cfInput.Nb, inputGroup.Id);
                    input.SetConfig(cfInput);
                    this.NewElements.Add(input);
                    this.AppObjects.Add(input);
                }
                else
                {
                    input.SetConfig(cfInput);
                    this.NewElements.Add(input);
                }
            }
        }

        /// <summary>
        /// Regular outputs are matched by Nb within the output group and configured like inputs;
        /// the group is created even when only the MAG output is present.
        /// </summary>
        private void AddOutputs(List<AppObject> appObjectsList, long parent)
        {
            AppObject outputGroup = appObjectsList.
                Where((AppObject x) => x is CDGGroup && ((CDGGroup)x).ParentId == parent && ((CDGGroup)x).GroupType == CDGElemType.Output).
                FirstOrDefault();

            if (outputGroup == null)
            {
                outputGroup = new CDGGroup(Translation.dictionary.Instance["Outputs"], parent, CDGElemType.Output);
                this.NewElements.Add(outputGroup);
                this.AppObjects.Add(outputGroup);
            }
            else
                this.NewElements.Add(outputGroup);

            foreach (CDGConfigOutput cfOutput in this.centralConfig.Outputs)
            {
                CDGOutput output = (CDGOutput)appObjectsList.
                    Where((AppObject x) => x is CDGOutput && ((CDGOutput)x).ParentId == outputGroup.Id && ((CDGOutput)x).Nb == cfOutput.Nb).
                    FirstOrDefault();
                if (output == null)
                {
                    output = new CDGOutput(Translation.dictionary.Instance["Output"], cfOutput.Nb, outputGroup.Id);
                    output.SetConfig(cfOutput);
                    this.NewElements.Add(output);
                    this.AppObjects.Add(output);
                }
                else
                {
                    output.SetConfig(cfOutput);
                    this.NewElements.Add(output);
                }
            }

            // The MAG output is matched separately as a CDGMagOutput with the same Nb rule and
            // named with the translated "Output" plus " MAG".
            if (this.centralConfig.MagOutput != null)
            {
                CDGMagOutput output = (CDGMagOutput)appObjectsList.
                    Where((AppObject x) => x is CDGMagOutput &&
                        ((CDGMagOutput)x).ParentId == outputGroup.Id &&
                        ((CDGMagOutput)x).Nb == this.centralConfig.MagOutput.Nb).
                    FirstOrDefault();
                if (output == null)
                {
                    output = new CDGMagOutput(Translation.dictionary.Instance["Output"] + " MAG", this.centralConfig.MagOutput.Nb, outputGroup.Id);
                    output.SetConfig(this.centralConfig.MagOutput);
                    this.NewElements.Add(output);
                    this.AppObjects.Add(output);
                }
                else
                {
                    output.SetConfig(this.centralConfig.MagOutput);
                    this.NewElements.Add(output);
                }
            }
        }
    }
}
