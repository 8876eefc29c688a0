/*
 * Reads a central's configuration over its USB connector and turns it into new application
 * objects. Update connects, asks for the central's elements and, on success, copies the Modbus
 * settings onto the central. It then adds to NewElements one group per element kind, followed by
 * that kind's zones, detectors, inputs or outputs. A group of that type already under the device
 * is reused; otherwise a new one is created. The connector is disconnected after reading and in
 * the exception path.
 */
using Calsavex.NIS.Common.CDG;
using System;
using System.Collections.Generic;
using System.Linq;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    public class CDGUSBConfigurationUpdater : DeviceConfigurationUpdater
    {
        /// <summary>
        /// The central whose USB connector is read and whose slave address, baud rate and parity
        /// are overwritten from the received configuration.
        /// </summary>
        private CDGCentral Central;

        public CDGUSBConfigurationUpdater(List<AppObject> newElements, progressReportDel progressReporter, long id, CDGCentral c) : base(newElements, progressReporter, id)
        {
            Central = c;
        }

        private void AddNewElements(CDGConfigCentralElement cent)
        {
            // Settings are applied first. Each element kind is added only when the configuration
            // lists any of it, and outputs are also added when only a MAG output is present.
            SetCentralSettings(cent);
            if (cent.Zones.Count > 0)
                AddZones(cent);
            if (cent.Elements.Count > 0)
                AddDetectors(cent);
            if (cent.Inputs.Count > 0)
                AddInputs(cent);
            if (cent.Outputs.Count > 0 || cent.MagOutput != null)
                AddOutputs(cent);
        }

        private CDGGroup GetGroup(CDGElemType type, string name)
        {
            // Takes the first existing CDGGroup of the requested type among the device's children
            // and creates one with the localized name only when none exists. Callers add the
            // result to NewElements either way.
            var res = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(DeviceId).OfType<CDGGroup>().Where(x => x.GroupType == type).FirstOrDefault();
            if (res == null)
                res = new CDGGroup(name, DeviceId, type);
            return res;

        }

        private void AddInputs(CDGConfigCentralElement cent)
        {
            var gr = GetGroup(CDGElemType.Input, dictionary.Instance["Inputs"]);
            // The group is added before its members, and each member takes gr.Id as its parent.
            NewElements.Add(gr);
            foreach (var ins in cent.Inputs)
            {
                // Each configured input becomes a CDGInput under the group and receives its
                // settings through SetConfig.
                var input = new CDGInput(dictionary.Instance["Input"], ins.Nb, gr.Id);
                input.SetConfig(ins);
                NewElements.Add(input);
            }
        }

        private void AddOutputs(CDGConfigCentralElement cent)
        {
            var gr = GetGroup(CDGElemType.Output, dictionary.Instance["Outputs"]);
            NewElements.Add(gr);
            foreach (var ins in cent.Outputs)
            {
                var outp = new CDGOutput(dictionary.Instance["Output"], ins.Nb, gr.Id);
                outp.SetConfig(ins);
                NewElements.Add(outp);
            }
            if (cent.MagOutput != null)
            {
                // The MAG output goes into the same Outputs group, with " MAG" appended to the
                // localized name.
                var outp = new CDGMagOutput(dictionary.Instance["Output"] + " MAG", cent.MagOutput.Nb, gr.Id);
                outp.SetConfig(cent.MagOutput);
                NewElements.Add(outp);
            }
        }

        private void AddZones(CDGConfigCentralElement cent)
        {
            var gr = GetGroup(CDGElemType.Zone, dictionary.Instance["Zones"]);
            NewElements.Add(gr);
            foreach (var zone in cent.Zones)
            {
                // One zone element per configured zone number, parented to the Zones group.
                CDGZone z = new CDGZone(dictionary.Instance["Zone"], gr.Id, zone.ZoneNb);
                NewElements.Add(z);
            }
        }

        private void AddDetectors(CDGConfigCentralElement cent)
        {
            var gr = GetGroup(CDGElemType.Detector, dictionary.Instance["Detectors"]);
            NewElements.Add(gr);
            foreach (var det in cent.Elements)
            {
                CDGBaseElement newDetector=null;

                // Sensor codes 160, 161, 164, 165 and 166 each select a dedicated subclass, named
                // with the localized "Detector" text followed by the getDetectorType result. Any
                // other code, for example 170, gets a plain CDGBaseElement, whose constructor
                // appends the register address to the name.
                if (det.DetectedSensor == 160)
                {
                    newDetector = new CDG_PSG6000(dictionary.Instance["Detector"] + CDGTools.getDetectorType(det.DetectedSensor), det.ModbusRegisterAddress, gr.Id);
                }
                else if (det.DetectedSensor == 161)
                {
                    newDetector = new CDG_PSG6100(dictionary.Instance["Detector"] + CDGTools.getDetectorType(det.DetectedSensor), det.ModbusRegisterAddress, gr.Id);
                }
                else if (det.DetectedSensor == 164)
                {
                    newDetector = new CDG_PSG6000_6001(dictionary.Instance["Detector"] + CDGTools.getDetectorType(det.DetectedSensor), det.ModbusRegisterAddress, gr.Id);
                }
                else if (det.DetectedSensor == 165)
                {
                    newDetector = new CDG_PSG6000_6002(dictionary.Instance["Detector"] + CDGTools.getDetectorType(det.DetectedSensor), det.ModbusRegisterAddress, gr.Id);
                }
                else if (det.DetectedSensor == 166)
                {
                    newDetector = new CDG_PSG6000_6003(dictionary.Instance["Detector"] + CDGTools.getDetectorType(det.DetectedSensor), det.ModbusRegisterAddress, gr.Id);
                }
                else
                {
                    newDetector = new CDGBaseElement(dictionary.Instance["Detector"], det.ModbusRegisterAddress, gr.Id);
                }

                if (newDetector != null)
                {
                    // Copies register address, zone, serial number and sensor type from the
                    // configuration line before the detector is queued.
                    newDetector.SetConfig(det);
                    NewElements.Add(newDetector);
                }

            }

        }

        private void SetCentralSettings(CDGConfigCentralElement centralConfig)
        {
            Central.SlaveAddress = centralConfig.CentralSettings.ModbusConfig.SlaveAddr;
            // Only 115200 and 19200 are recognized; every other configured rate falls back to
            // 9600.
            if (centralConfig.CentralSettings.ModbusConfig.ModbusBaudRate == BaudRate_TypeDef._115200)
                Central.BaudRate = 115200;
            else if (centralConfig.CentralSettings.ModbusConfig.ModbusBaudRate == BaudRate_TypeDef._19200)
                Central.BaudRate = 19200;
            else
                Central.BaudRate = 9600;
            // Odd and even parity map directly; any other configured value becomes no parity.
            if(centralConfig.CentralSettings.ModbusConfig.ModbusParity == Parity_TypeDef.ODD)
                Central.ParityRS = System.IO.Ports.Parity.Odd;
            else if(centralConfig.CentralSettings.ModbusConfig.ModbusParity == Parity_TypeDef.EVEN)
                Central.ParityRS = System.IO.Ports.Parity.Even;
            else
                Central.ParityRS = System.IO.Ports.Parity.None;
        }

        public override bool Update(ref bool isActive, ref string message)
        {
            try
            {
                // Without a central or a USB connector, no connection is attempted and false is
                // returned with message unchanged.
                if (Central != null && Central.UsbConnector!=null)
                {
                    Central.UsbConnector.Connect();
                    if (Central.UsbConnector.IsPortOpen)
                    {
                        bool result = false;
                        // A reply with a Configuration is applied. A reply without one passes its
                        // ErrorMessage to the caller, and a null reply gives false with no
                        // message.
                        var cent = Central.UsbConnector.AskForCentralElements();	
                        if (cent != null)
                        {
                            if (cent.Configuration != null)
                            {
                                AddNewElements(cent.Configuration);
                                result = true;
                            }
                            else
                            {
                                message = cent.ErrorMessage;
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                        
                        // Disconnects once the reply has been handled, whether it succeeded or
                        // not, and returns the result.
                        Central.UsbConnector.Disconnect();
                        return result;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                // On an exception, the connector is disconnected if present, the error is written
                // to file, and false is returned.
                if(Central.UsbConnector != null)
                {
                    Central.UsbConnector.Disconnect();
                }
                LogsTools.AddErrorToFileWithInnerExceptions("CDGUSBConfigurationUpdater ", e);
            }
            return false;
        }
    }
}
