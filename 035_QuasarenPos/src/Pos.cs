/*
 * Reads receipt and event text from a point-of-sale device over a serial port, UDP or TCP, and
 * routes each piece of text to the cameras linked to this device, to a live-text queue and to a
 * database buffer. Connect starts a background listener thread for each transport flag that is
 * set, keeping the last one in t, and Disconnect clears the shared working flag and closes the
 * open port or socket so that the blocked reads end. Every listener turns bytes into text frames
 * and hands them to RecognizeDeviceAndSelectWriteMethod, which picks a writer by PosType
 * ("Default", "POSNET", "THERMAL", "NUMBER-OK", "ANPR-2" or the videoAnalyticsName text). The
 * writers collect lines in the shared receipt list, push them to the IPos cameras in ipos, queue
 * finished receipts as SQL inserts, and check color and event rules. Matching event rules switch a
 * Condition on, and the IsOn getter reports that state once for the current scenario and then
 * resets it.
 */
using Quasaren.Common;
using Quasaren.Common.Interfaces;
using Quasaren.Forms.NBase_GUI.Forms;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

using Quasaren.Pos.PosDevice.Posnet;
using Quasaren.Pos.PosDevice;
using Quasaren.Common.Base;
using Quasaren.Common.Enums.InputOutput;
using System.Drawing;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Common.Static;
using Quasaren.Pos;

namespace Quasaren.Pos
{
    [Serializable]
    [XmlType("Pos")]
    [XmlInclude(typeof(LanPort))]
    [XmlInclude(typeof(ComPort))]
    [XmlInclude(typeof(List<long>))]
    public class Pos : QuasarenObject, IPosEngineList, IInput_Pos
    {
        [NonSerialized]
        public string ServerIp = "";
        /// <summary>
        /// Lock object shared by POSNETWriter and WriteRawLineToDB so that reserving a receipt
        /// index and queuing its inserts happen as one step; Connect replaces it with a new
        /// instance on every call.
        /// </summary>
        [NonSerialized]
        public object o = new object();
        /// <summary>
        /// Uzywane aby w przypadku kiedy drukarka paragonowa wysyla paragon w kilku ramkach to trigger stracimy dopiero
        /// na koniec transmisji
        /// </summary>
        [NonSerialized]
        private DateTime stampOSD = DateTime.Now;

        #region zmienne

        /// <summary>
        /// Event rules, each carrying its own ScenarioId and Events* settings; CheckEventsCondition
        /// switches them on or off, and GetIsOn, SetIsOn and GetLastStampNew act only on the ones
        /// whose ScenarioId matches the current scenario.
        /// </summary>
        public List<Condition> LCondition = new List<Condition>();
        #region ID

        /// <summary>
        /// Stored as long; the explicit IInput_Pos.Id narrows it to int with a cast.
        /// </summary>
        private long id;


        /// <summary>
        /// Holds the newest line while DefaultWriter flushes a receipt cut short by a repeated
        /// start line, so that line can open the next receipt.
        /// </summary>
        [NonSerialized] private Receipt_line_and_date temp = new Receipt_line_and_date();

        #endregion /ID

        #region Name

        private string name;

        #endregion / Name

        #region Lan

        /// <summary>
        /// Supplies _IpAddress and _Port to every TCP and UDP listener and is handed as a whole to
        /// ANPR_NumberOK.
        /// </summary>
        private LanPort lan;

        #endregion /Lan

        #region Com

        /// <summary>
        /// Serial settings read again by ComListener each time it reopens the port, so edits take
        /// effect at the next reconnect.
        /// </summary>
        private ComPort com;

        #endregion /Com

        #region StreamId

        /// <summary>
        /// Camera ids; the listeners resolve them into ipos through GetCameraById, and SendToClient
        /// uses them as the target stream ids for live text.
        /// </summary>
        private List<long> streamId;

        #endregion /StreamId

        #region IsComDevice

        /// <summary>
        /// Connect tests the three transport flags separately, so more than one can start a thread;
        /// the Pos(bool) constructor sets only the UDP flag.
        /// </summary>
        private bool isComDevice;

        #endregion /IsComDevice

        #region IsUDPDevice

        private bool isUDPDevice;

        #endregion /IsUDPDevice

        #region IsTCPDevice

        private bool isTCPDevice;

        #endregion /IsTCPDevice

        #region posType

        /// <summary>
        /// Selects the listener and writer; every comparison is an exact, case-sensitive string
        /// match against texts such as "Default", "POSNET", "THERMAL", "NUMBER-OK" and "ANPR-2".
        /// </summary>
        private string posType;

        #endregion /posType

        #region isOn

        public InputOutputState isOn;

        private DateTime lastOnStamp = DateTime.Now;

        #endregion /IsOn

        #region messageTemp

        /// <summary>
        /// Collects decoded TCP text in Default mode without a separator until a carriage return
        /// arrives; it is emptied after each flush.
        /// </summary>
        [NonSerialized] private string messageTemp = "";

        #endregion /messageTemp

        #region uposTab

        /// <summary>
        /// Pieces of messageTemp split on '\r', each passed on as a line when longer than one
        /// character.
        /// </summary>
        public string[] uposTab;

        #endregion /uposTab

        #region comPortTemp

        /// <summary>
        /// Recreated on each pass of ComListener's outer loop; Disconnect closes it, which ends the
        /// pending ReadLine or ReadChar.
        /// </summary>
        [NonSerialized] private SerialPort comPortTemp;

        #endregion /comPortTemp

        #region listener

        /// <summary>
        /// Server-mode listener for Default devices, rebuilt for every accepted connection and
        /// stopped by Disconnect.
        /// </summary>
        [NonSerialized] private TcpListener listener;


        #endregion /listener

        #region client

        /// <summary>
        /// The single accepted connection in Default server mode; only one client is served at a
        /// time.
        /// </summary>
        [NonSerialized] private TcpClient client;

        #endregion /client
        
        #region videoAnalyticsListener

        /// <summary>
        /// Listener for the video analytics type; the outer catch of its loop stops it and sets it
        /// to null so the next pass rebuilds it.
        /// </summary>
        [NonSerialized] private TcpListener videoAnalyticsListener;

        #endregion /videoAnalyticsListener

        #region clienttt

        /// <summary>
        /// Outgoing connection used by TCPListener_POSNET, closed and reopened on each pass of its
        /// outer loop.
        /// </summary>
        [NonSerialized] private TcpClient clienttt;

        #endregion /clienttt

        #region clientForDefault

        /// <summary>
        /// Outgoing connection for Default client mode, kept across passes and replaced only when
        /// it reports not connected or when a peek read shows the peer has closed.
        /// </summary>
        [NonSerialized] private TcpClient clientForDefault;

        #endregion /clientForDefault
        

        #region stream

        /// <summary>
        /// Stream read by DefaultListenerReadAndWriteOutput; both the client-mode and the
        /// server-mode loops assign it before calling that method.
        /// </summary>
        [NonSerialized] private NetworkStream stream;

        #endregion /stream

        #region newsock

        /// <summary>
        /// UDP socket bound to Lan._Port; Disconnect closes it so the blocking Receive gives up.
        /// </summary>
        [NonSerialized] private UdpClient newsock;

        #endregion /newsock

        #region data

        /// <summary>
        /// 1024-byte buffer for Default TCP reads without a separator; a fresh zeroed array is made
        /// before every read so the unused tail holds only NUL characters, which are later
        /// stripped.
        /// </summary>
        [NonSerialized] private Byte[] data = new Byte[1024];

        #endregion /data

        #region recv

        [NonSerialized] private Int32 recv = 0;

        #endregion /recv

        #region working

        /// <summary>
        /// Loop flag shared by every listener; Connect sets it true before starting a thread,
        /// Disconnect sets it false, and the listeners set it true again when they (re)open.
        /// </summary>
        [NonSerialized] private bool working;

        #endregion /working

        #region ignoredList

        [NonSerialized] List<string> ignoredList;

        #endregion /ignoredList

        #region newLineChar

        [NonSerialized] private char newLineChar;

        #endregion /newLineChar

        #region receiptsEndLine

        /// <summary>
        /// Text that marks the end of a receipt for Default devices without a separator; a line
        /// containing it flushes the buffered receipt.
        /// </summary>
        private string receiptsEndLine;

        #endregion /receiptsEndLine

        #region receiptsStartLine

        /// <summary>
        /// Text that marks the start of a receipt; when it occurs twice in the buffer DefaultWriter
        /// treats the earlier receipt as cut off.
        /// </summary>
        private string receiptsStartLine;

        #endregion /receiptsStartLine

        #region thermal_kasa

        /// <summary>
        /// Passed to the ThermalTransaction constructor the first time ThermalWriter runs; later
        /// changes do not reach an existing transaction.
        /// </summary>
        [NonSerialized] public string thermal_kasa = "empty";

        #endregion /thermal_kasa

        #region thermal_kasjer

        [NonSerialized] public string thermal_kasjer = "empty";

        #endregion /thermal_kasjer

        #region receipt

        /// <summary>
        /// Lines of the receipt in progress with their timestamps; writers clear it after writing a
        /// receipt, or drop it once it exceeds 100 lines (Default) or 500 lines (POSNET).
        /// </summary>
        [NonSerialized] public List<Receipt_line_and_date> receipt;

        #endregion /receipt

        /// <summary>
        /// Text condition used only for "Default" devices; a line that matches it is shown in red,
        /// and rules of one character or less are ignored.
        /// </summary>
        public string colorEventRule;
        /// <summary>
        /// CheckEventsCondition reads the triggerEventRule of each Condition in LCondition, not
        /// this field.
        /// </summary>
        public string triggerEventRule;
        /// <summary>
        /// Last camera looked up from StreamId; the writers update its
        /// CameraStats.TimeStampLastComunicate when the color bar is active, so after a lookup loop
        /// it is the camera of the last id, IPos or not.
        /// </summary>
        [NonSerialized] ICamera ic;

        [XmlIgnore]
        public ICamera ICamera
        {
            get { return ic; }
            set { ic = value; }
        }

        /// <summary>
        /// Cameras that can show POS lines; every writer adds its lines to each entry.
        /// </summary>
        [NonSerialized] private List<IPos> ipos;

        /// <summary>
        /// Listener thread; Connect waits for the previous one before replacing it.
        /// </summary>
        [NonSerialized] private Thread t;
        #region color

        /// <summary>
        /// Line color used by the video analytics, thermal and NumberOk writers; the first two set
        /// it to yellow before adding lines.
        /// </summary>
        [NonSerialized] public Color color = new Color();

        #endregion /color

        #region thermal_transaction

        [NonSerialized] public ThermalTransaction thermal_transaction;

        #endregion /thermal_transaction



        
        /// <summary>
        /// Color rules for "POSNET" devices; ColorsChoiceParserMethod picks which group
        /// CheckColorCondition checks, and the price, value, discount and PLU texts are numeric
        /// conditions compared against amounts converted by ConvertToGrosz.
        /// </summary>
        public string ColorsCena;
        public string ColorsWartosc;
        public string ColorsRabat;
        public int ColorsRabatTyp;
        public string ColorsKasjer;
        public string ColorsNazwaTowaru;
        public string ColorsPLU;
        public string ColorsWithThisWord;
        /// <summary>
        /// 1 sale or reversal, 2 cashier login or logout, 3 payment or cash out, 4 drawer, 5
        /// package start, completion or cancellation, 6 discount; any other value never gives red.
        /// </summary>
        public int ColorsChoiceParserMethod;
        public bool ColorsZakonczone = true;
        public bool ColorsRozpoczecie = true;
        public bool ColorsAnulowane = true;
        public bool ColorsLogowanie = true;
        public bool ColorsWylogowanie = true;
        public bool ColorsWplata = true;
        public bool ColorsWyplata = true;
        public bool ColorsStornowanie = true;
        public bool ColorsAnulowanieParagonu = true;

        /// <summary>
        /// Per-device copies of the event settings; CheckEventsCondition reads the same-named
        /// members of each Condition instead.
        /// </summary>
        public string EventsCena;
        public string EventsWartosc;
        public string EventsRabat;
        public int EventsRabatTyp;
        public string EventsKasjer;
        public string EventsNazwaTowaru;
        public string EventsPLU;
        public string EventsWithThisWord;
        public int EventsChoiceParserMethod;
        public bool EventsZakonczone = true;
        public bool EventsRozpoczecie = true;
        public bool EventsAnulowane = true;
        public bool EventsLogowanie = true;
        public bool EventsWylogowanie = true;
        public bool EventsWplata = true;
        public bool EventsWyplata = true;
        public bool EventsStornowanie = true;
        public bool EventsAnulowanieSprzedazy = true;

        public string ThermalColorsPrice;
        public string ThermalColorsValue;
        public string ThermalColorsName = "";
        public string ThermalColorsCount = "";
        public string ThermalColorsCashier;
        public string ThermalColorsCashMachine;
        public int ThermalColorsOperationType = 1;
        public bool ThermalColorsStorno;

        public string NumberOkColorsPlateValue = "";
        public string NumberOkColorsCountryValue = "";
        public bool NumberOkColorsAllowedValue = false;
        public NumberOkAccessor NumberOkColorsAccessValue = NumberOkAccessor.ACCESS;
        public NumberOkDirection NumberOkColorsDirectionValue = NumberOkDirection.RIGHT;
        public bool NumberOkColorsEnabledValue = false;

        /// <summary>
        /// Column captions paired with flags that mark whether each column is selected; captions
        /// default to StaticTexts values.
        /// </summary>
        public string NumberOkPlateText = StaticTexts.text_plate;
        public bool NumberOkPlateSelected = true;
        public string NumberOkCountryText = StaticTexts.text_country;
        public bool NumberOkCountrySelected = false;
        public string NumberOkAccessText = StaticTexts.text_access;
        public bool NumberOkAccessSelected = true;
        public string NumberOkDirectionText = StaticTexts.text_direction;
        public bool NumberOkDirectionSelected = false;
        public string NumberOkZoneText = StaticTexts.text_zone;
        public bool NumberOkZoneSelected = false;
        public string NumberOkConfidenceText = StaticTexts.text_confidence;
        public bool NumberOkConfidenceSelected = false;
        public string NumberOkDescriptionText = StaticTexts.text_description;
        public bool NumberOkDescriptionSelected = false;
        public string NumberOkStatusText = StaticTexts.text_status;
        public bool NumberOkStatusSelected = true;
        public string NumberOkDateAndTimeText = StaticTexts.text_dateAndTime;
        public bool NumberOkDateAndTimeSelected = true;

        /// <summary>
        /// This text also serves as the PosType value that selects the video analytics listener and
        /// writer, so changing it changes which PosType triggers that path.
        /// </summary>
        public string videoAnalyticsName = StaticTexts.text_videoAnalyticsName;
        public string videoAnalyticsObjectIDString = StaticTexts.text_videoAnalyticsObjectIDString;
        public string videoAnalyticsTypeString = StaticTexts.text_videoAnalyticsTypeString;
        public string videoAnalyticsChannelNumberString = StaticTexts.text_videoAnalyticsChannelNumberString;
        public string videoAnalyticsValueString = StaticTexts.text_videoAnalyticsValueString;
        public string videoAnalyticsTimestampString = StaticTexts.text_videoAnalyticsTimestampString;
        public string videoAnalyticsPhotoString = StaticTexts.text_videoAnalyticsPhotoString;

        /// <summary>
        /// Created on demand by the ANPR2_Settings getter.
        /// </summary>
        private PosDevice.ANPR_Settings anpr2_Settings;

        public PosDevice.ANPR_Settings ANPR2_Settings
        {
            get
            {
                // Lazy creation means the getter never returns null, even after a deserialized
                // object leaves the field empty.
                if (anpr2_Settings == null)
                    anpr2_Settings = new PosDevice.ANPR_Settings();

                return anpr2_Settings;
            }
            set { anpr2_Settings = value; }
        }

        /// <summary>
        /// Stored inverted behind IsDefaultInServerMode, so the default false means server mode.
        /// </summary>
        private bool isDefaultInClientMode = false;
        #endregion /zmienne
        /// <summary>
        /// Public parameterless constructor, which XmlSerializer needs; fields keep their
        /// initializer values.
        /// </summary>
        public Pos()
        {

        }
        
        /// <param name="_name">name</param>
        /// <param name="_com">Uart</param>
        /// <param name="_lan">Lan</param>
        public Pos(int _id, string _name, LanPort _lan, ComPort _com, List<long> _streamid, bool _iscomdevice, bool _isudpdevice, bool _istcpdevice, List<string> _ignoredList, char _newLinechar, string _receiptsEndLine, string _posType, string _highlight)
        {
            #region konstruktor

            id = _id;

            name = _name;

            lan = _lan;

            com = _com;

            streamId = _streamid;

            isComDevice = _iscomdevice;

            isUDPDevice = _isudpdevice;

            isTCPDevice = _istcpdevice;

            ignoredList = _ignoredList;

            // Stored here, while the listeners pick their line endings from PosType and Separator.
            newLineChar = _newLinechar;

            receiptsEndLine = _receiptsEndLine;

            PosType = _posType;

            HighLihgt = _highlight;

            #endregion /konstruktor

        }
        /// <summary>
        /// Domyslnie ustawia ze pos jest UDP
        /// </summary>
        /// <param name="p"> zeby nie bylo dwoch konstruktorow z jednym argumentem </param>
        public Pos(bool p)
        {
            #region konstruktor

            Id = 0;

            // Id was just set to 0, so the name is "Default0".
            Name = "Default" + id;

            IsComDevice = false;

            IsUDPDevice = true;

            IsTCPDevice = false;

            Com = new ComPort(true);

            Lan = new LanPort(true);

            IgnoredList = new List<string>();

            posType = "Default";

            HighLihgt = "";

            #endregion /konstruktor
        }
        /// <summary>
        /// Hands Poss to the base class but sets this instance's own fields to the same defaults as
        /// Pos(bool), not to Poss's values.
        /// </summary>
        public Pos(Pos Poss) : base(Poss)
        {
            #region konstruktor

            Id = 0;

            Name = "Default" + id;

            IsComDevice = false;

            IsUDPDevice = true;

            IsTCPDevice = false;

            Com = new ComPort(true);

            Lan = new LanPort(true);

            IgnoredList = new List<string>();

            posType = "Default";

            HighLihgt = "";

            #endregion /konstruktor
        }

        /// <summary>
        /// Uruchamianie Pos'ow
        /// </summary>
        public void Connect()
        {

            // A new lock object means any thread still holding the old one no longer blocks
            // writers of the new session.
            o = new object();
            // Waits for the old thread: the loop runs while the count is at most 80, so a thread
            // that never exits costs 81 sleeps of 30 ms, about 2.4 s, leaves the count at 81 and
            // is then aborted.
            int sleepTimeCount = 0;
            int sleepTimeMax = 80;

            // The old thread leaves its loop only after working has been cleared, which Disconnect
            // does; without that call the full wait always passes.
            if (t != null)
                while (t.IsAlive && sleepTimeCount <= sleepTimeMax)
                {
                    Thread.Sleep(30);
                    sleepTimeCount++;
                }

            if (sleepTimeCount >= sleepTimeMax) t.Abort();

            // Set before any thread starts so the new listener's loop condition is true from its
            // first check.
            working = true;
            if (IsComDevice)
            {
                if (t != null)
                    if (t.IsAlive)
                        t.Abort();

                t = new Thread(ComListener);
                t.IsBackground = true;
                t.Start();
            }
            // Not an else branch: with several flags set, each transport gets its own thread and t
            // keeps only the last one.
            if (IsUDPDevice)
            {
                t = new Thread(UDPListener);
                t.IsBackground = true;
                t.Start();
            }
            if (IsTCPDevice)
            {
                t = new Thread(TCPListener);
                t.IsBackground = true;
                t.Start();
            }
        }
        /// <summary>
        /// Closing the port or socket makes blocking calls such as Receive and AcceptTcpClient
        /// throw, so the listener threads reach their loop check and see working false.
        /// </summary>
        public void Disconnect()
        {

            if (IsComDevice)
            {
                working = false;
                if (comPortTemp != null) comPortTemp.Close();
            }
            if (IsUDPDevice)
            {
                working = false;
                if (newsock != null) newsock.Close();

            }
            if (IsTCPDevice)
            {
                working = false;
                if (listener != null) listener.Stop();
                if (client != null) client.Close();                
                if (videoAnalyticsListener != null) videoAnalyticsListener.Stop();
            }

        }

        #region Listenery

        /// <summary>
        /// Listnener kt√≥ry czeka na informacje jak na porcie przyjdzie
        /// </summary>
        private void ComListener()
        {

            // Declared outside the loops, so a partial thermal frame survives a reconnect.
            String data = "";
            while (working)
                try
                {
                    comPortTemp = new SerialPort(Com._PortName, Com._BaudRate, (Parity)Com._Parity, Com._DataBits, (StopBits)Com._StopBits);

                    // The 1.5 s timeout makes ReadLine and ReadChar throw TimeoutException on
                    // silence, letting the inner loop check working regularly.
                    comPortTemp.ReadTimeout = 1500;//* max czas oczekiwania na transmisje odczytu
                    comPortTemp.Encoding = Encoding.UTF8;

                    // Thermal and POSNET printers are read with code page 1250 instead of UTF-8.
                    if (posType == "THERMAL" || posType == "POSNET")
                        comPortTemp.Encoding = Encoding.GetEncoding(1250);

                    ipos = new List<IPos>();

                    if (StreamId != null)
                        foreach (long _id in StreamId)
                        {
                            ic = Root.BaseQuasarenRoot.Devices.GetCameraById((int)_id);//* dodajemy kamre z listy
                            if (ic is IPos)
                                ipos.Add((IPos)ic);
                        }


                    // Any failure here or later in the pass goes to the outer catch, which closes
                    // the port and retries after about 200 ms.
                    comPortTemp.Open();
                    working = true;

                    // Line-based devices; ReadLine splits on NewLine and the result is passed on
                    // as one message.
                    if (PosType == "Default" || PosType == "POSNET")
                    {

                        receipt = new List<Receipt_line_and_date>();

                        // POSNET frames end with "\n", other line-based devices with "\r"; Default
                        // devices with a separator use the separator text instead.
                        if (PosType == "POSNET")
                            comPortTemp.NewLine = "\n";
                        else
                            comPortTemp.NewLine = "\r";

                        if (Separator && posType == "Default") comPortTemp.NewLine = StaticTools.GetSeparatorByIndex(SelectedSeparator);

                        while (working)
                        {
                            try
                            {
                                // ReadLine drops the NewLine text itself; the two Replace calls
                                // remove any other CR or LF left inside the line.
                                data = comPortTemp.ReadLine();
                                data = data.Replace("\n", "");
                                data = data.Replace("\r", "");
                                RecognizeDeviceAndSelectWriteMethod(data);
                            }
                            catch (TimeoutException)
                            {
                            }
                            catch (ArgumentNullException)
                            {
                            }
                        }
                        comPortTemp.Close();
                    }
                    else if (PosType == "THERMAL")
                    {
                        // x holds the previous character and starts as 'o' so the first character
                        // cannot complete a frame.
                        char z, x = 'o';
                        while (working)
                        {
                            try
                            {
                                int temp = comPortTemp.ReadChar();
                                z = ThermalTextAndDataConverters.MazoviaEncoder(temp);
                                data += z;
                                // A frame ends when a backslash follows character 27; the whole
                                // text up to and including both characters is passed on, then the
                                // buffer restarts.
                                if (z == '\\' && x == (char)27)
                                {
                                    RecognizeDeviceAndSelectWriteMethod(data);
                                    data = "";
                                }
                                x = z;
                            }
                            catch (TimeoutException)
                            {
                            }
                            catch (ArgumentNullException)
                            {
                            }
                        }
                        comPortTemp.Close();
                    }
                }
                catch
                {
                    // The error box and the thread abort run only when closing the port itself
                    // throws UnauthorizedAccessException; other failures just wait and retry.
                    try
                    {
                        if (comPortTemp != null) comPortTemp.Close();
                        Thread.Sleep(100);
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                        NMessageBox.ShowF("Serial port access error");
                        t.Abort();


                    }
                }
                finally
                {
                    Thread.Sleep(100);
                }
        }


        /// <summary>
        /// Wszystko bardzo proste dostajemy udpeczka i wpisujemy do bazy
        /// </summary>
        private void UDPListener()
        {
            while (working)
            {
                try
                {

                    // Listens on every local address at Lan._Port; an earlier socket is closed
                    // first so the port can be bound again.
                    var ip = new IPEndPoint(IPAddress.Any, Lan._Port);
                    if (newsock != null)
                    {
                        newsock.Close();
                        newsock = null;
                    }
                    newsock = new UdpClient(ip);
                    // Receives the sender's address; datagrams from any sender are accepted.
                    var sender = new IPEndPoint(IPAddress.Any, 0);

                    ipos = new List<IPos>();

                    if (StreamId != null)
                        foreach (long _id in StreamId)
                        {
                            ic = Root.BaseQuasarenRoot.Devices.GetCameraById((int)_id);
                            if (ic is IPos)
                                ipos.Add((IPos)ic);
                        }
                    working = true;
                    receipt = new List<Receipt_line_and_date>();
                    while (working)
                    {
                        try
                        {
                            // Each datagram is decoded as UTF-8 and handled as one message;
                            // Receive blocks until data arrives or the socket is closed, and that
                            // exception leaves through the outer catch.
                            RecognizeDeviceAndSelectWriteMethod(Encoding.UTF8.GetString(newsock.Receive(ref sender)));
                        }
                        catch (ArgumentNullException)
                        {
                        }
                        catch (TimeoutException)
                        {
                        }
                        finally
                        {
                            // Short pause after every datagram, including after a handled
                            // exception.
                            Thread.Sleep(5);
                        }
                    }

                    newsock.Close();
                }
                catch (Exception)
                {
                }
                finally
                {
                    Thread.Sleep(100);
                }
            }
        }
        #region TCP

        private void TCPListener()
        {
            // Builds the camera list once before choosing a mode; each mode then runs its own loop
            // until working is cleared.
            UpdateIPosStreamsList();

            #region posnet
            // "NUMBER-OK" and "ANPR-2" share the ANPR listener; any other value, such as
            // "THERMAL", matches no branch and the thread ends at once.
            if (posType == "Default")
            {
                if (IsDefaultInServerMode)
                    TCPListener_Default_ServerMode();
                else
                    TCPListener_Default_ClientMode();
            }
            else
                if (posType == "POSNET")
                TCPListener_POSNET();
            else
                if (posType == "NUMBER-OK")
                TCPListener_ANPR();
            else
                if (posType == "ANPR-2")
                TCPListener_ANPR();
            else
                if (posType == videoAnalyticsName)
            {
                TCPListener_VideoAnaliticsName();
            }
        }
        #endregion

        #region common

        /// <summary>
        /// Rebuilds ipos from StreamId, keeping only cameras that implement IPos; ic is left
        /// holding the camera of the last id.
        /// </summary>
        private void UpdateIPosStreamsList()
        {
            ipos = new List<IPos>();

            if (StreamId != null)
                foreach (long _id in StreamId)
                {
                    ic = Root.BaseQuasarenRoot.Devices.GetCameraById((int)_id);
                    if (ic is IPos)
                        ipos.Add((IPos)ic);
                }
        }

        #endregion

        #region Client mode

        /// <summary>
        /// Connects out to the device at Lan._IpAddress and Lan._Port, reconnecting after 100 ms
        /// whenever the read loop returns or throws.
        /// </summary>
        private void TCPListener_Default_ClientMode()
        {
            while (working)
            {
                try
                {
                    // Connected reflects only the last socket operation, so a peer that has closed
                    // can still look connected; the peek check below catches that case.
                    if (clientForDefault == null || !clientForDefault.Connected)
                        clientForDefault = new TcpClient(Lan._IpAddress, Lan._Port);
                    if (IsClientDisconnected(clientForDefault))
                    {
                        clientForDefault.Close();
                        clientForDefault = new TcpClient(Lan._IpAddress, Lan._Port);
                    }

                    stream = clientForDefault.GetStream();
                    // These short timeouts are replaced at once, because
                    // DefaultListenerReadAndWriteOutput sets ReadTimeout to 500 ms.
                    stream.ReadTimeout = 1;
                    stream.WriteTimeout = 1;

                    DefaultListenerReadAndWriteOutput();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }


                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Poll(0, SelectRead) is true when data is waiting or the peer has closed; a peek then
        /// returns 0 bytes only for an orderly close, so pending data gives false and nothing is
        /// consumed.
        /// </summary>
        private bool IsClientDisconnected(TcpClient client)
        {
            if (client.Client.Poll(0, SelectMode.SelectRead))
            {
                byte[] buff = new byte[1];
                if (client.Client.Receive(buff, SocketFlags.Peek) == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        #endregion

        #region Server mode

        /// <summary>
        /// Serves one device connection at a time: binds Lan._Port, blocks in AcceptTcpClient,
        /// reads until the session ends, then tears everything down and binds again.
        /// </summary>
        private void TCPListener_Default_ServerMode()
        {
            DateTime lastLogTime = DateTime.MinValue;

            while (working)
            {
                try
                {
                    // Stops the previous listener and client first so binding the same port can
                    // succeed.
                    if (listener != null) listener.Stop();
                    if (client != null) client.Close();


                    listener = new TcpListener(IPAddress.Any, Lan._Port);
                    listener.Start();

                    if (Root.Setup.PosLogger)
                        Root.LogSystemObject.AddLogException("Pos:" + Name + " port:" + Lan._Port + " operation: Waiting for tcpClient");

                    // Blocks until a device connects or Disconnect stops the listener, which
                    // throws into the catch below.
                    client = listener.AcceptTcpClient();

                    if (Root.Setup.PosLogger)
                        Root.LogSystemObject.AddLogException("Pos:" + Name + " port:" + Lan._Port + " operation: Client connected");


                    stream = client.GetStream();

                    DefaultListenerReadAndWriteOutput();


                    listener.Stop();
                    client.Close();

                    if (Root.Setup.PosLogger)
                        Root.LogSystemObject.AddLogException("Pos:" + Name + " port:" + Lan._Port + " operation: Connection stopped ");


                }
                catch (Exception e)
                {
                    string a = e.Message;

                    if (Root.Setup.PosLogger)
                        Root.LogSystemObject.AddLogException("Pos:" + Name + " port:" + Lan._Port + " operation: Error in connection  exception:" + e);
                }
                // A second stop covers the case where an exception skipped the stop inside the
                // try; a failure here is only logged when PosLogger is on.
                try
                {
                    listener.Stop();
                }
                catch (Exception e)
                {
                    if (Root.Setup.PosLogger)
                        Root.LogSystemObject.AddLogException("Pos:" + Name + " port:" + Lan._Port + " operation: Error durring stopping listener  exception:" + e);
                }
                if (client != null) client.Close();

                Thread.Sleep(5);
            }
        }
        #endregion
        /// <summary>
        /// Returns false when Poll reports the socket readable but nothing is available, which
        /// means the peer closed, or when Poll throws SocketException; a socket with nothing
        /// pending returns true.
        /// </summary>
        public static bool IsSocketCanRead(Socket socket)
        {
            try
            {
                // Example: peer closed gives Poll true and Available 0, so !(true && true) is
                // false; an idle open socket gives Poll false, so the result is true.
                return !(socket.Poll(1, SelectMode.SelectRead) && socket.Available == 0);
            }
            catch (SocketException) { return false; }
        }

        #region common to clinet and server modes

        /// <summary>
        /// Shared read loop for Default devices: with Separator on it reads byte by byte and cuts
        /// frames at the separator text, otherwise it reads blocks and cuts lines at '\r'. It
        /// returns when the stream ends or the connection check fails.
        /// </summary>
        private void DefaultListenerReadAndWriteOutput()
        {
            working = true;
            string data = "";
            int b = -1;

            // After 500 ms without data ReadByte throws IOException; the handler then checks the
            // connection and, if alive, tries again after 10 ms.
            stream.ReadTimeout = 500;

            while (working)
            {
                if (Separator)
                {
                    try
                    {
                        // ReadByte returns -1 only at end of stream, which ends the session below.
                        b = stream.ReadByte();
                    }
                    catch (System.IO.IOException)
                    {
                        
                        var isSocketCanRead = IsSocketCanRead(listener.Server);
                        var isSocketConnceted = client.Client.Connected;
                        
                        // connection is dead, close it
                        if (!isSocketCanRead || !isSocketConnceted)
                        {
                            if (Quasaren.Common.Root.Setup.PosLogger)
                                Quasaren.Common.Root.LogSystemObject.AddLogException("Pos:" + Name + " port:" + Lan._Port + " operation: Socket can't read ");
                            
                            return;
                        }
                        
                        Thread.Sleep(10);
                        continue;
                    }
                    
                    try
                    {
                        // Convert.ToChar maps each byte to the character with the same code, so
                        // text is taken one byte per character rather than decoded as UTF-8.
                        if (b != -1)
                            data += Convert.ToChar(b).ToString();
                        else
                        {
                            if (Quasaren.Common.Root.Setup.PosLogger)
                                Quasaren.Common.Root.LogSystemObject.AddLogException("Pos:" + Name + " port:" + Lan._Port + " operation: End of stream");

                            return;
                        }

                        // The frame, separator included, is passed on as soon as the gathered text
                        // contains the separator; for example with a separator ";" the bytes A, B,
                        // ; give one call with "AB;".
                        if (data.Contains(StaticTools.GetSeparatorByIndex(SelectedSeparator)))
                        {
                            RecognizeDeviceAndSelectWriteMethod(data);
                            data = "";
                        }
                    }
                    catch (Exception e)
                    {
                        // A failed conversion or handling waits 2 s and drops the partial frame.
                        Thread.Sleep(2000);
                        data = "";
                        if (Quasaren.Common.Root.Setup.PosLogger)
                            Quasaren.Common.Root.LogSystemObject.AddLogException("Pos:" + Name + " port:" + Lan._Port + " operation: Exception durring parse byte to char :" + b + " exception:" + e);
                    }
                }
                else
                {
                    try
                    {
                        this.data = new Byte[1024];
                        // Read blocks up to the 500 ms timeout; a timeout throws and is logged by
                        // the last catch, then the loop goes on.
                        recv = stream.Read(this.data, 0, this.data.Length);

                        if (recv > 0)
                        {
                            // The whole buffer is decoded, not just recv bytes; the zero padding
                            // turns into NUL characters removed on the next line.
                            messageTemp += Encoding.UTF8.GetString(this.data);

                            messageTemp = messageTemp.Replace("\0", "");
                            // Example: "AB\r\n\tCD\r" loses its LF, splits into "AB", "\tCD" and
                            // "", and gives two calls, "AB" and "CD" with its leading tab removed.
                            if (messageTemp.Contains("\r\n") || messageTemp.Contains("\r"))
                            {
                                messageTemp = messageTemp.Replace("\n", "");
                                uposTab = messageTemp.Split('\r');
                                try
                                {
                                    // Every piece longer than one character is passed on,
                                    // including any text after the last '\r', and messageTemp is
                                    // then emptied.
                                    foreach (string c in uposTab)
                                        if (c.Length > 1)
                                        {
                                            if (c[0] == '\t')
                                                RecognizeDeviceAndSelectWriteMethod(c.Substring(1, c.Length - 1));
                                            else
                                                RecognizeDeviceAndSelectWriteMethod(c);
                                        }
                                }
                                catch
                                {
                                }
                                messageTemp = "";
                            }
                        }
                        else
                            return;
                    }
                    catch (ArgumentNullException ex)
                    {
                        Thread.Sleep(5);
                        if (Quasaren.Common.Root.Setup.PosLogger)
                            Quasaren.Common.Root.LogSystemObject.AddLogException("Pos:" + Name + " port:" + Lan._Port + " operation: Error in connection  exception:" + ex);
                    }
                    catch (Exception ex)
                    {
                        if (Quasaren.Common.Root.Setup.PosLogger)
                            Quasaren.Common.Root.LogSystemObject.AddLogException("Pos:" + Name + " port:" + Lan._Port + " operation: Error in connection  exception:" + ex);

                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Connects out to a POSNET device and reads whatever has arrived, reconnecting after 100
        /// ms when the peer closes or an error occurs.
        /// </summary>
        private void TCPListener_POSNET()
        {
            while (working)
            {
                try
                {
                    if (clienttt != null) clienttt.Close();

                    clienttt = new TcpClient(Lan._IpAddress, Lan._Port);
                    // Also stores the stream in the field, while the reads below use the local
                    // stream variable.
                    this.stream = clienttt.GetStream();

                    working = true;
                    byte[] data = new Byte[1024];
                    string text;
                    NetworkStream stream = clienttt.GetStream();

                    int bytes = 0;

                    stream.ReadTimeout = 1;

                    while (working)
                    {
                        try
                        {
                            // A closed peer ends the inner loop so the connection is closed and
                            // reopened.
                            if (IsClientDisconnected(clienttt))
                            {
                                break;
                            }
                            else
                                if (stream.DataAvailable)
                            {
                                // Each chunk of up to 1024 bytes is decoded with code page 1250,
                                // LF becomes a space and NUL is removed, so a frame split across
                                // two chunks arrives as two messages.
                                data = new Byte[1024];

                                bytes = stream.Read(data, 0, data.Length);

                                text = Encoding.GetEncoding(1250).GetString(data, 0, bytes);
                                text = text.Replace('\n', ' ');
                                RecognizeDeviceAndSelectWriteMethod(text.Replace("\0", ""));
                            }
                            else
                            {
                                // With no data waiting the loop sleeps 500 ms, so new data can
                                // wait up to half a second before it is read.
                                Thread.Sleep(500);
                            }
                        }
                        catch (ArgumentNullException)
                        {
                            Thread.Sleep(5);
                        }
                    }
                    clienttt.Close();

                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
                if (clienttt != null) clienttt.Close();

                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Accepts one connection per message: it reads until the sender closes or a read fails,
        /// hands the whole text over as one message and closes that connection.
        /// </summary>
        private void TCPListener_VideoAnaliticsName()
        {
            while (working)
                try
                {
                    if (videoAnalyticsListener != null) videoAnalyticsListener.Stop();
                    videoAnalyticsListener = new TcpListener(IPAddress.Any, Lan._Port);

                    if (videoAnalyticsListener != null)
                    {
                        videoAnalyticsListener.Start();

                        while (working)
                            try
                            {

                                TcpClient l_client = videoAnalyticsListener.AcceptTcpClient();
                                if (l_client != null)
                                {
                                    NetworkStream l_stream = l_client.GetStream();
                                    // With the 1 s timeout a silent sender ends the read through
                                    // the catch, and the text gathered so far is still passed on.
                                    l_stream.ReadTimeout = 1000;

                                    string clientMessage = "";
                                    byte[] data = new byte[2048];

                                    int recv = l_stream.Read(data, 0, data.Length);

                                    while (recv > 0)
                                    {
                                        try
                                        {
                                            clientMessage += Encoding.UTF8.GetString(data, 0, recv);

                                            recv = l_stream.Read(data, 0, data.Length);
                                        }
                                        catch
                                        {
                                            break;
                                        }
                                    }

                                    RecognizeDeviceAndSelectWriteMethod(clientMessage.Replace("\0", ""));

                                    l_client.Close();
                                }
                            }
                            catch (Exception)
                            {
                                // Any failure with one connection waits 500 ms and goes back to
                                // accepting.
                                if (client != null) client.Close();
                                Thread.Sleep(500);
                            }
                    }
                }
                catch (Exception)
                {
                    // Stopping and clearing the listener lets the next pass create a fresh one on
                    // Lan._Port.
                    if (videoAnalyticsListener != null)
                    {
                        videoAnalyticsListener.Stop();
                        videoAnalyticsListener = null;
                    }
                    Thread.Sleep(500);
                }
        }

        #region ANPR
        /// <summary>
        /// Opens an ANPR_NumberOK session on lan, sends its header frame once, then hands each good
        /// response to NumberOkWriter every 50 ms; a bad read or exception closes the session and a
        /// new one starts after 500 ms.
        /// </summary>
        private void TCPListener_ANPR()
        {
            while (working)
            {
                try
                {
                    ANPR_NumberOK anpr = new ANPR_NumberOK(lan);

                    anpr.WritePacketHeaderFrame();

                    while (working)
                    {
                        if (anpr.ReadIsGood())
                        {
                            if (!working)
                                break;
                            NumberOkWriter(anpr.LastDataResponse);
                        }
                        else
                            break;

                        Thread.Sleep(50);
                    }

                    anpr.Close();
                }
                catch (Exception)
                {
                }

                Thread.Sleep(500);
            }
        }
        #endregion /NumberOK

        #endregion /TCP

        #endregion /Listenery

        #region Writery
        /// <summary>
        /// Entry point for every received message: records the time, strips control characters,
        /// updates camera stats and dispatches by PosType.
        /// </summary>
        private void RecognizeDeviceAndSelectWriteMethod(string message)
        {
            // Used so that a receipt sent in several frames keeps its trigger until the last
            // frame.
            stampOSD = System.DateTime.Now;

            // NUMBER-OK gets the unfiltered text because NumberOkWriter splits on character 3,
            // which RemoveWrongCharacters deletes.
            var rawMessage = message;
            message = RemoveWrongCharacters(message);

            // Only messages longer than three characters after filtering count as communication
            // for the camera's stats.
            if (Pos_engine.Instance.PosColorBarActive)
                if (message.Length > 3) ic.CameraStats.TimeStampLastComunicate = DateTime.Now;

            // For the video analytics type the else branch below still runs, but it calls a writer
            // only when posType is "POSNET" or "Default".
            if (PosType == videoAnalyticsName)
                VideoAnalyticsWriter(message);

            if (PosType == "NUMBER-OK")
                NumberOkWriter(rawMessage);
            else
                if (posType == "THERMAL")
                ThermalWriter(message);
            else //tryb zwykly i posnet
            {
                string[] uposLines = message.Split('\r');

                #region test
                // Default devices with a separator get the whole frame at once, since the listener
                // already cut it at the separator.
                if (Separator && posType == "Default")
                {
                    DefaultWriter(message);
                }
                else
                {
                    foreach (string item in uposLines)
                    {
                        // With more than two pieces every piece waits 100 ms first; for example
                        // "A\rB\rC" yields three pieces and 300 ms of delay.
                        if (uposLines.Length > 2) Thread.Sleep(100);

                        // Pieces of two characters or less are dropped.
                        if (item.Length > 2)
                            if (item != null && posType != null)
                            {
                                if (posType == "POSNET")
                                    POSNETWriter(item);
                                if (PosType == "Default")
                                    DefaultWriter(item);
                            }
                    }
                }
                #endregion /test
            }
        }

        /// <summary>
        /// Removes seven specific control characters, NUL among them, from every message before it
        /// is parsed or displayed.
        /// </summary>
        public string RemoveWrongCharacters(string message)
        {
            message = message.Replace(((char)0x10).ToString(), "");
            message = message.Replace(((char)0x05).ToString(), "");
            message = message.Replace(((char)0x18).ToString(), "");
            message = message.Replace(((char)0x07).ToString(), "");
            message = message.Replace(((char)0x02).ToString(), "");
            message = message.Replace(((char)0x03).ToString(), "");
            message = message.Replace(((char)0x00).ToString(), "");

            return message;
        }

        #region w Serwerze

        /// <summary>
        /// Only messages longer than 50 characters are used: the raw text goes to the live queue,
        /// and each line from VideoAnalyticsParser goes in yellow to every camera in ipos.
        /// </summary>
        private void VideoAnalyticsWriter(string clientMessage)
        {
            if (clientMessage.Length > 50)
            {
                if (receipt == null)
                    receipt = new List<Receipt_line_and_date>();

                color = System.Drawing.Color.Yellow;

                SendToClient(clientMessage);

                List<string> liniajedna = Pos_engine.VideoAnalyticsParser(clientMessage, true, this);

                foreach (IPos pos in ipos)
                {
                    foreach (var text in liniajedna)
                        pos.AddPosLine(new PosListView(text, color));
                }
            }
        }

        /// <summary>
        /// Splits the raw ANPR text on character 3, logs and saves the pieces, parses each piece of
        /// 3 to 1499 characters and sends the resulting lines to the cameras.
        /// </summary>
        private void NumberOkWriter(string message)
        {
            string[] tabANPRLines = message.Split(Convert.ToChar(0x03));

            DeveloperMenager.Log(message);
            DeveloperMenager.SaveFile(tabANPRLines, "ANPR");

            foreach (var line in tabANPRLines)
            {
                if (line.Length > 2 && line.Length < 1500)
                {
                    if (Pos_engine.Instance.PosColorBarActive)
                        ic.CameraStats.TimeStampLastComunicate = DateTime.Now;

                    // ANPR-2 devices take their channel from the stored ANPR-2 communication
                    // settings instead of NumberOkChannel's current value.
                    if (posType == "ANPR-2")
                        NumberOkChannel = anpr2_Settings.CommunicationSettings.ChannelNumber;

                    var anprs = Pos_engine.ANPRParser_ForSerwer(line, this, NumberOkChannel).Split('\n').ToList();

                    // The parser returning "" splits into one empty string; such pieces are
                    // neither sent nor shown.
                    bool isEmpty = anprs != null && anprs.Count == 1 && anprs[0] == "";

                    if (!isEmpty)
                    {
                        // With several parsed lines whose first one is empty, the piece is not
                        // sent to the live queue but every line is still shown on the cameras.
                        if (anprs?.Count > 0 && anprs[0] != "")
                            SendToClient(line, true);


                        foreach (var device in ipos)
                            foreach (var anpr in anprs)
                                device.AddPosLine(new PosListView(anpr, color));
                    }
                }
            }
        }

        /// <summary>
        /// Queues live text for every stream in StreamId, setting StreamId before each add; nothing
        /// is queued in client mode, when streamId is null or empty, or when PTSQUEUE is null.
        /// </summary>
        private void SendToClient(string message, bool IsAnpr = false)
        {
            if (!Root.IsClientMode)
            {
                PosTextStream ptFiltered = PosTextStream.CreateLiveText(message, IsAnpr);

                if (streamId?.Count > 0)
                    foreach (long _streamid in StreamId)
                    {
                        ptFiltered.StreamId = (int)_streamid;
                        if (Pos_engine.Instance.PTSQUEUE != null)
                            Pos_engine.Instance.PTSQUEUE.Add(ptFiltered);
                    }
            }

        }
        #endregion /Serwer

        #region Thermal
        /// <summary>
        /// Creates the receipt list and thermal transaction when missing, sends the raw frame to
        /// the live queue, then shows the lines of each parse on every camera in yellow.
        /// </summary>
        private void ThermalWriter(string message)
        {
            string newmess = message;

            if (receipt == null)
                receipt = new List<Receipt_line_and_date>();

            if (thermal_transaction == null)
                thermal_transaction = new ThermalTransaction(thermal_kasa, thermal_kasjer);

            color = Color.Yellow;

            SendToClient(message);

            // Parses once with true and this; the lines shown below come from a second parse with
            // false and null done for each camera.
            string liniajedna = Pos_engine.ThermalParser2(message, true, this);//przetworzenie informacji o paragonie na linie
            List<string> parserList;

            foreach (IPos pos in ipos)
            {
                parserList = Pos_engine.ThermalParser2(newmess, false, null).Split('\n').ToList();
                foreach (var linia in parserList)
                    pos.AddPosLine(new PosListView(linia, color));
            }
        }
        #endregion /thermal

        #region Default / custom
        /// <summary>
        /// Handles one line or separator frame for Default devices: buffers it, sends it live,
        /// shows it on the cameras with its rule color, and writes the buffered receipt when a
        /// separator frame, a repeated start line or an end line closes it.
        /// </summary>
        private void DefaultWriter(string message)
        {
            // Keeps the text before CR removal; only the branch with a separator and a non-Default
            // type stores this version.
            string newmess = message;

            if (message != null)
            {
                message = message.Replace("\r", "");

                if (receipt == null)
                    receipt = new List<Receipt_line_and_date>();

                if (Separator && PosType != "Default")
                    receipt.Add(new Receipt_line_and_date(newmess));
                else
                    receipt.Add(new Receipt_line_and_date(message));

                // Above 100 buffered lines the receipt is dropped, so a device that never sends an
                // end line cannot grow the buffer without limit.
                if (receipt.Count > 100)
                {
                    Thread.Sleep(2);
                    receipt.Clear();
                }

                // A blank live line goes before a start line, or before every frame in separator
                // mode, to set receipts apart.
                if ((!Separator && ReceiptsStartLine != null && message.Contains(ReceiptsStartLine)) || (Separator && PosType == "Default"))
                    SendToClient(" ");

                SendToClient(message);

                // Rebuilds the camera list if it is empty, so cameras added after the listener
                // started can still be reached.
                if (ipos.Count == 0) UpdateIPosStreamsList();
                foreach (IPos pos in ipos)
                    pos.AddPosLine(new PosListView(message, CheckColorCondition(message)));//nowa linia z pos next


                //sprawdzenie czy wszystko wyslane
                if (PosType == "Default" && Separator)
                {
                    if (Pos_engine.Instance.pdb.IsConnected())
                        WriteRawLineToDB(receipt);

                    receipt.Clear();
                }
                else if (receiptsStartLine != null && message.Contains(receiptsStartLine) && Upos_Is2StartFrame(receiptsStartLine) > 1 && receipt.Count > 1)
                {
                    temp = new Receipt_line_and_date(receipt[receipt.Count - 1].Line, receipt[receipt.Count - 1].Date);

                    receipt.RemoveAt(receipt.Count - 1);
                    receipt.Add(new Receipt_line_and_date("Connection lost", (receipt[receipt.Count - 1].Date.AddSeconds(3))));
                    if (Pos_engine.Instance.pdb.IsConnected())
                    {
                        foreach (IPos pos in ipos)
                            pos.AddPosLine(new PosListView(" "));

                        WriteRawLineToDB(receipt);


                    }
                    receipt.Clear();
                    receipt.Add(new Receipt_line_and_date(temp.Line, temp.Date));
                }

                // An end line with more than two buffered lines closes the receipt; if the
                // database is not connected the lines are cleared without being written.
                if (PosType == "Default" && !Separator)
                if (receiptsEndLine != null && message.Contains(receiptsEndLine) && receipt.Count > 2)
                {
                    if (Pos_engine.Instance.pdb.IsConnected())
                    {
                        foreach (IPos pos in ipos)
                            pos.AddPosLine(new PosListView(" "));

                        WriteRawLineToDB(receipt);
                    }

                    receipt.Clear();
                }


            }

        }
        #endregion /Default / custom

        #region Posnet

        /// <summary>
        /// Handles one POSNET frame: single operations and packages go straight to PosnetDbManager,
        /// other frames build the receipt, and a completed or cancelled receipt is written under
        /// the lock.
        /// </summary>
        private void POSNETWriter(string message)
        {
            // Filled by AddRawLine through ref before the receipt is written with it.
            int iKioskPrinterId = 0;

            if (message != null)
            {
                message = message.Replace("\r", "");

                if (receipt == null)
                    receipt = new List<Receipt_line_and_date>();

                // Login, logout, payment, cash-out and drawer frames are stored on their own and
                // are not added to receipt.
                if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashierLogin
                    || Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashierLogout
                    || Posnet.GetFrameType(message) == Posnet.PosnetFrameType.Payment
                    || Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashOut
                    || Posnet.GetFrameType(message) == Posnet.PosnetFrameType.Drawer)
                {
                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashierLogin
                    || Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashierLogout)
                    {
                        foreach (var pos in ipos)
                            pos.AddPosLine(new PosListView(" "));
                    }


                    //bufor one line
                    List<Receipt_line_and_date> temp = new List<Receipt_line_and_date>();
                    temp.Add(new Receipt_line_and_date(message));
                    PosnetDbManager.AddSingularOperations(temp, this);
                    temp.Clear();
                }
                else
                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.PackageComplete
                        || Posnet.GetFrameType(message) == Posnet.PosnetFrameType.PackageCancelation)
                {
                    //bufor several lines

                    List<Receipt_line_and_date> temp = new List<Receipt_line_and_date>();
                    temp.Add(Posnet.GetCurrentPackageStart(receipt));
                    temp.Add(new Receipt_line_and_date(message));
                    PosnetDbManager.AddPackages(temp, this);
                }
                else
                    receipt.Add(new Receipt_line_and_date(message));

                // Above 500 buffered frames the receipt is dropped.
                if (receipt.Count > 500)
                {
                    Thread.Sleep(10);
                    receipt.Clear();
                }

                // A blank live line marks the start of a sale or a cashier login or logout.
                if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.SaleBegin
                    || Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashierLogin
                    || Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashierLogout)
                    SendToClient("  ");

                SendToClient(message);

                Color tempColor = CheckColorCondition(message);

                if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.SaleBegin)
                    foreach (var pos in ipos)
                        pos.AddPosLine(new PosListView(" "));

                // Cameras get the text formatted by PosnetFrameParser, colored by the rules for
                // the raw frame.
                foreach (IPos pos in ipos)
                    pos.AddPosLine(new PosListView(PosDevice.Posnet.Posnet.PosnetFrameParser(message), tempColor));//nowa linia z pos next

                // The completing frame was added to receipt above, so more than two lines means at
                // least two other frames; the lock keeps the index from AddRawLine and the write
                // together.
                if ((Posnet.GetFrameType(message) == Posnet.PosnetFrameType.ReceiptCompleted
                    || Posnet.GetFrameType(message) == Posnet.PosnetFrameType.ReceiptCancelation)
                    && receipt.Count > 2)
                {
                    lock (o)
                    {
                        PosnetDbManager.AddRawLine(this, ref iKioskPrinterId);

                        if (Pos_engine.Instance.pdb.IsConnected())
                            PosnetDbManager.WritePosnetToDB(receipt, iKioskPrinterId, this);

                        receipt.Clear();
                    }

                }
            }

        }
        #endregion /Posnet
        #endregion /Writery

        /// <summary>
        /// Counts buffered lines containing the word; for example with lines "START 1", "x", "START
        /// 2" and the word "START" it returns 2.
        /// </summary>
        private int Upos_Is2StartFrame(string _word)
        {
            int ile = 0;
            for (int i = 0; i < receipt.Count; i++)
                if (receipt[i].Line.Contains(_word)) ile++;
            return ile;
        }

        #region Kolory

        /// <summary>
        /// Runs the event rules first for every message, then returns red when a color rule matches
        /// and Color.Empty otherwise, including for types other than "Default" and "POSNET".
        /// </summary>
        private Color CheckColorCondition(string message)
        {
            if (message != null)
            {
                CheckEventsCondition(message);

                if (colorEventRule != null && colorEventRule.Length > 1 && posType == "Default")
                {
                    if (StaticTools.IsSourcMatchTextCondition(message, colorEventRule))
                        return Color.Red;
                    return Color.Empty;
                }
                else
                    if (posType == "POSNET")
                {
                    #region Sprzedaz

                    if (ColorsChoiceParserMethod == 1)
                    {
                        // Fields are taken by tab position: 1 is matched against ColorsPLU, 3
                        // against ColorsNazwaTowaru, 5 and 6 after ConvertToGrosz against
                        // ColorsCena and ColorsWartosc.
                        string[] posnetType = message.Split('\t');
                        // With ColorsStornowanie on only ReceiptReversal frames can turn red; with
                        // it off only Sale frames can.
                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.ReceiptReversal// anulowanie sprzedazy
                            && ColorsStornowanie
                            && StaticTools.IsSourceMatchToAnyNumericCondition(posnetType[1], ColorsPLU)
                            && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(posnetType[5]), ColorsCena)
                            && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(posnetType[6]), ColorsWartosc)
                            && StaticTools.IsSourcMatchTextCondition(posnetType[3], ColorsNazwaTowaru)
                            && ColorsChoiceParserMethod == 1)
                            return Color.Red;

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.Sale
                            && !ColorsStornowanie
                            && StaticTools.IsSourceMatchToAnyNumericCondition(posnetType[1], ColorsPLU)
                            && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(posnetType[5]), ColorsCena)
                            && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(posnetType[6]), ColorsWartosc)
                            && StaticTools.IsSourcMatchTextCondition(posnetType[3], ColorsNazwaTowaru)
                            && ColorsChoiceParserMethod == 1)
                            return Color.Red;

                    }
                    #endregion /Sprzedaz

                    #region Logowanie/Wylogowanie

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashierLogin && ColorsLogowanie
                        && ColorsChoiceParserMethod == 2) return Color.Red;

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashierLogout && ColorsWylogowanie
                        && ColorsChoiceParserMethod == 2) return Color.Red;

                    #endregion /Logowanie/Wylogowanie

                    #region Wplata/Wyplata

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.Payment && ColorsWplata
                        && ColorsChoiceParserMethod == 3)
                        return Color.Red;

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashOut && ColorsWyplata
                        && ColorsChoiceParserMethod == 3)
                        return Color.Red;

                    #endregion /Wplata/Wyplata

                    #region Szuflada

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.Drawer && ColorsChoiceParserMethod == 4)
                        return Color.Red;

                    #endregion /Szuflada

                    #region Paczka

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.PackageComplete && ColorsZakonczone
                        && ColorsChoiceParserMethod == 5) return Color.Red;

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.PackageCancelation && ColorsAnulowane
                        && ColorsChoiceParserMethod == 5) return Color.Red;

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.StartPacking && ColorsChoiceParserMethod == 5 && ColorsRozpoczecie) return Color.Red;


                    #endregion /Paczka

                    #region Rabat/powinno byc zamawiany czesc dostepna 
                    // Field 3 must be "1" and field 5 must meet ColorsRabat; ColorsRabatTyp 0
                    // ignores field 4, 1 needs it to be "1", 2 needs it to be "0".
                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.DiscountOrCoating1 || Posnet.GetFrameType(message) == Posnet.PosnetFrameType.DiscountOrCoating2)
                    {
                        string[] tabLine = message.Split('\t');
                        if (tabLine[3] == "1" && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(tabLine[5]), ColorsRabat) && ColorsRabatTyp == 0 && ColorsChoiceParserMethod == 6)
                            return Color.Red;

                        if (tabLine[3] == "1" && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(tabLine[5]), ColorsRabat) && tabLine[4] == "1" && ColorsRabatTyp == 1 && ColorsChoiceParserMethod == 6)
                            return Color.Red;

                        if (tabLine[3] == "1" && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(tabLine[5]), ColorsRabat) && tabLine[4] == "0" && ColorsRabatTyp == 2 && ColorsChoiceParserMethod == 6)
                            return Color.Red;
                    }

                    #endregion /Rabat
                }

            }

            return Color.Empty;
        }

        #endregion /Kolory
        
        #region Eventy

        /// <summary>
        /// Checks every Condition against the message with the same rule groups as the color check,
        /// but using each Condition's own Events* settings and calling TriggerOn on a match.
        /// </summary>
        private void CheckEventsCondition(string message)
        {
            if (message != null)
            {
                foreach (Condition c in LCondition)

                {
                    // Default rules also switch the Condition off when the message does not match,
                    // so only the latest line counts; POSNET rules only switch on, leaving reset
                    // to the IsOn getter.
                    if (posType == "Default" && c.triggerEventRule != null && c.triggerEventRule.Length > 1)
                    {
                        if (StaticTools.IsSourcMatchTextCondition(message, c.triggerEventRule) && c.triggerEventRule.Length > 0)
                            TriggerOn(c);
                        else
                            c.IsOn = InputOutputState.Off;
                    }
                    else if (posType == "POSNET")
                    {
                        #region Sprzedaz

                        if (c.EventsChoiceParserMethod == 1)
                        {
                            // Same tab positions as the color check: 1 PLU, 3 name, 5 and 6
                            // amounts converted by ConvertToGrosz.
                            string[] posnetWord = message.Split('\t');

                            if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.ReceiptReversal// sprzedaz
                                && c.EventsStornowanie
                                && StaticTools.IsSourceMatchToAnyNumericCondition(posnetWord[1], c.EventsPLU)
                                && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(posnetWord[5]), c.EventsCena)
                                && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(posnetWord[6]), c.EventsWartosc)
                                && StaticTools.IsSourcMatchTextCondition(posnetWord[3], c.EventsNazwaTowaru)
                                && c.EventsChoiceParserMethod == 1)
                                TriggerOn(c);

                            if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.Sale
                                && !c.EventsStornowanie
                                && StaticTools.IsSourceMatchToAnyNumericCondition(posnetWord[1], c.EventsPLU)
                                && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(posnetWord[5]), c.EventsCena)
                                && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(posnetWord[6]), c.EventsWartosc)
                                && StaticTools.IsSourcMatchTextCondition(posnetWord[3], c.EventsNazwaTowaru)
                                && c.EventsChoiceParserMethod == 1)
                                TriggerOn(c);
                        }
                        #endregion /Sprzedaz

                        #region Logowanie/Wylogowanie

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashierLogin && c.EventsLogowanie && c.EventsChoiceParserMethod == 2)
                            TriggerOn(c);

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashierLogout && c.EventsWylogowanie
                            && c.EventsChoiceParserMethod == 2) TriggerOn(c);

                        #endregion /Logowanie/Wylogowanie

                        #region Wplata/Wyplata

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.Payment && c.EventsWplata
                            && c.EventsChoiceParserMethod == 3) TriggerOn(c);

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashOut && c.EventsWyplata
                            && c.EventsChoiceParserMethod == 3) TriggerOn(c);

                        #endregion /Wplata/Wyplata

                        #region Szuflada

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.Drawer && c.EventsChoiceParserMethod == 4)
                            TriggerOn(c);

                        #endregion /Szuflada

                        #region Paczka

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.PackageComplete && c.EventsZakonczone
                            && c.EventsChoiceParserMethod == 5) TriggerOn(c);

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.PackageCancelation && c.EventsAnulowane
                            && c.EventsChoiceParserMethod == 5) TriggerOn(c);

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.StartPacking && c.EventsRozpoczecie && c.EventsChoiceParserMethod == 5)
                            TriggerOn(c);

                        #endregion /Paczka

                        #region Rabat
                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.DiscountOrCoating1 || Posnet.GetFrameType(message) == Posnet.PosnetFrameType.DiscountOrCoating2)
                        {
                            // Same discount test as the color check, using EventsRabat and
                            // EventsRabatTyp.
                            string[] tabLine = message.Split('\t');
                            if (tabLine[3] == "1" && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(tabLine[5]), c.EventsRabat) && c.EventsRabatTyp == 0 && c.EventsChoiceParserMethod == 6)
                                TriggerOn(c);

                            if (tabLine[3] == "1" && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(tabLine[5]), c.EventsRabat) && tabLine[4] == "1" && c.EventsRabatTyp == 1 && c.EventsChoiceParserMethod == 6)
                                TriggerOn(c);

                            if (tabLine[3] == "1" && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(tabLine[5]), c.EventsRabat) && tabLine[4] == "0" && c.EventsRabatTyp == 2 && c.EventsChoiceParserMethod == 6)
                                TriggerOn(c);
                        }

                        #endregion /Rabat

                    }
                }
            }
        }


        #endregion /Eventy

        #region IsOn/OSD/TriggerOn

        /// <summary>
        /// Marks the Condition on and records the time, which GetLastStampNew reports for the
        /// current scenario.
        /// </summary>
        public void TriggerOn(Condition c)
        {
            c.IsOn = InputOutputState.On;
            c.lastOnStamp = DateTime.Now;
        }

        /// <summary>
        /// Pushes 50 blank lines to every IPos camera in StreamId, scrolling any earlier text off
        /// the display.
        /// </summary>
        public void ClearOSD()
        {
            if (StreamId != null)
                foreach (long _id in StreamId)
                {
                    ic = Root.BaseQuasarenRoot.Devices.GetCameraById((int)_id);
                    if (ic is IPos)
                    {
                        for (int i = 0; i < 50; i++)
                            ((IPos)ic).AddPosLine(new PosListView(" "));
                    }
                }
        }

        #endregion /IsOn/OSD/TriggerOn

        #region Element Posa
        /// <summary>
        /// Funkcja zapisuje wszystkie paragony do bazy
        /// </summary>
        /// <param name="_receipt"> linie paragonu </param>
        private void WriteRawLineToDB(List<Receipt_line_and_date> _receipt)
        {
            // Removes NUL characters from every line before building the SQL text.
            for (int i = 0; i < _receipt.Count; i++)
                _receipt[i].Line = _receipt[i].Line.Replace("\0", "");

            if (_receipt == null)
                _receipt = new List<Receipt_line_and_date>();
            else//jak nie to mamy juz cala informacje to tworzymy tranzakcje
            {
                try
                {
                    // Under the lock o, reserves one receipt index, queues a receipt row dated by
                    // the first line and one raw_line row per line except lines equal to "\n",
                    // doubling single quotes in the text; an empty list throws at _receipt[0] and
                    // the catch drops it.
                    lock (o)
                    {
                        int temp = Pos_engine.Instance.GetDBReceiptIndex();

                        Pos_engine.Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id, pos_name, date_time) VALUES (" + temp + ",'" + StaticTexts.text_PosGridSaleSale + "',0," + Id + ",'" + (Name ?? "").Replace("'", "''") + "','" + _receipt[0].Date.ToString(StaticTools.FullDateAndTimeFormat) + "')");

                        foreach (Receipt_line_and_date linia in _receipt)
                            if (linia.Line != "\n")
                            {
                                try
                                {
                                    //date_time
                                    Pos_engine.Instance.SQLBuffer.Add("INSERT INTO raw_line (receipt_id, line,date_time) VALUES (" + temp + ",'" + linia.Line.Replace("'", "''") + "','" + linia.Date.ToString(StaticTools.FullDateAndTimeFormat) + "');");
                                }
                                catch
                                { }
                            }

                    }
                }
                catch
                {
                }
            }
        }

        #endregion /posElement

        #region getter/setter
        public long Id
        {
            get { return id; }
            set
            {
                id = value;
            }
        }
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
            }
        }
        public LanPort Lan
        {
            get { return lan; }
            set { lan = value; }
        }
        public ComPort Com
        {
            get { return com; }
            set { com = value; }
        }
        public List<long> StreamId
        {
            get { return streamId; }
            set { streamId = value; }
        }
        public bool IsComDevice
        {
            get { return isComDevice; }
            set { isComDevice = value; }
        }
        public bool IsUDPDevice
        {
            get { return isUDPDevice; }
            set { isUDPDevice = value; }
        }
        public bool IsTCPDevice
        {
            get { return isTCPDevice; }
            set { isTCPDevice = value; }
        }
        public List<string> IgnoredList
        {
            get { return ignoredList; }
            set { ignoredList = value; }
        }
        public char NewLineChar
        {
            get { return newLineChar; }
            set { newLineChar = value; }
        }

        public string ReceiptsEndLine
        {
            get { return receiptsEndLine; }
            set { receiptsEndLine = value; }
        }
        public string ReceiptsStartLine
        {
            get { return receiptsStartLine; }
            set { receiptsStartLine = value; }
        }
        public string PosType
        {
            get { return posType; }
            set { posType = value; }
        }

        /// <summary>
        /// Inverts the stored client-mode flag, so setting this true selects server mode.
        /// </summary>
        public bool IsDefaultInServerMode
        {
            get { return !isDefaultInClientMode; }
            set { isDefaultInClientMode = !value; }
        }

        private string highlight;

        #endregion /getter/setter

        /// <summary>
        /// Set by the constructors.
        /// </summary>
        public string HighLihgt { get { return highlight; } set { highlight = value; } }

        /// <summary>
        /// Both init overrides return a fixed string and do nothing else.
        /// </summary>
        public override string CloseInit(ICmd cmd)
        {
            return "close init";
        }

        public override string OpenInit(ICmd cmd)
        {
            return "open init";
        }

        /// <summary>
        /// Always reports visible, while the setter still passes the value to the base class.
        /// </summary>
        [XmlIgnore]
        public override bool Visible
        {
            get { return true; }
            set { base.Visible = value; }
        }

        public override string ToString()
        {
            return Name;
        }

        public string NameElement { get { return Name; } }

        public string DescriptionElement { get { return name; } }
        #region isOn

        /// <summary>
        /// Uses the first Condition whose ScenarioId matches the current scenario; with none it
        /// reports Off.
        /// </summary>
        public InputOutputState GetIsOn()
        {
            foreach (Condition c in LCondition)
                if (c.ScenarioId == Pos_engine.Instance.GetScenario()) return c.IsOn;
            return InputOutputState.Off;
        }

        /// <summary>
        /// Sets every Condition of the current scenario, not only the first.
        /// </summary>
        public void SetIsOn(InputOutputState value)
        {
            foreach (Condition c in LCondition)
                if (c.ScenarioId == Pos_engine.Instance.GetScenario()) c.IsOn = value;
        }

        /// <summary>
        /// Returns DateTime.MinValue when no Condition belongs to the current scenario.
        /// </summary>
        public DateTime GetLastStampNew()
        {
            foreach (Condition c in LCondition)
                if (c.ScenarioId == Pos_engine.Instance.GetScenario()) return c.lastOnStamp;
            return DateTime.MinValue;
        }

        #region getter/setter isOn

        /// <summary>
        /// Read-and-reset: the first read after a trigger returns On and switches the Conditions
        /// off, so a second read returns Off until the rule matches again.
        /// </summary>
        public InputOutputState IsOn
        {
            get
            {
                if (GetIsOn() == InputOutputState.On)
                {
                    SetIsOn(InputOutputState.Off);
                    return InputOutputState.On;
                }
                else
                    return InputOutputState.Off;

            }
        }


        public DateTime LastOnStamp
        {
            get { return GetLastStampNew(); }
        }



        #endregion /getter/setter isOn
        #endregion /isOn

        /// <summary>
        /// Interface view of Id, narrowed to int with a cast.
        /// </summary>
        int IInput_Pos.Id { get { return (int)Id; } }

        #region variables

        private DateTime d = DateTime.MinValue;
        private DateTime f = DateTime.MinValue;

        /// <summary>
        /// When true, Default frames end at the separator text from
        /// StaticTools.GetSeparatorByIndex(SelectedSeparator), both on the serial port and in the
        /// TCP byte reader, and each frame is written as a full receipt.
        /// </summary>
        public bool Separator = false;
        public int SelectedSeparator = 0;

        /// <summary>
        /// Channel passed to ANPRParser_ForSerwer; for ANPR-2 devices NumberOkWriter overwrites it
        /// from the stored settings.
        /// </summary>
        public int NumberOkChannel = 0;
        #endregion /variables
    }
}
