/*
 * Drives an intrusion and access-control panel that opens a TCP connection to this process.
 * ForceConnect listens on the configured port, accepts the panel, answers its establishment frame
 * and starts a background thread. That thread polls zone, output, group, door and panel status for
 * as long as the device stays connected. Every exchange goes through
 * sendCommandAndReadUntilResponseIsValid, which writes one frame and reads until the matching
 * reply arrives, acknowledging and processing any event frames that come in meanwhile. The polling
 * thread and the public arm, isolate, inhibit, door, output and PIN commands share one stream and
 * one running sequnceNumber, so each exchange runs under lock(this). Replies become element states
 * and logs through the Kernel singleton, and user names read from the panel are merged into the
 * Persons store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Calsavex.NIS.Common;
using System.Runtime.Serialization;
using System.IO;
using System.Xml;
using System.Text;
using System.Xaml;
using Utilities.StaticClasses;
using System.Threading;
using System.Web;
using Translation;
using System.Threading.Tasks;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Device object for one panel. It holds the connection settings that are serialized with the
    /// configuration, and the live socket objects, which are not. The elements it drives
    /// (detectors, areas, doors, outputs) are looked up on each use through the AppObjects
    /// singleton by this device's Id, so no element list is cached between calls; a change to the
    /// element tree is seen on the next lookup.
    /// </summary>
    [Serializable]
    public class Siemens: CommonSystem, IPermission, IUpdateConfiguration, IAlarmSystem
    {
        /// <summary>
        /// Ties this device type to LicenseOption.Siemens.
        /// </summary>
        public override LicenseOption getLicenseOption() => LicenseOption.Siemens;

        #region properties
        /// <summary>
        /// Stream of the accepted panel connection; every read and write goes through it.
        /// NonSerialized and IgnoreDataMember keep it out of persisted data, so it is null until
        /// ForceConnect accepts a client.
        /// </summary>
        [NonSerialized][IgnoreDataMember]
        private NetworkStream networkStream;

        /// <summary>
        /// Listener that waits for the panel to connect. Each ForceConnect creates a new one, and
        /// it is stopped by Disconnect or by a failed connect attempt.
        /// </summary>
        [NonSerialized][IgnoreDataMember]
        private TcpListener tcpListener;

        /// <summary>
        /// Client accepted from tcpListener; networkStream is taken from it.
        /// </summary>
        [NonSerialized][IgnoreDataMember]
        private TcpClient client;

        /// <summary>
        /// Running frame counter for the live session. ForceConnect seeds it from the panel's
        /// establishment frame, and it is raised by one before each frame this class sends,
        /// including the acknowledgements written in sendCommandAndReadUntilResponseIsValid.
        /// XmlIgnore keeps it out of the saved configuration, because a stored value would mean
        /// nothing for a new session.
        /// </summary>
        [XmlIgnore]
        public uint sequnceNumber { get; set; }

        /// <summary>
        /// Panel id placed in every outgoing frame. It must also match in the establishment frame
        /// checked by SiemensTool.ifFrameIsTcpEstablishment.
        /// </summary>
        public uint panelId { get; set; }

        /// <summary>
        /// Passed together with panelId to every SiemensProtocol builder and to the establishment
        /// check; set from the constructor's sourceId argument.
        /// </summary>
        public uint rcdId { get; set; }

        /// <summary>
        /// TCP port the listener binds on all local addresses. The panel connects to it, not the
        /// other way round.
        /// </summary>
        public int port { get; set; }

        /// <summary>
        /// Length handed to SiemensProtocol.setUserCode when setUserPin writes a user's code to the
        /// panel.
        /// </summary>
        public int passwordLenght { get; set; }

        /// <summary>
        /// Adds damage and sabotage, which processPanelStatus sets on the device itself, to the
        /// states inherited from the base class.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates => new List<State> { State.damage, State.sabotage }.Concat(base.PossibleStates);
        #endregion properties

        #region Constructors

        /// <summary>
        /// Lets ForceConnect write only one cannot-connect log per run of failed attempts. A
        /// failure sets it to false and a successful connection sets it back to true, so the next
        /// failure after a good session is logged again.
        /// </summary>
        private bool firstTimeConnectionError = true;
        /// <summary>
        /// States a zone status reply can set on a detector. processZoneState clears every entry
        /// here other than the state just reported, so a state must be listed here to be reset when
        /// the panel stops reporting it.
        /// </summary>
        private State[] zoneState = new State[] { State.isolate, State.inhibit, State.soak, State.offline, State.alarm, State.masked, State.open, State.sabotage, State.damage, State.dcsub };
        /// <summary>
        /// Arm states of an area. processGroupState sets the reported one and clears the others,
        /// both on the area and on the flagged detectors of its partition.
        /// </summary>
        private State[] groupState = new State[] { State.armed, State.partSetA, State.partSetB };
        /// <summary>
        /// States taken from a door's status field (the dps value in processDoorState). On each
        /// poll, entries other than the reported dps and drs values are cleared.
        /// </summary>
        private State[] doorStatusArray = new State[] { State.Unblocked, State.Blocked, State.openToLong, State.open, State.alarm, State.sabotage, State.offline };
        /// <summary>
        /// States taken from a door's zone field (the drs value in processDoorState). They are
        /// cleared the same way, except a state equal to the reported drs or dps value.
        /// </summary>
        private State[] doorZoneStateArray = new State[] { State.sabotage, State.offline, State.closed, State.dcsub };


        /// <summary>
        /// Builds a configured device. sourceId is stored as rcdId and passwordLength as
        /// passwordLenght; name goes to the base class.
        /// </summary>
        public Siemens(string name, int port, uint panelId, uint sourceId, int passwordLength) : base(name)
        {
            this.port = port;
            this.panelId = panelId;
            this.rcdId = sourceId;
            this.passwordLenght = passwordLength;
        }

        /// <summary>
        /// Leaves port, panelId, rcdId and passwordLenght at zero, so they must be set before
        /// ForceConnect can reach a panel.
        /// </summary>
        public Siemens() { }
        #endregion constructors

        #region methods

        /// <summary>
        /// Waits for the panel to connect and performs the session handshake. Returns true only
        /// when the first frame received is a valid establishment frame for this panelId and rcdId
        /// and the reply to it was written. On success it also marks elements connected, reads user
        /// names and starts the polling thread. On failure it stops the listener and logs the
        /// reason once per failure streak. All exceptions are caught and turned into the logged
        /// error text, so callers only see the boolean.
        /// </summary>
        protected override bool ForceConnect()
        {
            // Set once Start has succeeded, so the cleanup below only stops a listener that is
            // actually running.
            bool isInitializing = false;
            string errorDescription = "";
            bool isConnected = false;
            try
            {              
                bool IsPending = false;
                // IPAddress.Any lets the panel connect through any local interface.
                tcpListener = new TcpListener(IPAddress.Any, port);
                tcpListener.Start();
                isInitializing = true;
                // Checks Pending once a second, 15 times. The attempt therefore gives up after
                // about 15 seconds instead of blocking forever in AcceptTcpClient when no panel is
                // calling.
                for (int i=0; i < 15; i++)
                {
                    if (tcpListener.Pending())
                    {
                        IsPending = true;
                        break;
                    }
                    Thread.Sleep(1000);
                }
                if (IsPending)
                {
                    // Pending was seen as true, so AcceptTcpClient has a connection waiting and
                    // returns without a long block.
                    client = tcpListener.AcceptTcpClient();
                    networkStream = client.GetStream();
                    //set timeout
                    networkStream.ReadTimeout = 230;
                    // With 230 ms limits, a silent panel makes readByte give up quickly and return
                    // -1. sendCommandAndReadUntilResponseIsValid counts those empty reads to
                    // decide that the link is lost, so raising these values lengthens that
                    // detection time.
                    networkStream.WriteTimeout = 230;

                    // The panel speaks first. The first frame after accept must be its
                    // establishment frame; anything else, or nothing, fails the attempt with the
                    // communication error text.
                    var r = readPacket();
                    if (SiemensTool.ifFrameIsTcpEstablishment(r, panelId, rcdId))
                    {
                        // Adopts the panel's sequence number, so the frames numbered next by this
                        // class continue from it.
                        sequnceNumber = r.sequnceNumber;
                        // respondOnTcpEstablishment builds the answer from the received frame.
                        // write returns false on a null frame or any stream exception, which leads
                        // to the communication fail text.
                        if (write(SiemensProtocol.respondOnTcpEstablishment(r)))
                        {
                            isConnected = true;
                            firstTimeConnectionError = true;
                            // The order matters. Elements are marked connected, then user names
                            // are read over the new link, then active flags are cleared so that
                            // the first poll decides which elements the panel actually reports.
                            AddLogAndSetDeviceState(LogType.deviceConnected);
                            SetAllChildren(true);
                            // This checks the inherited IsConnected property, not the local
                            // isConnected flag set above, so the user read depends on the state
                            // the base class holds at this point.
                            if(IsConnected)
                            getUserNamesAndProcessFromByteArray();
                            setAllChildrenNotActive();
                            // askingForState runs on its own thread and loops until IsConnected
                            // turns false; nothing here keeps a reference to it or waits for it.
                            Thread polling = new Thread(askingForState);
                            polling.Start();
                        }
                        else
                            errorDescription = dictionary.Instance["Communication fail"];
                    }
                    else
                        errorDescription = dictionary.Instance["Communication error"];
                }
                else
                {
                    // No connection was pending within the 15 polls.
                    isConnected = false;
                    errorDescription = dictionary.Instance["Communication fail"];
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example a SocketException from binding a port that is already
                // in use, becomes the error text logged below.
                errorDescription = ex.ToString();
            }
            try
            {
                // Only a failed attempt whose listener was started stops it. After a success the
                // listener stays running until Disconnect.
                if (!isConnected & isInitializing)
                    tcpListener.Stop();
            }
            catch (Exception ex)
            {
                errorDescription = ex.ToString();
            }
            // The log is written only for the first failure since the last success. Later retries
            // fail silently until a connection succeeds again.
            if (!isConnected && firstTimeConnectionError)
            {
                // The two known translated texts are logged as they are. Any other text is an
                // exception dump and gets the translated word for error and a colon in front of
                // it.
                if (errorDescription != dictionary.Instance["Communication fail"] && errorDescription != dictionary.Instance["Communication error"])
                {
                    errorDescription = dictionary.Instance["Error"] + ": " + errorDescription;
                }
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.cannotConnectToDevice, this, this.Name, errorDescription, DateTime.Now, true));
                firstTimeConnectionError = false;
            }
            return isConnected;
        }

        /// <summary>
        /// Returns the stored persons that are SiemensPersonel entries bound to this device by
        /// deviceId. The list is a new copy, so removing from it does not change the Persons store.
        /// </summary>
        public List<SiemensPersonel> GetSiemensPersonel() => SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Where(xx => xx is SiemensPersonel && (xx as SiemensPersonel).deviceId == Id).Select(xx => xx as SiemensPersonel).ToList<SiemensPersonel>();


        /// <summary>
        /// Re-reads all user names from the panel and syncs the Persons store. Returns false when
        /// not connected, or when the link dropped before the read finished.
        /// </summary>
        public bool updateAllUser()
        {
            if (IsConnected)
                return getUserNamesAndProcessFromByteArray();
            return false;
        }

        /// <summary>
        /// Sends the raw bytes of a frame. Returns false for a null frame or if the stream write
        /// throws, and no exception escapes. Callers treat false as a failed exchange.
        /// </summary>
        private bool write(SiemensFrame response)
        {
            if (response != null)
            {
                try
                {
                    byte[] toWrite = response.responseFrame;
                    networkStream.Write(toWrite, 0, toWrite.Length);
                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }
        /**
         * Funkce nacte jednu byte co nejrychleji proto vraci byte jako int protoze -1 v int je null
         */
        private int readByte()
        {
            // Reads one byte within ReadTimeout. NetworkStream.ReadByte yields 0 to 255, or -1 at
            // end of stream. A timeout, a stream that cannot read, or any other exception is also
            // mapped to -1, so callers only test for -1 and never see an exception from here.
            try
            {
                if (networkStream.CanRead)
                {
                    return networkStream.ReadByte();
                }
            }
            catch (TimeoutException) { } catch (IOException) { } catch (Exception) { }
            return -1;
        }
        /**
          * posle postupne data do arraye a den je-li vse ok da true, pak je potreba zkopirovat tento array zas tam kde je potřeba!!!!!!
          */
        private bool readNumberOfBytes(ref byte[] data)
        {
            // Fills data in place, byte by byte, and stops at the first -1. Returns true only when
            // every slot was filled. Example: for a 4-byte array whose third read fails, i ends at
            // 3 and the result is false, while the first two slots keep their bytes. A zero-length
            // array reads nothing and returns true, so an empty data section is accepted.
            int i = 0;
            int received = 0;
            bool isFinished = false;
            for (; i < data.Length && received != -1; i++)
            {
                received = readByte();
                if (received != -1)
                    data[i] = (byte)received;
            }
            if (received != -1 && i == data.Length)
                isFinished = true;
            return isFinished;
        }

        /// <summary>
        /// Reads one whole frame field by field. It returns null as soon as a field comes up short
        /// or a header check fails. Bytes already taken from the stream stay taken, so after a null
        /// the next call starts wherever the stream now is.
        /// </summary>
        private SiemensFrame readPacket()
        {
            // The first two bytes are read and then dropped; they are not part of the header
            // stored in the SiemensFrame.
            byte[] data = new byte[2];
            if (readNumberOfBytes(ref data))
            {
                // SiemensTool checks the next three header bytes one at a time. A -1 from a failed
                // read is passed to the check unchanged.
                int firstByte = readByte();
                if (SiemensTool.ifFirstByteOfHeader(firstByte))
                {
                    int protocol = readByte();
                    if (SiemensTool.ifProtocolIsSecond(protocol))
                    {
                        int thirdByte = readByte();
                        if (SiemensTool.ifThirdByteIsZero(thirdByte))
                        {
                            // Three 4-byte blocks follow in a row; the middle one is kept under
                            // the sequence-number name.
                            byte[] data4 = new byte[4];
                            if (readNumberOfBytes(ref data4))
                            {
                                byte[] dataSequenceNb = new byte[4];
                                if (readNumberOfBytes(ref dataSequenceNb))
                                {
                                    byte[] data2 = new byte[4];
                                    if (readNumberOfBytes(ref data2))
                                    {
                                        int data3 = readByte();
                                        if (data3 != -1)
                                        {
                                            int command = readByte();
                                            if (command != -1)
                                            {
                                                byte[] data5 = new byte[2];
                                                if (readNumberOfBytes(ref data5))
                                                {
                                                    byte[] dataSectionLength = new byte[2];
                                                    if (readNumberOfBytes(ref dataSectionLength))
                                                    {
                                                        // The last two header bytes give the data section
                                                        // length, decoded by SiemensTool.TwoOctetLeToInt.
                                                        // That many bytes are then read as the data section;
                                                        // zero is allowed and yields an empty section.
                                                        int messageLength = SiemensTool.TwoOctetLeToInt(dataSectionLength);
                                                        if (messageLength <= 0xffff)
                                                        {
                                                            byte[] messageData = new byte[messageLength];
                                                            if (readNumberOfBytes(ref messageData))
                                                            {
                                                                // The stored header is 21 bytes: the three checked
                                                                // bytes, the three 4-byte blocks, the two single
                                                                // bytes and the two 2-byte fields. The data section
                                                                // is passed separately.
                                                                return new SiemensFrame(new byte[] { (byte)firstByte, (byte)protocol, (byte)thirdByte }.Concat(data4.Concat(dataSequenceNb.Concat(data2.Concat(new byte[] { (byte)data3, (byte)command }.Concat(data5.Concat(dataSectionLength))))))
                                                                    .ToArray(), messageData);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Logs the disconnect and turns off the connected state of all child elements, then stops
        /// the listener and hands over to the base class. SetAllChildren(false) also clears
        /// isActiveElement on panel elements, so every child reads as disconnected.
        /// </summary>
        public override bool Disconnect()
        {
            AddLogAndSetDeviceState(LogType.deviceDisconnected);
            SetAllChildren(false);
            if (tcpListener != null)
                tcpListener.Stop();
            return base.Disconnect();
        }

        /// <summary>
        /// Frame builders follow. Each raises sequnceNumber first and puts the new value into the
        /// frame, so the counter always holds the last number used. They change shared state, so
        /// callers invoke them inside lock(this).
        /// </summary>
        private SiemensFrame getZoneStatus()
        {
            sequnceNumber++;
            return SiemensProtocol.getZoneStatus(sequnceNumber, rcdId, panelId);
        }

        /// <summary>
        /// x is the zone number the listing starts from. The paged reader passes 1 first, then the
        /// last number seen plus one.
        /// </summary>
        private SiemensFrame getZoneStatusFrom(ushort x)
        {
            sequnceNumber++;
            return SiemensProtocol.getZoneStatusOverTheNumber(sequnceNumber, rcdId, panelId, x);
        }

        /// <summary>
        /// Same paging as getZoneStatusFrom, applied to the user name list.
        /// </summary>
        private SiemensFrame getUserNamesFrom(ushort x)
        {
            sequnceNumber++;
            return SiemensProtocol.getUserNamesOverTheNumber(sequnceNumber, rcdId, panelId, x);
        }

        /// <summary>
        /// Requests all outputs in one frame; processOutputState reads the reply by output number.
        /// </summary>
        private SiemensFrame getOutputStatus()
        {
            sequnceNumber++;
            return SiemensProtocol.getOutputStatus(sequnceNumber, rcdId, panelId);
        }

        private SiemensFrame getDoorStatus()
        {
            sequnceNumber++;
            return SiemensProtocol.getDoorStatus(sequnceNumber, rcdId, panelId);
        }

        /// <summary>
        /// Group status here is built by SiemensProtocol.getAreaStatus; the paged form used by
        /// polling is getGroupStatusFrom.
        /// </summary>
        private SiemensFrame getGroupStatus()
        {
            sequnceNumber++;
            return SiemensProtocol.getAreaStatus(sequnceNumber, rcdId, panelId);
        }

        private SiemensFrame getGroupStatusFrom(ushort x)
        {
            sequnceNumber++;
            return SiemensProtocol.getGroupStatusOverTheNumber(sequnceNumber, rcdId, panelId, x);
        }

        private SiemensFrame getDoorStatusFrom(ushort x)
        {
            sequnceNumber++;
            return SiemensProtocol.getDoorStatusOverTheNumber(sequnceNumber, rcdId, panelId, x);
        }

        /// <summary>
        /// Panel-wide status, read at the end of every polling round.
        /// </summary>
        private SiemensFrame getPanelStatus()
        {
            sequnceNumber++;
            return SiemensProtocol.getPanelStatus(sequnceNumber, rcdId, panelId);
        }

        /// <summary>
        /// Builds the XML command-info request with the next sequence number.
        /// </summary>
        private SiemensFrame getXmlCommandInfo()
        {
            sequnceNumber++;
            return SiemensProtocol.xmlCommandInfo(sequnceNumber, rcdId, panelId);
        }

        /// <summary>
        /// Body of the polling thread started by ForceConnect. Each round first clears
        /// isActiveElement on all panel elements, and each reader then marks the elements the panel
        /// reports. SetAllChildren(true) sets connected from those flags, so an element missing
        /// from every reply in a round shows as not connected. Each step rechecks IsConnected,
        /// because a failed exchange calls Disconnect and the rest of the round must then be
        /// skipped. There is no pause between rounds; the pace comes from the panel's reply times.
        /// </summary>
        private void askingForState()
        {
            while (IsConnected)
            {
                SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);

                #region Answer
                // Clearing here, before the readers run, is what lets an element that disappears
                // from the panel drop to not connected at the end of this round.
                setAllChildrenNotActive();
                if (IsConnected)
                    getZoneStateAndProcessFromByteArray();

                if (IsConnected)
                    getOutputStateAndProcessFromCommand();

                if (IsConnected)
                    getGroupStateAndProcessFromByteArray();

                if (IsConnected)
                    getDoorStateAndProcessFromByteArray();

                // Done after all four readers so every element they reported is already marked
                // active.
                if (IsConnected)
                    SetAllChildren(true);
                #endregion Answer

                // Panel status takes the lock here. The paged readers take it per page inside
                // their own loops, so command methods from other threads can run between pages.
                if (IsConnected) //Panel Status Request
                {
                    SiemensFrame responseFrame = null;
                    lock (this)
                    {
                        responseFrame = sendCommandAndReadUntilResponseIsValid(getPanelStatus());
                    }
                    if (responseFrame != null)
                    {
                        processPanelStatus(responseFrame);
                    }
                }
            }
        }

        /// <summary>
        /// Resets isActiveElement on every child that is an ISiemensElement, so the next status
        /// reads decide it afresh. Other children are left alone.
        /// </summary>
        private void setAllChildrenNotActive()
        {
            foreach (var item in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id))
            {
                if (item is ISiemensElement && (item as ISiemensElement).isActiveElement)
                    (item as ISiemensElement).isActiveElement = false;
            }
        }

        /// <summary>
        /// Sets the connected state of each child. Panel elements (ISiemensElement) follow their
        /// own isActiveElement, which condition false forces off first; any other child simply
        /// follows condition. Example: with condition true, a detector that no reply marked active
        /// gets connected 0, while a child that is not an ISiemensElement gets 1.
        /// </summary>
        protected override void SetAllChildren(bool condition)
        {
            foreach (var item in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id))
            {
                if (item is ISiemensElement)
                {
                    if (!condition)
                    {
                        (item as ISiemensElement).isActiveElement = false;
                    }
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(item, State.connected, Tools.BoolToInt((item as ISiemensElement).isActiveElement));
                }
                else
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(item, State.connected, Tools.BoolToInt(condition));
            }
        }

        /// <summary>
        /// Writes a person's code to the panel under the person's panel number. Returns 0 when the
        /// answer is judged positive and 1 otherwise. Returns 2 when the device is not connected,
        /// either before the lock or after waiting for it.
        /// </summary>
        public int setUserPin(SiemensPersonel siemensPerson)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        // Raised by hand because setUserCode takes the number directly rather than
                        // through one of the builders above.
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.setUserCode(sequnceNumber, rcdId, panelId, siemensPerson.number, siemensPerson.code, passwordLenght))))
                            return 0;
                        return 1;
                    }
                }
            }
            return 2; //not conected
        }

        /// <summary>
        /// Reads the door status as XML, which the panel may split over several replies. The first
        /// request asks for the status, and as long as SiemensTool.ifXmlHasAdditionalData reports
        /// more, follow-up requests fetch the next parts. The lock is held for the whole exchange
        /// so no other frame interleaves with the parts.
        /// </summary>
        private void getDoorStateAndProcessFromXml()
        {
            if (IsConnected)
            {
                lock (this)
                {
                    List<byte> stateStringBuilder = new List<byte>();
                    bool additionalData = false;
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        SiemensFrame doorStatus = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.xmlCommandDoorStatus(sequnceNumber, rcdId, panelId));
                        additionalData = SiemensTool.ifXmlHasAdditionalData(doorStatus);
                        if (doorStatus != null)
                        {
                            // The first byte of each data section is left out before the bytes are
                            // joined; only the rest is XML text.
                            stateStringBuilder.AddRange(doorStatus.dataSection.SubArray(1, doorStatus.dataSection.Length - 1));
                        }
                    }
                    while (additionalData)
                    {
                        if (IsConnected)
                        {
                            sequnceNumber++;
                            SiemensFrame zoneStatus = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.xmlCommandDoorStatusAdditional(sequnceNumber, rcdId, panelId));
                            additionalData = SiemensTool.ifXmlHasAdditionalData(zoneStatus);
                            if (zoneStatus != null)
                            {
                                stateStringBuilder.AddRange(zoneStatus.dataSection.SubArray(1, zoneStatus.dataSection.Length - 1));
                            }
                        }
                    }
                    if (IsConnected)
                    {
                        // The joined parts are decoded as ASCII and parsed. XmlResolver is null,
                        // so the parser does not fetch any external resource the document refers
                        // to.
                        string state = Encoding.ASCII.GetString(stateStringBuilder.ToArray());
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(state);
                        // Each DOOR element under COMMAND_REPLY/DOOR_STATUS carries its data as
                        // attributes: ID, DPS_INPUT, DRS_INPUT, STATUS and ZONE.
                        XmlNodeList doorStatusList = doc.SelectNodes("/COMMAND_REPLY/DOOR_STATUS/DOOR");

                        foreach (XmlNode node in doorStatusList)
                        {
                            string doorId = node.Attributes["ID"].Value;
                            string dps = node.Attributes["DPS_INPUT"].Value;
                            string drs = node.Attributes["DRS_INPUT"].Value;
                            string doorStatus = node.Attributes["STATUS"].Value;
                            string zoneId = node.Attributes["ZONE"].Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same multi-part XML read as getDoorStateAndProcessFromXml, using the zone status
        /// commands; the lock again spans all parts.
        /// </summary>
        private void getZoneStateAndProcessFromXml()
        {
            if (IsConnected)
            {
                lock (this)
                {
                    List<byte> stateStringBuilder = new List<byte>();
                    bool additionalData = false;
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        SiemensFrame zoneStatus = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.xmlCommandZoneStatus(sequnceNumber, rcdId, panelId));
                        additionalData = SiemensTool.ifXmlHasAdditionalData(zoneStatus);
                        if (zoneStatus != null)
                        {
                            // As for doors, the first byte of each part is left out before
                            // joining.
                            stateStringBuilder.AddRange(zoneStatus.dataSection.SubArray(1, zoneStatus.dataSection.Length - 1));
                        }
                    }
                    while (additionalData)
                    {
                        if (IsConnected)
                        {
                            sequnceNumber++;
                            SiemensFrame zoneStatus = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.xmlCommandZoneStatusAdditional(sequnceNumber, rcdId, panelId));
                            additionalData = SiemensTool.ifXmlHasAdditionalData(zoneStatus);
                            if (zoneStatus != null)
                            {
                                stateStringBuilder.AddRange(zoneStatus.dataSection.SubArray(1, zoneStatus.dataSection.Length - 1));
                            }
                        }
                    }
                    if (IsConnected)
                    {
                        string state = Encoding.ASCII.GetString(stateStringBuilder.ToArray());
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(state);
                    }
                }
            }
        }

        /// <summary>
        /// Pages through the user list, then makes the Persons store match it. The last user number
        /// of each reply plus one starts the next request: a page listing users 1 to 20 leads to a
        /// request from 21. The loop ends when a reply has no additional-data flag or the link
        /// drops. Returns true only when the whole read ended with the link up.
        /// </summary>
        private bool getUserNamesAndProcessFromByteArray()
        {
            List<SiemensPersonel> siemensPersonsAtPanel = new List<SiemensPersonel>();
            ushort currentHighestNumberOnPanel = 1;
            bool hasAdditionalPacket = false;
            do
            {
                if (IsConnected) {
                    SiemensFrame responseFrame = null; 
                    // The lock is held per page, not for the whole read, so commands from other
                    // threads can run between pages.
                    lock (this)
                    
                    {
                        if (IsConnected)
                            responseFrame = sendCommandAndReadUntilResponseIsValid(getUserNamesFrom(currentHighestNumberOnPanel));
                    }
                    if (responseFrame != null)
                    {
                        // processUserNames returns the number of the last record. If that number
                        // does not parse, it returns 0 and the next request starts from 1 again.
                        // The ushort cast wraps, so a last number of 65535 gives a next request
                        // from 0.
                        currentHighestNumberOnPanel = (ushort)(processUserNames(responseFrame, siemensPersonsAtPanel) + 1);
                    }
                    hasAdditionalPacket = SiemensTool.ifFrameHasAdditionalData(responseFrame);
                }
            } while (hasAdditionalPacket && IsConnected);
            // The store changes only if the read ended with the link up; a read cut short leaves
            // it untouched, so a partial list never removes users.
            if (IsConnected)
            {
                foreach (var person in siemensPersonsAtPanel)
                {
                    // Adds panel users that the store does not yet hold, matched by Id. Users that
                    // processUserNames found in the store are already there and are skipped.
                    if (!SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Any(x => x is SiemensPersonel && x.Id == person.Id))
                    {
                        SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Add(person);
                    }
                }
                // Removes this device's stored users that the panel no longer lists. The removal
                // matches by Id over the whole store, not only over this device's entries.
                foreach (var siemensPerson in GetSiemensPersonel())
                {
                    if (!siemensPersonsAtPanel.Any(x => x.Id == siemensPerson.Id))
                    {
                        SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.RemoveAll(x => x != null && x.Id == siemensPerson.Id);
                    }
                }
                // Saved once, after both the add and the remove pass.
                SingletonBase<Persons, ManagerLoader<Persons>>.Instance.Save();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pages through zone status the same way as the user read, from zone 1 upward. Every reply
        /// goes to processZoneState with one element list fetched before the loop, so elements
        /// added during the read are not seen until the next round.
        /// </summary>
        private void getZoneStateAndProcessFromByteArray()
        {
            List<AppObject> elements = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);
            ushort currentHighestNumberOnPanel = 1;
            bool hasAdditionalData = false;
            do
            {
                if (IsConnected) {
                    SiemensFrame responseFrame = null;
                    lock (this)
                    {
                        if (IsConnected)
                            responseFrame = sendCommandAndReadUntilResponseIsValid(getZoneStatusFrom(currentHighestNumberOnPanel));
                    }
                    if (responseFrame != null)
                    {
                        // The next page starts after the last zone number in this reply; a last
                        // number that does not parse restarts at 1.
                        currentHighestNumberOnPanel = (ushort)(processZoneState(responseFrame, elements) + 1);
                    }
                    hasAdditionalData = SiemensTool.ifFrameHasAdditionalData(responseFrame);
                }
            } while (hasAdditionalData && IsConnected);
        }

        /// <summary>
        /// Output status comes in a single reply, so there is no paging.
        /// </summary>
        private void getOutputStateAndProcessFromCommand()
        {
            List<AppObject> elements = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);
            if (IsConnected)
            {
                SiemensFrame responseFrame = null;
                lock (this)
                {
                    responseFrame = sendCommandAndReadUntilResponseIsValid(getOutputStatus());
                }
                if (responseFrame != null)
                {
                    processOutputState(responseFrame, elements);
                }
            }
        }

        /// <summary>
        /// Pages through area status from area 1 upward, same scheme as the zone read, feeding
        /// processGroupState.
        /// </summary>
        private void getGroupStateAndProcessFromByteArray()
        {
            List<AppObject> elements = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);
            ushort currentHighestNumberOnPanel = 1;
            bool hasAdditionalData = false;
            do
            {
                if (IsConnected) {
                    SiemensFrame responseFrame = null;
                    lock (this)
                    {
                        if (IsConnected)
                            responseFrame = sendCommandAndReadUntilResponseIsValid(getGroupStatusFrom(currentHighestNumberOnPanel));
                    }
                    if (responseFrame != null)
                    {
                        currentHighestNumberOnPanel = (ushort)(processGroupState(responseFrame, elements) + 1);
                    }
                    hasAdditionalData = SiemensTool.ifFrameHasAdditionalData(responseFrame);
                }
            } while (hasAdditionalData && IsConnected);
        }

        /// <summary>
        /// Pages through door status from door 1 upward, same scheme, feeding processDoorState.
        /// </summary>
        private void getDoorStateAndProcessFromByteArray()
        {
            List<AppObject> elements = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);
            ushort currentHighestNumberOnPanel = 1;
            bool hasAdditionalData = false;
            do
            {
                if (IsConnected) {
                    SiemensFrame responseFrame = null;
                    lock (this)
                    {
                        if (IsConnected)
                            responseFrame = sendCommandAndReadUntilResponseIsValid(getDoorStatusFrom(currentHighestNumberOnPanel));
                    }
                    if (responseFrame != null)
                    {
                        currentHighestNumberOnPanel = (ushort)(processDoorState(responseFrame, elements) + 1);
                    }
                    hasAdditionalData = SiemensTool.ifFrameHasAdditionalData(responseFrame);
                }
            } while (hasAdditionalData && IsConnected);
        }

        /// <summary>
        /// Writes msg and reads frames until one answers it. Every frame received is offered an
        /// acknowledgement, and event frames are processed on the way, so this is also where
        /// unsolicited panel events get handled. Returns the answering frame. When the write fails
        /// or the panel stays silent too long, it calls Disconnect and returns null. Callers must
        /// hold lock(this), since the stream and sequnceNumber are shared.
        /// </summary>
        private SiemensFrame sendCommandAndReadUntilResponseIsValid(SiemensFrame msg)
        {
            bool isTrue = false;
            if (write(msg))
            {
                SiemensFrame siemensFrame = null;
                // Counts consecutive empty reads; any frame resets it to 0.
                uint pomendator = 0;
                do
                {
                    siemensFrame = readPacket();
                    if (siemensFrame != null)
                    {
                        pomendator = 0;
                    }
                    else
                        pomendator++;
                    if (siemensFrame != null)
                    {
                        // Each incoming frame gets an acknowledgement numbered sequnceNumber + 1.
                        // When SiemensProtocol returns one, the counter is raised to match before
                        // the acknowledgement is written.
                        SiemensFrame writeThis = SiemensProtocol.responseOnMsgWithSeq(siemensFrame, sequnceNumber + 1);

                        // isTrue becomes true when this frame answers msg. Other frames are
                        // acknowledged and the loop keeps reading, so a steady stream of unrelated
                        // frames keeps the wait going.
                        isTrue = SiemensTool.ifFrameIsRespondOnCommand(siemensFrame, msg);

                        if (writeThis != null)
                        {
                            // Events are processed here while a command waits for its reply; the
                            // polling thread's constant requests keep this path reading.
                            if (SiemensTool.ifFrameIsEvent(siemensFrame))
                            {
                                SiemensEvent currentEvent = new SiemensEvent(siemensFrame.dataSection);
                                if (currentEvent != null)
                                    processEvent(currentEvent);
                            }
                            sequnceNumber++;
                            write(writeThis);
                        }
                    }
                    // Eight empty reads in a row end the wait. With the 230 ms read timeout, that
                    // is about 1.8 s of silence from the panel.
                    if (siemensFrame == null && pomendator >= 8)
                        break;
                } while (!isTrue);
                if (isTrue)
                    return siemensFrame;
            }
            // Both a failed write and a missing reply disconnect the device, so callers get null
            // after Disconnect has already run.
            if (!isTrue)
                Disconnect();
            return null;
        }

        /// <summary>
        /// Dispatches orders: armAll, disarmAll and clearAlarm map to the matching methods below,
        /// and any other kind is ignored.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            switch (order.Kind)
            {
                case OrderKind.armAll:
                    ArmAllPartitions();
                    break;
                case OrderKind.disarmAll:
                    DisarmAllPartitions();
                    break;
                case OrderKind.clearAlarm:
                    ClearAlarm();
                    break;
            }
        }

        /// <summary>
        /// Only clearAlarm is offered as an order for this device, though DoCommand also dispatches
        /// armAll and disarmAll when such orders reach it.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders => new List<Order> { new Order(OrderKind.clearAlarm) };

        /// <summary>
        /// Log types this device can produce, added to the base class's list.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes => new List<LogType> { LogType.masking, LogType.testCondition, LogType.alarm, LogType.restored, LogType.error, LogType.systemDisarmed, LogType.systemArmed }.Concat(base.PossibleLogTypes);
        #endregion methods

        #region interface methods IPermission


        /// <summary>
        /// Full-sets all areas with the fullSetArena frame that carries no area number. An answer
        /// not judged positive is only written to the file log, not to the device log.
        /// </summary>
        public void ArmAllPartitions()
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.fullSetArena(sequnceNumber, rcdId, panelId))))
                            return;
                        Utilities.LogsTools.AddLogToFile("Error Siemens Arm all partition");
                    }
                }
            }
        }

        /// <summary>
        /// Unsets all areas with the unSetArena frame that carries no area number; a failure is
        /// written only to the file log.
        /// </summary>
        public void DisarmAllPartitions()
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.unSetArena(sequnceNumber, rcdId, panelId))))
                            return;
                        Utilities.LogsTools.AddLogToFile("Error Siemens DisArm all partition");
                    }
                }
            }
        }

        /// <summary>
        /// First child SiemensArea whose PartitionNb equals number, or null. Gives the same result
        /// as getPartition.
        /// </summary>
        private SiemensArea getAreaByNumber(int number)
        {
            List<SiemensArea> areas = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).Where(xx => xx is SiemensArea && (xx as SiemensArea).PartitionNb == number).Select(xx => xx as SiemensArea).ToList<SiemensArea>();
            if (areas.Any())
                return areas[0];
            return null;
        }

        /// <summary>
        /// Turns a failed area command into a device log on that area, with l as the log type. The
        /// error checks run in order and the first match picks the translated text. If none
        /// matches, the text is the unknown-error one and a file log is also written. When no area
        /// has this number, nothing is logged at all.
        /// </summary>
        private void actionOnFailArm(SiemensFrame response, int number, Logs.Enum.LogType l)
        {
            SiemensArea area = getAreaByNumber(number);
            if (area != null)
            {
                if (SiemensTool.ifErrorIsInvalidAreaNumber(response))
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(l, area, area.Name, dictionary.Instance["Area number is invalid"], DateTime.Now, true));
                }
                else if (SiemensTool.ifErrorIsFullEngineer(response))
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(l, area, area.Name, dictionary.Instance["Panel is in full engineer mode"], DateTime.Now, true));
                }
                else if (SiemensTool.ifErrorIsNotReady(response))
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(l, area, area.Name, dictionary.Instance["Area is not ready"], DateTime.Now, true));
                }
                else if (SiemensTool.ifErrorIsNotAvailableAtPanel(response))
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(l, area, area.Name, dictionary.Instance["Command is not available on panel"], DateTime.Now, true));
                }
                else if (SiemensTool.ifErrorIsNotImplemented(response))
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(l, area, area.Name, dictionary.Instance["Panel error"], DateTime.Now, true));
                }
                else
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(l, area, area.Name, dictionary.Instance["Unknown error"], DateTime.Now, true));
                    Utilities.LogsTools.AddLogToFile("Error Siemens Arm partition");
                }
                    
            }
        }

        /// <summary>
        /// Full-sets one area. idx is the area number sent to the panel, and actionOnFailArm also
        /// uses it to find the area to log on. Failures use the partitionfullyArmed log type.
        /// </summary>
        public void ArmPartition(int idx)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        SiemensFrame response = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.fullSetArena(sequnceNumber, rcdId, panelId, idx));
                        if (SiemensTool.ifFrameIsPositiveResponse(response))
                            return;
                        actionOnFailArm(response, idx,LogType.partitionfullyArmed);
                    }

                }
            }
        }

        /// <summary>
        /// Unsets one area; failures are logged on the area with the partitionDisarmed type.
        /// </summary>
        public void DisarmPartition(int idx)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        SiemensFrame response = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.unSetArena(sequnceNumber, rcdId, panelId, idx));
                        if (SiemensTool.ifFrameIsPositiveResponse(response))
                            return;
                        actionOnFailArm(response, idx, LogType.partitionDisarmed);
                    }
                }
            }
        }

        /// <summary>
        /// Part-sets area idx with set A. Failures are logged with the partitionfullyArmed type,
        /// the same as ArmPartition.
        /// </summary>
        public void PartSeTA(int idx)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        SiemensFrame response = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.arenaPartSetA(sequnceNumber, rcdId, panelId, idx));
                        if (SiemensTool.ifFrameIsPositiveResponse(response))
                            return;
                        actionOnFailArm(response, idx, LogType.partitionfullyArmed);
                    }
                }
            }
        }

        /// <summary>
        /// Part-sets area idx with set B; failures are logged as for set A.
        /// </summary>
        public void PartSeTB(int idx)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        SiemensFrame response = sendCommandAndReadUntilResponseIsValid(SiemensProtocol.arenaPartSetB(sequnceNumber, rcdId, panelId, idx));
                        if (SiemensTool.ifFrameIsPositiveResponse(response))
                            return;
                        actionOnFailArm(response, idx, LogType.partitionfullyArmed);
                    }
                }
            }
        }

        /// <summary>
        /// Isolates the detector's zone by DetectorNb. When the answer is not judged positive,
        /// 'Failed to isolate' is logged as an error on the detector and also written to the file
        /// log.
        /// </summary>
        public void IsolateZone(SiemensDetector detector)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.isolateZone(sequnceNumber, rcdId, panelId, detector.DetectorNb))))
                            return;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, detector, detector.Name, dictionary.Instance["Failed to isolate"], DateTime.Now, true));
                        Utilities.LogsTools.AddLogToFile("Error Siemens isolate zone");
                    }
                }
            }
        }

        /// <summary>
        /// Lifts the isolation of the detector's zone; a failure logs 'Failed to deisolate' on the
        /// detector and in the file log.
        /// </summary>
        public void DeIsolateZone(SiemensDetector detector)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.deIsolateZone(sequnceNumber, rcdId, panelId, detector.DetectorNb))))
                            return;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, detector, detector.Name, dictionary.Instance["Failed to deisolate"], DateTime.Now, true));
                        Utilities.LogsTools.AddLogToFile("Error Siemens deIsolate zone");
                    }
                }
            }
        }

        /// <summary>
        /// Inhibits the detector's zone by DetectorNb; a failure logs 'Failed to inhibit' on the
        /// detector and in the file log.
        /// </summary>
        public void InhibitZone(SiemensDetector detector)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.inhibitZone(sequnceNumber, rcdId, panelId, detector.DetectorNb))))
                            return;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, detector, detector.Name, dictionary.Instance["Failed to inhibit"], DateTime.Now, true));
                        Utilities.LogsTools.AddLogToFile("Error Siemens inhibit zone");
                    }
                }
            }
        }

        /// <summary>
        /// Lifts the inhibit; a failure logs 'Failed to deinhibit' on the detector and in the file
        /// log.
        /// </summary>
        public void DeInhibitZone(SiemensDetector detector)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.deInhibitZone(sequnceNumber, rcdId, panelId, detector.DetectorNb))))
                            return;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, detector, detector.Name, dictionary.Instance["Failed to deinhibit"], DateTime.Now, true));
                        Utilities.LogsTools.AddLogToFile("Error Siemens deInhibit zone");
                    }
                }
            }
        }

        /// <summary>
        /// Turns output Nb on. A failure logs 'Failed to turn on' on the output; the state itself
        /// is only updated by the next poll in processOutputState.
        /// </summary>
        public void SetOutput(SiemensOutput output)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.setOutput(sequnceNumber, rcdId, panelId, output.Nb))))
                            return;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, output, output.Name, dictionary.Instance["Failed to turn on"], DateTime.Now, true));
                        Utilities.LogsTools.AddLogToFile("Error Siemens set output");
                    }
                }
            }
        }

        /// <summary>
        /// Turns output Nb off; a failure logs 'Failed to turn off' on the output, and the next
        /// poll updates the state.
        /// </summary>
        public void ResetOutput(SiemensOutput output)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.resetOutput(sequnceNumber, rcdId, panelId, output.Nb))))
                            return;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, output, output.Name, dictionary.Instance["Failed to turn off"], DateTime.Now, true));
                        Utilities.LogsTools.AddLogToFile("Error Siemens reset output");
                    }
                }
            }
        }

        /// <summary>
        /// Inhibits the door by DoorNb; a failure logs 'Failed to inhibit' on the door and in the
        /// file log.
        /// </summary>
        public void InhibitDoor(SiemensDoor door)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.inhibitDoor(sequnceNumber, rcdId, panelId, door.DoorNb))))
                            return;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, door, door.Name, dictionary.Instance["Failed to inhibit"], DateTime.Now, true));
                        Utilities.LogsTools.AddLogToFile("Error Siemens inhibit door");
                    }
                }
            }
        }

        /// <summary>
        /// Lifts the inhibit on the door; a failure logs 'Failed to deinhibit'.
        /// </summary>
        public void DeInhibitDoor(SiemensDoor door)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.deInhibitDoor(sequnceNumber, rcdId, panelId, door.DoorNb))))
                            return;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, door, door.Name, dictionary.Instance["Failed to deinhibit"], DateTime.Now, true));
                        Utilities.LogsTools.AddLogToFile("Error Siemens deinhibit door");
                    }
                }
            }
        }

        /// <summary>
        /// Isolates a door by DoorNb. It takes any Door, not only a SiemensDoor, since only DoorNb
        /// and Name are used.
        /// </summary>
        public void IsolateDoor(Door door)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.isolateDoor(sequnceNumber, rcdId, panelId, door.DoorNb))))
                            return;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, door, door.Name, dictionary.Instance["Failed to isolate"], DateTime.Now, true));
                        Utilities.LogsTools.AddLogToFile("Error Siemens isolate door");
                    }
                }
            }
        }

        /// <summary>
        /// Lifts the isolation of the door; a failure logs 'Failed to deisolate'.
        /// </summary>
        public void DeIsolateDoor(SiemensDoor door)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.deIsolateDoor(sequnceNumber, rcdId, panelId, door.DoorNb))))
                            return;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, door, door.Name, dictionary.Instance["Failed to deisolate"], DateTime.Now, true));
                        Utilities.LogsTools.AddLogToFile("Error Siemens deIsolate door");
                    }
                }
            }
        }

        /// <summary>
        /// Opens the door momentarily through openDoorMomentarily; a failure logs 'Failed to
        /// unblock temporary'.
        /// </summary>
        public void UnlockTempDoor(SiemensDoor door)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.openDoorMomentarily(sequnceNumber, rcdId, panelId, door.DoorNb))))
                            return;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, door, door.Name, dictionary.Instance["Failed to unblock temporary"], DateTime.Now, true));
                        Utilities.LogsTools.AddLogToFile("Error Siemens UnlockTemp door");
                    }
                }
            }
        }

        /// <summary>
        /// Opens the door permanently through openDoorPermanently; it stays open until
        /// SetDoorToNormalState or LockDoor changes it on the panel.
        /// </summary>
        public void UnlockDoor(SiemensDoor door)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.openDoorPermanently(sequnceNumber, rcdId, panelId, door.DoorNb))))
                            return;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, door, door.Name, dictionary.Instance["Failed to unblock"], DateTime.Now, true));
                        Utilities.LogsTools.AddLogToFile("Error Siemens Unlock door");

                    }
                }
            }
        }

        /// <summary>
        /// Returns the door to its normal mode through setDoorToNormalMode; a failure logs 'Failed
        /// to reset to normal state'.
        /// </summary>
        public void SetDoorToNormalState(SiemensDoor door)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.setDoorToNormalMode(sequnceNumber, rcdId, panelId, door.DoorNb))))
                            return;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, door, door.Name, dictionary.Instance["Failed to reset to normal state"], DateTime.Now, true));
                        Utilities.LogsTools.AddLogToFile("Error Siemens set door to normal state");
                    }
                }
            }
        }

        /// <summary>
        /// Locks the door through lockDoor; a failure logs 'Failed to block' on the door and in the
        /// file log.
        /// </summary>
        public void LockDoor(SiemensDoor door)
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.lockDoor(sequnceNumber, rcdId, panelId, door.DoorNb))))
                            return;
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, door, door.Name, dictionary.Instance["Failed to block"], DateTime.Now, true));
                        Utilities.LogsTools.AddLogToFile("Error Siemens lock door");
                    }
                }
            }
        }

        /// <summary>
        /// Sends restoreAlerts to the panel; a failure is written only to the file log. Local alarm
        /// states are left to the following polls and events.
        /// </summary>
        public void ClearAlarm()
        {
            if (IsConnected)
            {
                lock (this)
                {
                    if (IsConnected)
                    {
                        sequnceNumber++;
                        if (SiemensTool.ifFrameIsPositiveResponse(sendCommandAndReadUntilResponseIsValid(SiemensProtocol.restoreAlerts(sequnceNumber, rcdId, panelId))))
                            return;
                        Utilities.LogsTools.AddLogToFile("Error Siemens clear alarm");
                    }
                }
            }
        }

        #endregion interface methods

        #region updateconfiguration

        /// <summary>
        /// Delegates to SiemensConfigurationUpdater. It hands the updater this device's Id and
        /// sendCommandAndReadUntilResponseIsValid, so the updater exchanges frames over this
        /// session, and it passes isActive and message through by reference. The result is the
        /// updater's own.
        /// </summary>
        public bool UpdateConfiguration(List<AppObject> newElements, progressReportDel progressReporter, ref bool isActive, ref string message)
        {
            SiemensConfigurationUpdater updater = new SiemensConfigurationUpdater(newElements, progressReporter, this.Id, this, sendCommandAndReadUntilResponseIsValid);
            
            return updater.Update(ref isActive, ref message);
        }

        #endregion updateconfiguration

        #region ProcessStateFrom

        /// <summary>
        /// Applies one door status reply to the door elements and returns the last door number
        /// read, which the paged reader uses to ask for the next page. Only marker 0xF0 is accepted
        /// here; the zone and user readers also take 0xF1. Any other marker, or a section of one
        /// byte, changes nothing and returns 0.
        /// </summary>
        private UInt16 processDoorState(SiemensFrame sf, List<AppObject> elements)
        {
            UInt16 lastNumber = 0;
            UInt16 number=0;
            if (sf != null)
            {
                byte[] data = sf.dataSection;
                if (data.Length > 1)
                {
                    if (data.Length > 1 && data[0] == 0xF0)
                    {
                        List<string> allTheStatementsAsStrings = new List<string>();
                        List<byte> concatenatedString = new List<byte>();

                        // Tab and newline both end a field, so records and fields share one flat
                        // list. Bytes after the last separator form no field and are dropped.
                        for (int i = 1; i < data.Length; i++) // convert array of bytes to List of string statements
                        {
                            if (data[i] == 0x09 || data[i] == 0x0A) //check tab or new line
                            {
                                allTheStatementsAsStrings.Add(Encoding.ASCII.GetString(concatenatedString.ToArray()));
                                concatenatedString.Clear();
                            }
                            else
                                concatenatedString.Add(data[i]);
                        }

                        number = 0;
                        State? dpsState = null;
                        State? drsState = null;

                        for (int i = 0; i < allTheStatementsAsStrings.Count; i++)// go throu this params
                        {
                            // Every fourth field starts a record of door number, door status and
                            // door zone status; the fourth field is not read. The i + 2 check
                            // skips a trailing record that lacks both status fields. Example:
                            // fields '3', 'LOCKED', 'CLOSED', 'x' give door 3 with dps Blocked and
                            // drs closed.
                            if (i % 4 == 0 && i + 2 < allTheStatementsAsStrings.Count)
                            {
                                if (!UInt16.TryParse(allTheStatementsAsStrings[i], out number))// try get number
                                {
                                    // A number that does not parse becomes 0, and every update
                                    // below requires a nonzero number, so that record is skipped.
                                    number = 0;
                                }
                                else
                                    number = Convert.ToUInt16(allTheStatementsAsStrings[i]);
                                // Kept even when it is 0, and returned for paging.
                                lastNumber = number;
                                switch (allTheStatementsAsStrings[i + 1])
                                {
                                    case "LOCKED":
                                        dpsState = State.Blocked;
                                        break;
                                    case "UNLOCKED":
                                        dpsState = State.Unblocked;
                                        break;
                                    case "OPEN_TOO_LONG":
                                        dpsState = State.openToLong;
                                        break;
                                    case "LEFT_OPEN":
                                        dpsState = State.open;
                                        break;
                                    case "FORCED":
                                        dpsState = State.alarm;
                                        break;
                                    case "TAMPER":
                                        dpsState = State.sabotage;
                                        break;
                                    case "OFFLINE":
                                        dpsState = State.offline;
                                        break;
                                    default:
                                        dpsState = null;
                                        break;
                                }

                                switch (allTheStatementsAsStrings[i + 2])
                                {
                                    case "CLOSED":
                                        drsState = State.closed;
                                        break;
                                    case "OPEN":
                                        drsState = State.open;
                                        break;
                                    case "SHORT":
                                        drsState = State.sabotage;
                                        break;
                                    case "DISCON":
                                        drsState = State.sabotage;
                                        break;
                                    case "DCSUB":
                                        drsState = State.dcsub;
                                        break;
                                    case "OFFLINE":
                                        drsState = State.offline;
                                        break;
                                    default:
                                        drsState = null;
                                        break;
                                }

                                // In the example, closed is set on door 3, then sabotage, offline
                                // and dcsub from doorZoneStateArray are cleared; closed itself is
                                // skipped as the reported state.
                                if (drsState != null && number != 0) // update drs state
                                {
                                    SiemensDoor door = elements.Where(xx => xx is SiemensDoor && ((SiemensDoor)xx).DoorNb == number).Select(xx => xx as SiemensDoor).FirstOrDefault();
                                    if (door != null)
                                    {
                                        // Appearing in a reply marks the door active for this
                                        // round; SetAllChildren later turns that into connected.
                                        door.isActiveElement = true;
                                        if (door.IsConnected)
                                        {
                                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, (State)drsState, true);
                                            foreach (var state in doorZoneStateArray) // set not arrived state for drs to 0
                                                if (state != (State)drsState)
                                                    if (state != dpsState)
                                                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, state, false);
                                            
                                        }
                                    }
                                }

                                // When the zone field is unknown, every door-zone state is cleared
                                // except one equal to dps.
                                if (drsState == null && number != 0) // if there is not drs state
                                {
                                    SiemensDoor door = elements.Where(xx => xx is SiemensDoor && ((SiemensDoor)xx).DoorNb == number).Select(xx => xx as SiemensDoor).FirstOrDefault();
                                    if (door != null)
                                    {
                                        door.isActiveElement = true;
                                        if (door.IsConnected)
                                        {
                                            foreach (var state in doorZoneStateArray) // set not arrived state for drs to 0
                                                if (state != dpsState)
                                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, state, false);
                                        }
                                    }
                                }

                                // In the example, Blocked is set, then Unblocked, openToLong,
                                // open, alarm, sabotage and offline are cleared. When SetState
                                // returns true for alarm (FORCED), alarmProgram is also raised and
                                // a 'Door forced' alarm is logged.
                                if (dpsState != null && number != 0)
                                {
                                    SiemensDoor door = elements.Where(xx => xx is SiemensDoor && ((SiemensDoor)xx).DoorNb == number).Select(xx => xx as SiemensDoor).FirstOrDefault();
                                    if (door != null)
                                    {
                                        door.isActiveElement = true;
                                        if (door.IsConnected)
                                        {
                                            if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, (State)dpsState, true))
                                            {
                                                if ((State)dpsState == State.alarm)
                                                {
                                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, State.alarmProgram, true);
                                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.alarm, door, door.Name, dictionary.Instance["Door forced"], DateTime.Now));
                                                }
                                            }
                                            // States equal to dps or drs are skipped, so a door
                                            // reporting LEFT_OPEN and OPEN keeps open from both
                                            // fields.
                                            foreach (var state in doorStatusArray)
                                            {
                                                if (state != (State)dpsState)
                                                    if (state != drsState)
                                                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, state, false);
                                            }


                                        }
                                    }
                                }

                                // When the door status is unknown, every door status state is
                                // cleared except one equal to drs.
                                if (dpsState == null && number != 0)
                                {
                                    SiemensDoor door = elements.Where(xx => xx is SiemensDoor && ((SiemensDoor)xx).DoorNb == number).Select(xx => xx as SiemensDoor).FirstOrDefault();
                                    if (door != null)
                                    {
                                        door.isActiveElement = true;
                                        if (door.IsConnected)
                                        {
                                            foreach (var state in doorStatusArray)
                                            {
                                                if (state != drsState)
                                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, state, false);
                                            }
                                        }
                                    }
                                }

                                // Reset so the next record starts clean.
                                number = 0;
                                dpsState = null;
                                drsState = null;
                            }
                        }

                    }
                }
            }
            return lastNumber;
        }

        /// <summary>
        /// Reads pairs of fields, user number then name. For each pair with a nonzero number, it
        /// reuses this device's stored person with that number, renaming it to the panel's name, or
        /// it creates a new SiemensPersonel. Either goes into persons for the sync in
        /// getUserNamesAndProcessFromByteArray. Returns the number of the last pair, used for
        /// paging.
        /// </summary>
        private UInt16 processUserNames(SiemensFrame sf, List<SiemensPersonel> persons)
        {
            UInt16 number = 0;
            if (sf != null)
            {
                byte[] data = sf.dataSection;
                if (data.Length > 1)
                {
                    // Both 0xF0 and 0xF1 are accepted as markers; the rest of the section is tab-
                    // or newline-separated ASCII.
                    if (data[0] == 0xF0 || data[0] == 0xF1)
                    {
                        List<string> strings = new List<string>();
                        List<byte> betweenTabulators = new List<byte>();
                        for (int i = 1; i < data.Length; i++) // rozsekat paket do jednotlivych stringu
                        {
                            if (data[i] == 0x09 || data[i] == 0x0A)
                            {
                                strings.Add(Encoding.ASCII.GetString(betweenTabulators.ToArray()));
                                betweenTabulators.Clear();
                            }
                            else
                                betweenTabulators.Add(data[i]);
                        }
                        for (int i = 0; i < strings.Count; i++)
                        {
                            switch (i % 2)
                            {
                                // number stays set until the next even field, so the following
                                // name belongs to it.
                                case 0: //id name
                                    if (!UInt16.TryParse(strings[i], out number))
                                    {
                                        number = 0;
                                    }
                                    else
                                        number = Convert.ToUInt16(strings[i]);
                                    break;
                                case 1:
                                    string name = strings[i];
                                    // A number of 0, from an empty or non-numeric field, drops the
                                    // pair.
                                    if (number != 0)
                                    {
                                        SiemensPersonel p = SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Where(xx => xx is SiemensPersonel && ((SiemensPersonel)xx).deviceId == Id && ((SiemensPersonel)xx).number == number).Select(xx => xx as SiemensPersonel).FirstOrDefault();
                                        if (p!=null)
                                        {
                                            // The stored object is renamed in place; the change
                                            // reaches disk through the caller's Save.
                                            p.Name = name;
                                            persons.Add(p);
                                        }
                                        else
                                        {
                                            p = new SiemensPersonel(name, Id, (int)number);
                                            persons.Add(p);
                                        }

                                    }
                                    break;
                            }

                        }
                    }
                }
            }
            return number;
        }

        /// <summary>
        /// Applies one zone status reply to the detectors and returns the last zone number read,
        /// for paging. Fields come in fours: zone number, an unread field, status text, another
        /// unread field. Example: '5', 'x', 'ALARM', 'y' sets alarm on detector 5. CLOSED maps to
        /// connected, which is not in zoneState, so for a closed zone every state in zoneState is
        /// cleared.
        /// </summary>
        private UInt16 processZoneState(SiemensFrame sf, List<AppObject> elements)
        {
            UInt16 number=0;
            if (sf != null)
            {
                byte[] data = sf.dataSection;
                if (data.Length > 1)
                {
                    if (data[0] == 0xF0 || data[0] == 0xF1)
                    {
                        List<string> strings = new List<string>();
                        List<byte> betweenTabulators = new List<byte>();
                        for (int i = 1; i < data.Length; i++) // rozsekat paket do jednotlivych stringu
                        {
                            if (data[i] == 0x09 || data[i] == 0x0A)
                            {
                                strings.Add(Encoding.ASCII.GetString(betweenTabulators.ToArray()));
                                betweenTabulators.Clear();
                            }
                            else
                                betweenTabulators.Add(data[i]);
                        }

                        for (int i = 0; i < strings.Count; i++)
                        {
                            // Reset for every field, so only the status field of a record can
                            // carry a state.
                            State? status = null;
                            switch (i % 4)
                            {
                                case 0:
                                    if (!UInt16.TryParse(strings[i], out number))
                                    {
                                        number = 0;
                                    }
                                    else
                                        number = Convert.ToUInt16(strings[i]);
                                    break;
                                case 1:
                                    break;
                                case 2:
                                    switch (strings[i])
                                    {
                                        case "ISOLATE":
                                            status = State.isolate;
                                            break;
                                        case "INHIBIT":
                                            status = State.inhibit;
                                            break;
                                        case "SOAK":
                                            status = State.soak;
                                            break;
                                        case "OFFLINE":
                                            status = State.offline;
                                            break;
                                        case "DCSUB":
                                            status = State.dcsub;
                                            break;
                                        case "ALARM":
                                            status = State.alarm;
                                            break;
                                        case "TROUBLE":
                                            status = State.damage;
                                            break;
                                        case "MASKED":
                                            status = State.masked;
                                            break;
                                        case "CLOSED":
                                            status = State.connected;
                                            break;
                                        case "OPEN":
                                            status = State.open;
                                            break;
                                        case "SHORT":
                                            status = State.sabotage;
                                            break;
                                        case "DISCON":
                                            status = State.sabotage;
                                            break;
                                        case "FAULT":
                                            status = State.damage;
                                            break;
                                        default:
                                            status = null;
                                            break;
                                    }

                                    // An unknown status text or a zero zone number skips the
                                    // record.
                                    if (status != null && number != 0)
                                    {
                                        SiemensDetector sd = elements.Where(xx => xx is SiemensDetector && ((SiemensDetector)xx).DetectorNb == number).Select(xx => xx as SiemensDetector).FirstOrDefault();
                                        if (sd!=null)
                                        {
                                            // Appearing in a reply marks the detector active for
                                            // this round, which SetAllChildren later turns into
                                            // connected.
                                            sd.isActiveElement = true;
                                            if (sd.IsConnected)
                                            {
                                                if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(sd, (State)status, true))
                                                {
                                                    // Alarm, sabotage and damage also raise
                                                    // alarmProgram, but only when SetState returns true.
                                                    // Alarm logs 'Alarm' and puts the detector's area in
                                                    // alarm. Sabotage logs a masking entry. Damage, from
                                                    // TROUBLE or 'FAULT', logs a 'fault' alarm.
                                                    if (status == State.alarm || status == State.sabotage || status == State.damage)
                                                    {
                                                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(sd, State.alarmProgram, true);
                                                        if (status == State.alarm)
                                                        {
                                                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.alarm, sd, sd.Name, dictionary.Instance["Alarm"], DateTime.Now));
                                                            SetAlarmOnArea(sd.PartitionNb);
                                                        }
                                                        else if (status == State.sabotage)
                                                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.masking, sd, sd.Name, dictionary.Instance["Sabotage"], DateTime.Now));
                                                        else if (status == State.damage)
                                                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.alarm, sd, sd.Name, dictionary.Instance["fault"], DateTime.Now));
                                                    }
                                                }
                                                // Clearing alarm on a detector triggers a check of
                                                // its area, whose alarm goes off once no detector of
                                                // that partition has alarm active.
                                                foreach (var state in zoneState)
                                                {
                                                    if (state != (State)status)
                                                    {
                                                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(sd, state, false);
                                                        if (state == State.alarm)
                                                            UnsetAlarmIfAllElementsAreNormalState(sd.PartitionNb);
                                                    }
                                                }
                                            }
                                            
                                        }
                                        break;
                                    }
                                    break;
                                case 3:
                                    break;
                            }
                        }
                    }
                }
            }
            return number;
        }

        /// <summary>
        /// Puts the area with this partition number in alarm. The log and alarmProgram follow only
        /// when SetState returns true, and a missing area is ignored.
        /// </summary>
        private void  SetAlarmOnArea(int areaNb)
        {
            SiemensArea area = getPartition(areaNb);
            if (area!=null)
                if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area, State.alarm, true))
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.alarm, area, area.Name, dictionary.Instance["Alarm"], DateTime.Now));
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area, State.alarmProgram, true);
                }
        }

        /// <summary>
        /// Clears the area's alarm when no detector with this PartitionNb has alarm active. For
        /// partition number 0 or below the detector list is empty, so the clear is always
        /// attempted.
        /// </summary>
        private void UnsetAlarmIfAllElementsAreNormalState(int areaNb)
        {
            SiemensArea area = getAreaByNumber(areaNb);
            List<SiemensDetector> elementsContainsArea = getElementsContaingArea(areaNb);
            if (!AtLeatOneContainsAlarm(elementsContainsArea))
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area, State.alarm, false);
        }

        /// <summary>
        /// True as soon as one detector has alarm active; an empty list gives false.
        /// </summary>
        private bool AtLeatOneContainsAlarm(List<SiemensDetector> elementsContainsArea)
        {
            foreach (var item in elementsContainsArea)
            {
                if (item.HasActive(State.alarm))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Detectors of this device in the given partition. Partition numbers of 0 or below give an
        /// empty list.
        /// </summary>
        private List<SiemensDetector> getElementsContaingArea(int partitionNb)
        {
            List<SiemensDetector> hosts = new List<SiemensDetector>();
                    if (partitionNb > 0)
                    {
                        List<SiemensDetector> elements = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).OfType<SiemensDetector>().Where(x => x.PartitionNb == partitionNb).ToList<SiemensDetector>();
                        hosts.AddRange(elements);
                    }
            return hosts;
        }

        /// <summary>
        /// Mirrors an area arm state onto its detectors, but only onto those flagged for it: armed
        /// goes to detectors with fullSet, partSetA to those with partSetA, and partSetB likewise.
        /// Any other state, such as connected for a disarmed area, matches no flag and changes
        /// nothing.
        /// </summary>
        private void SetArmToAllPartitionLines(int partitionIdx, State s, bool value)
        {
            List<AppObject> elements = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id);
            foreach (var item in elements)
            {
                if (item is SiemensDetector && ((SiemensDetector)item).PartitionNb == partitionIdx)
                {
                    if (s == State.armed&& (item as SiemensDetector).fullSet || (s == State.partSetA && (item as SiemensDetector).partSetA || s == State.partSetB && (item as SiemensDetector).partSetB))
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(item, s, Tools.BoolToInt(value));
                }
            }
        }

        /// <summary>
        /// Reads one status byte per output, indexed by the output's Nb. data[0] is the marker, so
        /// output 1 is at data[1]. 0x00 turns on off and 0x01 turns it on; any other value leaves
        /// the state as it was. Outputs with an Nb beyond the data length are skipped.
        /// </summary>
        private void processOutputState(SiemensFrame sf, List<AppObject> elements)
        {
            if (sf != null)
            {
                byte[] data = sf.dataSection;
                if (data.Length > 1)
                {
                    if (data[0] == 0xF0 || data[0] == 0xF1)
                    {
                        List<SiemensOutput> localElements = elements.Where(xx => xx is SiemensOutput).Select(xx => xx as SiemensOutput).ToList<SiemensOutput>();
                        foreach (var item in localElements)
                        {
                            if (item.Nb < data.Length)
                            {
                                if (data[item.Nb] == 0x00)
                                {
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(item, State.on, false);
                                }
                                else if (data[item.Nb] == 0x01)
                                {
                                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(item, State.on, true);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets damage and sabotage on the device itself from two text checks over the whole data
        /// section decoded as ASCII, marker byte included. Each poll overwrites both states.
        /// </summary>
        private void processPanelStatus(SiemensFrame sf)
        {
            if (sf != null)
            {
                byte[] data = sf.dataSection;
                if (data.Length > 1)
                {
                    if (data[0] == 0xF0)
                    {
                        bool isDamage = SiemensTool.ifPanelStatusHasDamage(Encoding.ASCII.GetString(sf.dataSection));
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.damage, isDamage);
                        bool isSabotage = SiemensTool.ifPanelStatusHasTamper(Encoding.ASCII.GetString(sf.dataSection));
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.sabotage, isSabotage);
                    }
                }
            }
        }

        /// <summary>
        /// Applies one area status reply and returns the last area number read, for paging. Fields
        /// come in threes: area number, an unread field, arm code. Example: '2', 'x', '3' sets
        /// armed on area 2 and its fullSet detectors, then clears partSetA and partSetB on the area
        /// and on detectors flagged for them. Code '0' maps to connected, which is not in
        /// groupState, so all three arm states are cleared.
        /// </summary>
        private UInt16 processGroupState(SiemensFrame sf, List<AppObject> elements)
        {
            UInt16 number=0;
            if (sf != null)
            {
                byte[] data = sf.dataSection;
                if (data.Length > 1)
                {
                    if (data[0] == 0xF0)
                    {
                        List<string> strings = new List<string>();
                        List<byte> betweenTabulators = new List<byte>();
                        for (int i = 1; i < data.Length; i++) // rozsekat paket do jednotlivych stringu
                        {
                            if (data[i] == 0x09 || data[i] == 0x0A)
                            {
                                strings.Add(Encoding.ASCII.GetString(betweenTabulators.ToArray()));
                                betweenTabulators.Clear();
                            }
                            else
                                betweenTabulators.Add(data[i]);
                        }

                        for (int i = 0; i < strings.Count; i++)
                        {

                            State? status = null;
                            switch (i % 3)
                            {
                                case 0:
                                    if (!UInt16.TryParse(strings[i], out number))
                                    {
                                        number = 0;
                                    }
                                    else
                                        number = Convert.ToUInt16(strings[i]);
                                    break;
                                case 1:
                                    break;
                                case 2:
                                    switch (strings[i])
                                    {
                                        case "0":
                                            status = State.connected;
                                            break;
                                        case "1":
                                            status = State.partSetA;
                                            break;
                                        case "2":
                                            status = State.partSetB;
                                            break;
                                        case "3":
                                            status = State.armed;
                                            break;
                                        default:
                                            status = null;
                                            break;
                                    }
                                    if (status != null && number != 0)
                                    {
                                        SiemensArea area = elements.Where(xx => xx is SiemensArea && ((SiemensArea)xx).PartitionNb == number).Select(xx => xx as SiemensArea).FirstOrDefault();
                                        if (area!=null)
                                        {
                                            // Appearing in a reply marks the area active for this
                                            // round.
                                            area.isActiveElement = true;
                                            if (area.IsConnected)
                                            {
                                                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area, (State)status, true);
                                                SetArmToAllPartitionLines(area.PartitionNb, (State)status, true);
                                                foreach (var state in groupState)
                                                {
                                                    if (state != (State)status)
                                                    {
                                                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(area, state, false);
                                                        SetArmToAllPartitionLines(area.PartitionNb, state, false);
                                                    }
                                                }
                                            }
                                            
                                        }
                                        break;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            return number;
        }

        /// <summary>
        /// First child detector with this DetectorNb, or null; processEvent uses it for
        /// zone-addressed events.
        /// </summary>
        private SiemensDetector getInput(int number)
        {
            List<SiemensDetector> elements = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).Where(xx => xx is SiemensDetector && ((SiemensDetector)xx).DetectorNb == number).Select(xx => xx as SiemensDetector).ToList<SiemensDetector>();
            if (elements.Any())
                return elements[0];
            return null;
        }

        /// <summary>
        /// First child SiemensDoor with this DoorNb, or null.
        /// </summary>
        private SiemensDoor getDoor(int number)
        {
            List<SiemensDoor> elements = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).Where(xx => xx is SiemensDoor && ((SiemensDoor)xx).DoorNb == number).Select(xx => xx as SiemensDoor).ToList<SiemensDoor>();
            if (elements.Any())
                return elements[0];
            return null;
        }

        /// <summary>
        /// First child SiemensArea with this PartitionNb, or null.
        /// </summary>
        private SiemensArea getPartition(int number)
        {
            List<SiemensArea> areas = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).Where(xx => xx is SiemensArea && ((SiemensArea)xx).PartitionNb == number).Select(xx => xx as SiemensArea).ToList<SiemensArea>();
            if (areas.Any())
                return areas[0];
            return null;
        }

        /// <summary>
        /// Turns one panel event into a log entry. The SIA code picks the element (this panel, or a
        /// detector, door or area found by the number in sia_address) and the log type; some codes
        /// also pick a person. Alarms are logged as Alarm, person events as ACLog and the rest as
        /// DeviceLog. When no element is found, an error entry with the code and description is
        /// written instead.
        /// </summary>
        private void processEvent(SiemensEvent sEvent)
        {
            AppObject element = null;
            LogType? logType = null;
            int number = 0;//number of element
            bool isPerson = false;
            long personId = 0;
            string personsName = "";
            switch (sEvent.sia_code)
            {
                // Codes about the panel as a whole are logged against this device.
                case "AR":
                    element = this;
                    logType = LogType.systemArmed;
                    break;
                case "AT":
                    element = this;
                    logType = LogType.systemDisarmed;
                    break;
                // Address-based codes look the element up by sia_address. An address that does not
                // parse, or that matches no element, leaves element null, and the event is then
                // logged as an error on the device.
                case "AU":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getDoor(number);
                        logType = LogType.doorAccessDenied;
                    }
                    break;
                // For BA and BR, an address of 0 or one that does not parse means the panel
                // itself.
                case "BA":
                    if (int.TryParse(sEvent.sia_address, out number)&&(number!=0))
                    {
                        element = getInput(number);
                        logType = LogType.alarm;
                    }
                    else
                    {
                        element = this;
                        logType = LogType.alarm;
                    }
                    break;
                case "BB":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.noAlarm;
                    }
                    break;
                case "BC":
                    element = this;
                    logType = LogType.restored;
                    break;
                case "BJ":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.testCondition;
                    }
                    break;
                case "BR":
                    if (int.TryParse(sEvent.sia_address, out number) && (number != 0))
                    {
                        element = getInput(number);
                        logType = LogType.restored;
                    }
                    else
                    {
                        element = this;
                        logType = LogType.restored;
                    }
                    break;
                case "BT":
                    if (int.TryParse(sEvent.sia_address, out number) && (number != 0))
                    {
                        element = getInput(number);
                        logType = LogType.masking;
                    }
                    break;
                case "BU":
                    if (int.TryParse(sEvent.sia_address, out number) && (number != 0))
                    {
                        element = getInput(number);
                        logType = LogType.unmasking;
                    }
                    break;
                case "BV":
                    if (int.TryParse(sEvent.sia_address, out number) && (number != 0))
                    {
                        element = getPartition(number);
                        logType = LogType.error;
                    }
                    break;
                // descriptionSuffix[2] is read as the person's panel number. An unknown person
                // still marks the log as personal, with an empty name and id 0.
                case "CG":
                    if (int.TryParse(sEvent.sia_address, out number) && (number != 0))
                    {
                        element = getPartition(number);
                        logType = LogType.closingAnomaly;
                        if (sEvent.descriptionSuffix.Length >= 3)
                        {
                            isPerson = true;
                            int personNumber = 0;
                            if (Int32.TryParse(sEvent.descriptionSuffix[2], out personNumber))
                            {
                                SiemensPersonel p = getPerson(personNumber);
                                if (p != null)
                                {
                                    personsName = p.Name;
                                    personId = p.Id;
                                }

                            }
                        }
                    }
                    break;
                case "CI":
                    if (int.TryParse(sEvent.sia_address, out number) && (number != 0))
                    {
                        element = getPartition(number);
                        logType = LogType.partitionfullyArmed;
                    }
                    break;
                case "CK":
                    element = this;
                    logType = LogType.error;
                    break;
                case "CL":
                    element = this;
                    logType = LogType.error;
                    break;
                case "CQ":
                    element = this;
                    logType = LogType.error;
                    break;
                case "CS":
                    if (int.TryParse(sEvent.sia_address, out number) && (number != 0))
                    {
                        element = getInput(number);
                        logType = LogType.error;
                    }
                    break;
                case "CT":
                    if (int.TryParse(sEvent.sia_address, out number) && (number != 0))
                    {
                        element = getPartition(number);
                        logType = LogType.error;
                    }
                    break;
                case "CU":
                    element = this;
                    logType = LogType.error;
                    break;
                case "CV":
                    element = this;
                    logType = LogType.error;
                    break;
                case "DO":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        if (sEvent.flags == "U")
                        {
                            element = getDoor(number);
                            logType = LogType.doorUnlocked;
                        }
                        else
                        {
                            element = getDoor(number);
                            logType = LogType.doorOpened;
                        }
                    }
                    break;
                case "DR":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getDoor(number);
                        logType = LogType.restored;
                    }
                    break;
                case "DX":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getDoor(number);
                        logType = LogType.doorUnlockedTemporary;
                    }
                    break;
                case "DN":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getDoor(number);
                        logType = LogType.doorClosed;
                    }
                    break;
                // The door's access-granted state is started on a pool task so event handling does
                // not wait for it. The person lookup requires at least five suffix entries and
                // reads the third as the person number.
                case "DG":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getDoor(number);
                        logType = LogType.doorAccessGranted;
                        if (element is SiemensDoor)
                            Task.Run((element as SiemensDoor).SetStateAccessGrantedFor5Sec);
                        if (sEvent.descriptionSuffix.Length >= 5)
                        {
                            isPerson = true;
                            int personNumber = 0;
                            if (Int32.TryParse(sEvent.descriptionSuffix[2], out personNumber))
                            {
                                SiemensPersonel p = getPerson(personNumber);
                                if (p != null)
                                {
                                    personsName = p.Name;
                                    personId = p.Id;
                                }
                            }
                        }
                    }
                    break;
                case "DF":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getDoor(number);
                        logType = LogType.alarm;
                    }
                    break;
                case "DC":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getDoor(number);
                        logType = LogType.doorBlocked;
                    }
                    break;
                case "DD":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getDoor(number);
                        logType = LogType.accessDenied;
                    }
                    break;
                case "EN":
                    element = this;
                    logType = LogType.systemArmed;
                    break;
                case "ER":
                    element = this;
                    logType = LogType.systemArmed;
                    break;
                case "EJ":
                    element = this;
                    logType = LogType.testCondition;
                    break;
                case "ES":
                    element = this;
                    logType = LogType.masking;
                    break;
                case "EM":
                    element = this;
                    logType = LogType.systemDisarmed;
                    break;
                case "ET":
                    element = this;
                    logType = LogType.systemDisarmed;
                    break;
                // For FA, FR, HA, HR, MA, MR, PA, PR, LR and TR, address 0 means the panel. Unlike
                // BA, an address that does not parse leaves element null.
                case "FA":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        if (number == 0)
                        {
                            element = this;
                            logType = LogType.alarm;
                        }
                        else
                        {
                            element = getInput(number);
                            logType = LogType.alarm;
                        }
                    }
                    break;
                case "FB":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.noAlarm;
                    }
                    break;
                case "FJ":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.testCondition;
                    }
                    break;
                case "FR":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        if (number == 0)
                        {
                            element = this;
                            logType = LogType.restored;
                        }
                        else
                        {
                            element = getInput(number);
                            logType = LogType.restored;
                        }
                    }
                    break;
                case "FT":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.masking;
                    }
                    break;
                case "FU":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.unmasking;
                    }
                    break;
                case "HA":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        if (number == 0)
                        {
                            element = this;
                            logType = LogType.alarm;
                        }
                        else
                        {
                            element = getInput(number);
                            logType = LogType.alarm;
                        }
                    }
                    break;
                case "HB":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.noAlarm;
                    }
                    break;
                case "HF":
                    element = this;
                    logType = LogType.systemDisarmed;
                    break;
                case "HJ":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.testCondition;
                    }
                    break;
                case "HR":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        if (number == 0)
                        {
                            element = this;
                            logType = LogType.restored;
                        }
                        else
                        {
                            element = getInput(number);
                            logType = LogType.restored;
                        }
                    }
                    break;
                case "HT":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.masking;
                    }
                    break;
                case "HU":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.unmasking;
                    }
                    break;
                // JP and ZG carry a person number in sia_address and always log on the panel.
                case "JP":
                    element = this;
                    logType = LogType.error;
                    isPerson = true;
                    int personsNumber = 0;
                    if (Int32.TryParse(sEvent.sia_address, out personsNumber))
                    {
                        SiemensPersonel p = getPerson(personsNumber);
                        if (p != null)
                        {
                            personsName = p.Name;
                            personId = p.Id;
                        }
                    }
                    break;
                case "JA":
                    element = this;
                    logType = LogType.error;
                    break;
                case "JT":
                    element = this;
                    logType = LogType.error;
                    break;
                case "JV":
                    element = this;
                    logType = LogType.error;
                    break;
                case "JX":
                    element = this;
                    logType = LogType.error;
                    break;
                case "LB":
                    element = this;
                    logType = LogType.error;
                    break;
                case "LX":
                    element = this;
                    logType = LogType.error;
                    break;
                case "LR":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        if (number == 0)
                        {
                            element = this;
                            logType = LogType.testCondition;
                        }
                        else
                        {
                            element = getInput(number);
                            logType = LogType.testCondition;
                        }
                    }
                    break;
                // LT and TA log masking when they concern the panel but alarm when they concern a
                // detector.
                case "LT":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        if (number == 0)
                        {
                            element = this;
                            logType = LogType.masking;
                        }
                        else
                        {
                            element = getInput(number);
                            logType = LogType.alarm;
                        }
                    }
                    break;
                case "MA":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        if (number == 0)
                        {
                            element = this;
                            logType = LogType.alarm;
                        }
                        else
                        {
                            element = getInput(number);
                            logType = LogType.alarm;
                        }
                    }
                    break;
                case "MB":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.noAlarm;
                    }
                    break;
                case "MJ":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.testCondition;
                    }
                    break;
                case "MR":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        if (number == 0)
                        {
                            element = this;
                            logType = LogType.restored;
                        }
                        else
                        {
                            element = getInput(number);
                            logType = LogType.restored;
                        }
                    }
                    break;
                case "MT":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.masking;
                    }
                    break;
                case "MU":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.unmasking;
                    }
                    break;
                case "NB":
                    element = this;
                    logType = LogType.restored;
                    break;
                case "NL":
                    if (int.TryParse(sEvent.sia_address, out number) && (number != 0))
                    {
                        element = getPartition(number);
                        logType = LogType.closingAnomaly;
                    }
                    break;
                case "NO":
                    element = this;
                    logType = LogType.alarm;
                    break;
                case "NR":
                    element = this;
                    logType = LogType.systemArmed;
                    break;
                case "NT":
                    element = this;
                    logType = LogType.systemDisarmed;
                    break;
                case "OG":
                    if (int.TryParse(sEvent.sia_address, out number) && (number != 0))
                    {
                        element = getPartition(number);
                        logType = LogType.openingAnomaly;
                        if (sEvent.descriptionSuffix.Length >= 3)
                        {
                            isPerson = true;
                            int personNumber = 0;
                            if (Int32.TryParse(sEvent.descriptionSuffix[2], out personNumber))
                            {
                                SiemensPersonel p = getPerson(personNumber);
                                if (p != null)
                                {
                                    personsName = p.Name;
                                    personId = p.Id;
                                }
                            }
                        }
                    }
                    break;
                case "OK":
                    element = this;
                    logType = LogType.error;
                    break;
                case "OP":
                    element = this;
                    logType = LogType.error;
                    break;
                case "OQ":
                    element = this;
                    logType = LogType.error;
                    break;
                case "OS":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.error;
                    }
                    break;
                case "OT":
                    if (int.TryParse(sEvent.sia_address, out number) && (number != 0))
                    {
                        element = getPartition(number);
                        logType = LogType.openingAnomaly;
                        if (sEvent.descriptionSuffix.Length >= 3)
                        {
                            isPerson = true;
                            int personNumber = 0;
                            if (Int32.TryParse(sEvent.descriptionSuffix[2], out personNumber))
                            {
                                SiemensPersonel p = getPerson(personNumber);
                                if (p != null)
                                {
                                    personsName = p.Name;
                                    personId = p.Id;
                                }
                            }
                        }
                    }
                    break;
                case "OU":
                    element = this;
                    logType = LogType.systemDisarmed;
                    break;
                case "OV":
                    element = this;
                    logType = LogType.systemArmed;
                    break;
                case "PA":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        if (number == 0)
                        {
                            element = this;
                            logType = LogType.alarm;
                        }
                        else
                        {
                            element = getInput(number);
                            logType = LogType.alarm;
                        }
                    }
                    break;
                case "PB":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.noAlarm;
                    }
                    break;
                case "PJ":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.testCondition;
                    }
                    break;
                case "PR":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        if (number == 0)
                        {
                            element = this;
                            logType = LogType.restored;
                        }
                        else
                        {
                            element = getInput(number);
                            logType = LogType.restored;
                        }
                    }
                    break;
                case "PT":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.masking;
                    }
                    break;
                case "PU":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.unmasking;
                    }
                    break;
                case "RP":
                    element = this;
                    logType = LogType.error;
                    break;
                case "RX":
                    element = this;
                    logType = LogType.error;
                    break;
                case "RR":
                    element = this;
                    logType = LogType.systemArmed;
                    break;
                case "SD":
                    element = this;
                    logType = LogType.restored;
                    break;
                case "SO":
                    element = this;
                    logType = LogType.alarm;
                    break;
                case "TA":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        if (number == 0)
                        {
                            element = this;
                            logType = LogType.masking;
                        }
                        else
                        {
                            element = getInput(number);
                            logType = LogType.alarm;
                        }
                    }
                    break;
                case "TB":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.noAlarm;
                    }
                    break;
                case "TC":
                    if (int.TryParse(sEvent.sia_address, out number)&&(number!=0))
                    {
                        element = getPartition(number);
                        logType = LogType.error;
                    }
                    break;
                case "TP":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.error;
                    }
                    break;
                case "TR":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        if (number == 0)
                        {
                            element = this;
                            logType = LogType.testCondition;
                        }
                        else
                        {
                            element = getInput(number);
                            logType = LogType.testCondition;
                        }
                    }
                    break;
                case "TU":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.unmasking;
                    }
                    break;
                case "UA":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.alarm;
                    }
                    break;
                case "UB":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.noAlarm;
                    }
                    break;
                case "UJ":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.systemArmed;
                    }
                    break;
                case "UR":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.restored;
                    }
                    break;
                case "UT":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.systemDisarmed;
                    }
                    break;
                case "UU":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.unmasking;
                    }
                    break;
                case "WW":
                    element = this;
                    logType = LogType.alarm;
                    break;
                case "WX":
                    element = this;
                    logType = LogType.restored;
                    break;
                case "XB":
                    element = this;
                    logType = LogType.systemDisarmed;
                    break;
                case "XC":
                    element = this;
                    logType = LogType.systemArmed;
                    break;
                case "XD":
                    element = this;
                    logType = LogType.systemDisarmed;
                    break;
                case "XG":
                    element = this;
                    logType = LogType.systemArmed;
                    break;
                case "XK":
                    element = this;
                    logType = LogType.systemDisarmed;
                    break;
                case "XZ":
                    element = this;
                    logType = LogType.systemArmed;
                    break;
                case "XY":
                    element = this;
                    logType = LogType.systemDisarmed;
                    break;
                case "XH":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.systemArmed;
                    }
                    break;
                case "XJ":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.testCondition;
                    }
                    break;
                case "XQ":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.systemDisarmed;
                    }
                    break;
                case "XS":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.masking;
                    }
                    break;
                case "XR":
                    element = this;
                    logType = LogType.systemArmed;
                    break;
                case "XT":
                    element = this;
                    logType = LogType.systemDisarmed;
                    break;
                case "YS":
                    element = this;
                    logType = LogType.systemDisarmed;
                    break;
                case "YP":
                    element = this;
                    logType = LogType.systemDisarmed;
                    break;
                case "YT":
                    element = this;
                    logType = LogType.systemDisarmed;
                    break;
                case "YK":
                    element = this;
                    logType = LogType.systemArmed;
                    break;
                case "YQ":
                    element = this;
                    logType = LogType.systemArmed;
                    break;
                case "YR":
                    element = this;
                    logType = LogType.systemArmed;
                    break;
                case "YA":
                    element = this;
                    logType = LogType.masking;
                    break;
                case "YH":
                    element = this;
                    logType = LogType.testCondition;
                    break;
                case "ZA":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getDoor(number);
                        logType = LogType.doorForced;
                    }
                    break;
                case "ZB":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getDoor(number);
                        logType = LogType.doorHeld;
                    }
                    break;
                case "ZC":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.error;
                    }
                    break;
                case "ZD":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.error;
                    }
                    break;
                case "ZE":
                    element = this;
                    logType = LogType.alarm;
                    break;
                case "ZL":
                    element = this;
                    logType = LogType.restored;
                    break;
                case "ZF":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.error;
                    }
                    break;
                case "ZG":
                    element = this;
                    logType = LogType.error;
                    isPerson = true;
                    int nbP = 0;
                    if (int.TryParse(sEvent.sia_address, out nbP))
                    {
                        SiemensPersonel p = getPerson(nbP);
                        if (p != null)
                        {
                            personsName = p.Name;
                            personId = p.Id;
                        }
                    }
                    break;
                case "ZI":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.error;
                    }
                    break;
                case "ZK":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getPartition(number);
                        logType = LogType.error;
                    }
                    break;
                case "ZM":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.zoneRestored;
                    }
                    break;
                case "ZN":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.error;
                    }
                    break;
                case "ZO":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.error;
                    }
                    break;
                case "ZX":
                    if (int.TryParse(sEvent.sia_address, out number))
                    {
                        element = getInput(number);
                        logType = LogType.error;
                    }
                    break;
                // Unknown codes write the raw event bytes, as decimal values, to the file log,
                // then reach the error entry below because element stays null.
                default:

                    Utilities.LogsTools.AddLogToFile("Siemens process event - empty event: " + Utilities.StaticClasses.BitAndBytes.GetDecimalString(sEvent.allData, " "));
                    break;
            }
            // No element: an error entry naming the SIA code and description is still written, as
            // an access log when a person was involved.
            if (element == null)
            {
                if (isPerson)
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new ACLog(LogType.error, personId, personsName, this, Name, "SIA: " + sEvent.sia_code + " " + dictionary.Instance["Description"] + ": " + sEvent.SiaLongDescription, DateTime.Now));
                }
                else
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.error, this, Name, "SIA: " + sEvent.sia_code + " " + dictionary.Instance["Description"] + ": " + sEvent.SiaLongDescription, DateTime.Now, true));
            }
            else if (logType != null)
            {
                // The alarm type is checked before the person case, so an alarm with a person is
                // logged as a plain Alarm.
                if (logType == LogType.alarm)
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm((LogType)logType, element, element.Name, "SIA: " + sEvent.sia_code + " " + dictionary.Instance["Description"] + ": " + sEvent.SiaLongDescription, DateTime.Now));
                }
                else if (isPerson)
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new ACLog((LogType)logType, personId, personsName, element, element.Name, "SIA: " + sEvent.sia_code + " " + dictionary.Instance["Description"] + ": " + sEvent.SiaLongDescription, DateTime.Now));
                }
                else
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog((LogType)logType, element, element.Name, "SIA: " + sEvent.sia_code + " " + dictionary.Instance["Description"] + ": " + sEvent.SiaLongDescription, DateTime.Now, true));
            }
            // A panel-level alarm also raises alarmProgram on the device itself.
            if (element == this)
            {
                if (logType == LogType.alarm)
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarmProgram, true);
            }
        }

        /// <summary>
        /// This device's stored SiemensPersonel with the given panel number, or null.
        /// </summary>
        private SiemensPersonel getPerson(int number)
        {
            return SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.Where(xx => xx is SiemensPersonel&&xx!=null && ((SiemensPersonel)xx).deviceId == Id && ((SiemensPersonel)xx).number == number).Select(xx => xx as SiemensPersonel).FirstOrDefault();
        }

        /// <summary>
        /// Removes every SiemensPersonel of this device from the in-memory store and returns true
        /// when at least one was removed. Nothing is saved here.
        /// </summary>
        public bool RemovePersonel()
        {
            return SingletonBase<Persons, ManagerLoader<Persons>>.Instance.LPersons.RemoveAll(x => x is SiemensPersonel && ((SiemensPersonel)x).deviceId == Id) > 0;
        }

        #endregion ProcessStateFrom

    }
}
