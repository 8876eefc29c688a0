/*
 * Reads the configuration of the panel held in the Siemens field and turns it into new door, area,
 * detector and output objects. Update pulls four XML status replies in the order zones, areas,
 * doors, outputs. Each reply is fetched by a get...FromXml method that holds a lock on the shared
 * Siemens object, raises its sequence number and keeps asking for continuation frames while the
 * panel reports more data. The replies are parsed only when all four are non-empty, and each
 * parsed entry is appended to the inherited NewElements list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Utilities;
using Utilities.StaticClasses;
using System.Management;


namespace Calsavex.NIS.Common
{
    public class SiemensConfigurationUpdater : DeviceConfigurationUpdater
    {
        /// <summary>
        /// Shared device state holding the connection flag, sequence number and panel ids. It is
        /// also the lock object for every exchange.
        /// </summary>
        Siemens Siemens;
        /// <summary>
        /// Send-and-read function supplied by the caller; every frame of an exchange goes through
        /// it.
        /// </summary>
        Func<SiemensFrame, SiemensFrame> sendCommandAndReadUntilResponseIsValid;

        /// <summary>
        /// Read live on each check, so a dropped connection stops the work at the next check.
        /// </summary>
        private bool IsConnected { get { return Siemens.IsConnected; } }

        public SiemensConfigurationUpdater(List<AppObject> newElements, progressReportDel progressReporter, long id, Siemens siemens, Func<SiemensFrame, SiemensFrame> sendCommandAndReadUntilResponseIsValid)
            : base(newElements, progressReporter, id)
        {
            this.Siemens = siemens;
            this.sendCommandAndReadUntilResponseIsValid = sendCommandAndReadUntilResponseIsValid;
        }

        /// <summary>
        /// Returns true only after all four documents are parsed without an exception; isActive and
        /// message are left untouched. Once the connection drops, the remaining fetches are skipped
        /// and their strings stay empty, which makes the method return false.
        /// </summary>
        public override bool Update(ref bool isActive, ref string message)
        {
            string areaState = "";
            string zoneState = "", doorState = "", outputState = "";


            if (IsConnected)
                zoneState = getZoneStateFromXml();

            if (IsConnected)
                areaState = getAreaStateFromXml();

            if (IsConnected)
                doorState = getDoorStateFromXml();


            if (IsConnected)
                outputState = getOutputStateFromXml();

            // All four replies must be non-empty; a single empty reply discards the other three.
            if (areaState != "" && zoneState != "" && doorState != "" && outputState != "")
            {
                try
                {
                    XmlDocument doorsXml = new XmlDocument();
                    doorsXml.LoadXml(doorState);
                    // Doors are parsed first. An ID that is not an integer skips the entry. A
                    // missing ID or ZONE_NAME attribute throws, which the catch below turns into a
                    // logged false.
                    foreach (XmlNode nodeActograf in doorsXml.SelectNodes("/COMMAND_REPLY/DOOR_STATUS/DOOR"))
                    {
                        string address = nodeActograf.Attributes["ID"].Value;
                        string name = nodeActograf.Attributes["ZONE_NAME"].Value;

                        int idSystem = 0;
                        // TryParse leaves idSystem at 0 on failure, but the entry is then skipped
                        // rather than added with 0.
                        if (int.TryParse(address, out idSystem))
                            NewElements.Add(new SiemensDoor(name, DeviceId, idSystem));
                    }

                    XmlDocument areaXml = new XmlDocument();
                    areaXml.LoadXml(areaState);
                    // Areas take their label from NAME rather than ZONE_NAME.
                    foreach (XmlNode nodeActograf in areaXml.SelectNodes("/COMMAND_REPLY/AREA_STATUS/AREA"))
                    {
                        string address = nodeActograf.Attributes["ID"].Value;
                        string name = nodeActograf.Attributes["NAME"].Value;

                        int idSystem = 0;
                        if (int.TryParse(address, out idSystem))
                            NewElements.Add(new SiemensArea(name, DeviceId, idSystem));
                    }

                    XmlDocument zoneXml = new XmlDocument();
                    zoneXml.LoadXml(zoneState);
                    // A zone is added only when both its ID and its AREA parse as integers. AREA
                    // becomes the detector's parent area number.
                    foreach (XmlNode nodeActograf in zoneXml.SelectNodes("/COMMAND_REPLY/ZONE_STATUS/ZONE"))
                    {
                        string address = nodeActograf.Attributes["ID"].Value;
                        string name = nodeActograf.Attributes["ZONE_NAME"].Value;
                        string parentId = nodeActograf.Attributes["AREA"].Value;

                        int idParent = 0;
                        int idSystem = 0;
                        if (int.TryParse(address, out idSystem) && int.TryParse(parentId, out idParent))
                            NewElements.Add(new SiemensDetector(name, DeviceId, idSystem, idParent));
                    }

                    XmlDocument outputXml = new XmlDocument();
                    outputXml.LoadXml(outputState);
                    foreach (XmlNode nodeActograf in outputXml.SelectNodes("/COMMAND_REPLY/OUTPUT_STATUS/OUTPUT"))
                    {
                        string address = nodeActograf.Attributes["ID"].Value;
                        string name = nodeActograf.Attributes["NAME"].Value;

                        int idSystem = 0;
                        // SiemensOutput takes the panel number before DeviceId, the reverse of the
                        // other three constructors.
                        if (int.TryParse(address, out idSystem))
                            NewElements.Add(new SiemensOutput(name, idSystem, DeviceId));
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    // Elements added before the failure stay in NewElements. The exception is only
                    // written to the log file, and the method returns false.
                    LogsTools.AddLogToFile("Siemens configuration: " + ex.ToString());
                }
            }
            return false;
        }

        /// <summary>
        /// Fetches the zone status XML. Under the lock it sends the first zone-status command, then
        /// keeps sending the continuation command while SiemensTool reports more data and the
        /// connection holds. It appends each frame's data section to one buffer. The bytes are
        /// decoded as ASCII, so any byte above 127 becomes '?'.
        /// </summary>
        private string getZoneStateFromXml()
        {
            if (IsConnected)
                lock (Siemens)
                {
                    List<byte> listBytes = new List<byte>();
                    bool hasAdditionalData = false;
                    if (IsConnected)
                    {
                        // Raised under the lock before each send, so exchanges made under this
                        // lock do not reuse a number.
                        Siemens.sequnceNumber++;
                        SiemensFrame xmlFrame = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.xmlCommandZoneStatus(Siemens.sequnceNumber, Siemens.rcdId, Siemens.panelId));
                        hasAdditionalData = SiemensTool.ifXmlHasAdditionalData(xmlFrame);
                        if (xmlFrame != null && xmlFrame != null)
                        {
                            // The slice starts at offset 1 and runs to the end of the data
                            // section, so the first byte of each frame is left out of the XML
                            // text.
                            listBytes.AddRange(xmlFrame.dataSection.SubArray(1, xmlFrame.dataSection.Length - 1));
                        }
                    }

                    // Ends as soon as a reply reports no more data or the connection drops.
                    while (hasAdditionalData && IsConnected)
                    {
                        if (IsConnected)
                        {
                            Siemens.sequnceNumber++;
                            SiemensFrame xmlFrame = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.xmlCommandZoneStatusAdditional(Siemens.sequnceNumber, Siemens.rcdId, Siemens.panelId));
                            hasAdditionalData = SiemensTool.ifXmlHasAdditionalData(xmlFrame);
                            if (xmlFrame != null && xmlFrame != null)
                            {
                                listBytes.AddRange(xmlFrame.dataSection.SubArray(1, xmlFrame.dataSection.Length - 1));
                            }
                        }
                    }


                    // If the connection dropped during the exchange, the bytes gathered so far are
                    // discarded and an empty string is returned. An empty buffer also yields an
                    // empty string.
                    if (IsConnected)
                        return Encoding.ASCII.GetString(listBytes.ToArray());
                }
            return "";
        }

        /// <summary>
        /// Same exchange as the zone fetch, using the area-status command and its continuation.
        /// </summary>
        private string getAreaStateFromXml()
        {
            if (IsConnected)
                lock (Siemens)
                {
                    List<byte> listBytes = new List<byte>();
                    bool hasAdditionalData = false;

                    if (IsConnected)
                    {
                        Siemens.sequnceNumber++;
                        SiemensFrame xmlFrame = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.xmlCommandAreaStatus(Siemens.sequnceNumber, Siemens.rcdId, Siemens.panelId));
                        hasAdditionalData = SiemensTool.ifXmlHasAdditionalData(xmlFrame);
                        if (xmlFrame != null && xmlFrame != null)
                        {
                            listBytes.AddRange(xmlFrame.dataSection.SubArray(1, xmlFrame.dataSection.Length - 1));
                        }
                    }

                    while (hasAdditionalData && IsConnected)
                    {
                        if (IsConnected)
                        {
                            Siemens.sequnceNumber++;
                            SiemensFrame xmlFrame = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.xmlCommandAreaStatusAdditional(Siemens.sequnceNumber, Siemens.rcdId, Siemens.panelId));
                            hasAdditionalData = SiemensTool.ifXmlHasAdditionalData(xmlFrame);
                            if (xmlFrame != null && xmlFrame != null)
                            {
                                listBytes.AddRange(xmlFrame.dataSection.SubArray(1, xmlFrame.dataSection.Length - 1));
                            }
                        }
                    }

                    if (IsConnected)
                        return Encoding.ASCII.GetString(listBytes.ToArray());
                }
            return "";
        }

        /// <summary>
        /// Same exchange, using the door-status commands.
        /// </summary>
        private string getDoorStateFromXml()
        {
            if (IsConnected)
                lock (Siemens)
                {
                    List<byte> listBytes = new List<byte>();
                    bool hasAdditionalData = false;
                    if (IsConnected)
                    {
                        Siemens.sequnceNumber++;
                        SiemensFrame xmlFrame = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.xmlCommandDoorStatus(Siemens.sequnceNumber, Siemens.rcdId, Siemens.panelId));
                        hasAdditionalData = SiemensTool.ifXmlHasAdditionalData(xmlFrame);
                        if (xmlFrame != null && xmlFrame != null)
                        {
                            listBytes.AddRange(xmlFrame.dataSection.SubArray(1, xmlFrame.dataSection.Length - 1));
                        }
                    }

                    while (hasAdditionalData && IsConnected)
                    {
                        if (IsConnected)
                        {
                            Siemens.sequnceNumber++;
                            SiemensFrame xmlFrame = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.xmlCommandDoorStatusAdditional(Siemens.sequnceNumber, Siemens.rcdId, Siemens.panelId));
                            hasAdditionalData = SiemensTool.ifXmlHasAdditionalData(xmlFrame);
                            if (xmlFrame != null && xmlFrame != null)
                            {
                                listBytes.AddRange(xmlFrame.dataSection.SubArray(1, xmlFrame.dataSection.Length - 1));
                            }
                        }
                    }
                    if (IsConnected)
                        return Encoding.ASCII.GetString(listBytes.ToArray());
                }
            return "";
        }

        /// <summary>
        /// Same exchange, using the output-status commands.
        /// </summary>
        private string getOutputStateFromXml()
        {
            if (IsConnected)
                lock (Siemens)
                {
                    List<byte> listBytes = new List<byte>();
                    bool hasAdditionalData = false;
                    if (IsConnected)
                    {
                        Siemens.sequnceNumber++;
                        SiemensFrame xmlFrame = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.xmlCommandOutputStatus(Siemens.sequnceNumber, Siemens.rcdId, Siemens.panelId));
                        hasAdditionalData = SiemensTool.ifXmlHasAdditionalData(xmlFrame);
                        if (xmlFrame != null && xmlFrame != null)
                        {
                            listBytes.AddRange(xmlFrame.dataSection.SubArray(1, xmlFrame.dataSection.Length - 1));
                        }
                    }

                    while (hasAdditionalData && IsConnected)
                    {
                        if (IsConnected)
                        {
                            Siemens.sequnceNumber++;
                            SiemensFrame xmlFrame = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.xmlCommandOutputStatusAdditional(Siemens.sequnceNumber, Siemens.rcdId, Siemens.panelId));
                            hasAdditionalData = SiemensTool.ifXmlHasAdditionalData(xmlFrame);
                            if (xmlFrame != null && xmlFrame != null)
                            {
                                listBytes.AddRange(xmlFrame.dataSection.SubArray(1, xmlFrame.dataSection.Length - 1));
                            }
                        }
                    }

                    if (IsConnected)
                        return Encoding.ASCII.GetString(listBytes.ToArray());
                }
            return "";
        }
    }
}
