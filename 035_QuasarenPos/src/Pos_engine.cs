/*
 * Runs the POS side of the program as one serialized engine: it holds the configured pos devices
 * and parses their text (thermal printer frames, plate-recognition messages, video analytics JSON
 * and tab-separated frames) into display text, colours and condition triggers. Instance loads the
 * engine once from the configuration directory. On a server, StartPosList must run before the
 * database handle, the receipt counter and the background sender and SQL writer threads exist.
 * Parsers queue INSERT statements in SQLBuffer for SQLWriter, and Sender forwards PTSQUEUE text
 * updates to Root.QuasarenServer. On a client, server answers reach dtable_search through
 * UpdatePosPackage, and playback and export code poll DatagridSearchingChanged and playbackClient
 * to pick them up.
 */
using Seldelor.Utilities.Serializers;
using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Common.Static;
using Quasaren.Forms.NBase_GUI;
using Quasaren.Pos.Nodes;
using Quasaren.Pos.PosDevice;
using Quasaren.Pos.PosDevice.ANPR;
using Quasaren.Pos.PosDevice.Posnet;
using Quasaren.Pos.PosDevice.Thermal;
using Quasaren.Save;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;


namespace Quasaren.Pos
{
    /// <summary>
    /// Serializable so SaveConfigturation can store the whole engine, including PosList and its
    /// settings. Fields marked [NonSerialized] are not restored by Load, so several members
    /// recreate them on demand instead of relying on their initializers. The constructor is
    /// private, and the static helpers reach engine state through Instance.
    /// </summary>
    [Serializable]
    public sealed class Pos_engine : QuasarenObject, IPosEngine, IPosTextStream, IInputElementList
    {
        /// <summary>
        /// Database wrapper used by Searching, SearchingByDate and SQLWriter; only StartPosList
        /// creates and connects it, and only outside client mode, so those calls depend on it
        /// having run.
        /// </summary>
        public PosDB pdb;
        /// <summary>
        /// Target of GetReceiptsFromFile; nothing in this class assigns it, so it must be set
        /// before that method adds receipts.
        /// </summary>
        public List<Receipt> list;
        public const int MaxSearchResults = 200;

        /// <summary>
        /// Shared serializer that Save_posAdd replaces with a new instance for its type T on every
        /// call.
        /// </summary>
        private static XmlSerializer ser;

        /// <summary>
        /// Queue length that SQLWriter samples about once a second; static so it can be read
        /// without going through Instance.
        /// </summary>
        [NonSerialized] public static int SqlBufferState = 0;
        /// <summary>
        /// Number of statements SQLWriter executed during the last sampling window of roughly one
        /// second.
        /// </summary>
        [NonSerialized] public static int SqlSpeedState = 0;

        /// <summary>
        /// FIFO of SQL text built by the parsers and drained by SQLWriter. Additions go straight
        /// into the synchronized collection, while reading and removing the head happen under nnn.
        /// </summary>
        [NonSerialized]
        public SynchronizedCollection<string> SQLBuffer = new SynchronizedCollection<string>();
        /// <summary>
        /// Runs UpdateTextBufferPlayback; GetPosTextFromDB starts a new one only when the previous
        /// thread has finished, so at most one buffer refill runs at a time.
        /// </summary>
        [NonSerialized]
        private Thread ThreadPlayer;

        /// <summary>
        /// Runs Sender; created by StartPosList only if no live thread exists.
        /// </summary>
        [NonSerialized]
        private Thread ThreadSender;

        /// <summary>
        /// Runs SQLWriter; created by StartPosList only if no live thread exists.
        /// </summary>
        [NonSerialized]
        private Thread ThreadSQLWriter;

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal: it's
        /// becomes it''s. Null stays null, and when concatenated between quotes it yields an empty
        /// literal ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Takes the next receipt id and queues one raw_line insert per collected frame under it,
        /// then empties the list so the next transaction starts without raw lines. The lock is on
        /// the object passed in, normally the pos's own o, while GetDBReceiptIndex separately
        /// serializes the counter on Instance.o. Example: with the counter at 41 the id is 42,
        /// every raw line gets receipt_id 42, and the thermal parser hands 42 to
        /// SaveThermalTransactionToDB so the receipt rows and raw lines share it.
        /// </summary>
        public static int SaveThermalRaw_line_to_DB(List<Receipt_line_and_date> receipt, object o)
        {
            int id = 0;
            lock (o)
            {
                // The id is drawn before the null check, so even a null or empty list uses up one
                // id.
                id = Instance.GetDBReceiptIndex();
                // A null list becomes an empty local one: the id is still returned and no inserts
                // are queued.
                if (receipt == null)
                    receipt = new List<Receipt_line_and_date>();

                foreach (Receipt_line_and_date rec in receipt)
                {
                    if (Instance.SQLBuffer != null)
                        Instance.SQLBuffer.Add("INSERT INTO raw_line (receipt_id, line, date_time) VALUES (" + id.ToString() + ",'" + SqlText(rec.Line) + "','" + rec.Date.ToString(StaticTools.FullDateAndTimeFormat) + "');");
                }
                // Clearing the caller's list is what resets pos.receipt between transactions; when
                // null was passed only the local replacement is cleared.
                receipt.Clear();
            }
            return id;
        }

        /// <summary>
        /// Queues the inserts for one finished thermal transaction, all keyed by index: a receipt
        /// header, one thermal_sale row per line, one thermal_platnosci row per payment and one
        /// thermal_rabaty row per discount. The transaction-wide values (kasa, kasjer, total,
        /// wplata, reszta, anulow, nr_sys) are repeated on every sale row. Values go in as quoted
        /// text through SqlText, and times use StaticTools.FullDateAndTimeFormat.
        /// </summary>
        public static void SaveThermalTransactionToDB(int index, ThermalTransaction thermal_transaction, long Id, string Name)
        {
            if (Instance.SQLBuffer != null)
            {
                // The header takes its time from the first sale line; a transaction with no lines,
                // for example a cancelled one, is stamped with the current time.
                if (thermal_transaction.Line.Count > 0)
                {
                    Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + index.ToString() + ",'" + StaticTexts.text_PosGridSaleSale + "',10," + Id.ToString() + ",'" + SqlText(Name) + "','" + thermal_transaction.Line[0].timeStamp.ToString(StaticTools.FullDateAndTimeFormat) + "')");
                }
                else
                {
                    Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + index.ToString() + ",'" + StaticTexts.text_PosGridSaleSale + "',10," + Id.ToString() + ",'" + SqlText(Name) + "','" + DateTime.Now.ToString(StaticTools.FullDateAndTimeFormat) + "')");
                }
            }
            for (int i = 0; i < thermal_transaction.Line.Count; i++)
            {
                if (Instance.SQLBuffer != null)
                {
                    Instance.SQLBuffer.Add("INSERT INTO thermal_sale(receipt_id,towar_nazwa, towar_ilosc,towar_cena,towar_wartosc,rabat_typ, rabat_opis,rabat_wartosc   ,towar_ptu, towar_storno,kasa,kasjer,total, wplata,reszta, paragon_anulowany,nr_systemowy,date_time) VALUES(" + index.ToString() + ",'" + SqlText(thermal_transaction.Line[i].towar_nazwa) + "','" + SqlText(Convert.ToString(thermal_transaction.Line[i].towar_ilosc)) + "','" + SqlText(Convert.ToString(thermal_transaction.Line[i].towar_cena)) + "','" + SqlText(Convert.ToString(thermal_transaction.Line[i].towar_wartosc)) + "','" + SqlText(Convert.ToString(thermal_transaction.Line[i].towar_rabat_typ)) + "','" + SqlText(Convert.ToString(thermal_transaction.Line[i].towar_rabat_opis)) + "','" + SqlText(Convert.ToString(thermal_transaction.Line[i].towar_rabat_wartosc)) + "','" + SqlText(Convert.ToString(thermal_transaction.Line[i].towar_ptu)) + "','" + thermal_transaction.Line[i].storno.ToString() + "','" + SqlText(thermal_transaction.kasa) + "','" + SqlText(thermal_transaction.kasjer) + "','" + SqlText(Convert.ToString(thermal_transaction.total)) + "','" + SqlText(Convert.ToString(thermal_transaction.wplata)) + "','" + SqlText(Convert.ToString(thermal_transaction.reszta)) + "','" + thermal_transaction.anulow.ToString() + "','" + SqlText(thermal_transaction.nr_sys.ToString()) + "','" + thermal_transaction.Line[i].timeStamp.ToString(StaticTools.FullDateAndTimeFormat) + "');");
                }
            }
            // A transaction with no recorded payment gets one payment of code "0" carrying wplata,
            // so every saved transaction has at least one payment row; this also changes the
            // transaction object the caller passed in.
            if (thermal_transaction.Payments.Count == 0)
            {
                thermal_transaction.Payments.Add(new ThermalPayment("0", ThermalTextAndDataConverters.getPaymentType("0"), thermal_transaction.wplata));
            }
            for (int i = 0; i < thermal_transaction.Payments.Count; i++)
            {
                Instance.SQLBuffer.Add("INSERT INTO thermal_platnosci(receipt_id,nazwa_formy_platnosci, typ_formy_platnosci, kwota_formy_platnosci) VALUES(" + index.ToString() + ",'" + SqlText(Convert.ToString(thermal_transaction.Payments[i].platnosc_nazwa)) + "','" + SqlText(Convert.ToString(thermal_transaction.Payments[i].platnos_forma)) + "','" + SqlText(Convert.ToString(thermal_transaction.Payments[i].platnosc_wartosc)) + "');");
            }
            for (int i = 0; i < thermal_transaction.Discounts.Count; i++)
            {
                Instance.SQLBuffer.Add("INSERT INTO thermal_rabaty(receipt_id,typ_rabatu, kwota_rabatu) VALUES(" + index.ToString() + ",'" + SqlText(Convert.ToString(thermal_transaction.Discounts[i].rabat_rodzaj)) + "','" + SqlText(Convert.ToString(thermal_transaction.Discounts[i].rabat_wartosc)) + "');");
            }
        }

        /// <summary>
        /// Background loop that never returns and executes SQLBuffer head first, one statement per
        /// pass. A statement that throws stays at the head, so the next pass retries it; the whole
        /// queue is dropped only when more than 1000 statements are waiting at the time of a
        /// failure. About once a second it publishes the queue length and the number executed since
        /// the last sample to the static state fields.
        /// </summary>
        private void SQLWriter()
        {
            int sq = 0;
            DateTime inSec = new DateTime();
            inSec = DateTime.Now;
            while (true)
            {
                if (SQLBuffer.Count > 0)
                {
                    // Reading, executing and removing happen together under nnn, so the statement
                    // removed is the one just executed; null entries are discarded without
                    // touching the database.
                    try { lock (nnn) { if (SQLBuffer[0] == null) SQLBuffer.RemoveAt(0); else { Instance.pdb.ExecuteCommand(SQLBuffer[0]); SQLBuffer.RemoveAt(0); sq++; } } } catch (Exception e)
                    {
                        // Example: with 1001 pending statements and a failing head, all 1001 are
                        // discarded; with exactly 1000 they stay and the head is retried.
                        if (SQLBuffer.Count > 1000)
                            SQLBuffer.Clear();
                        if (Root.Setup.PosLogger)
                            Root.LogSystemObject.AddLogException(" operation: SQl buffer limit reached  exception:" + e);
                    }
                    // The sample is refreshed only while work is pending, so once the queue
                    // empties SqlBufferState and SqlSpeedState keep their last sampled values.
                    if (inSec.AddMilliseconds(1000) <= DateTime.Now)
                    {                        
                        inSec = DateTime.Now;
                        SqlBufferState = SQLBuffer.Count;
                        SqlSpeedState = sq;
                        sq = 0;                       
                    }
                }
                // 1 ms between statements while work remains, 30 ms between polls when the queue
                // is empty.
                if (SQLBuffer.Count > 0)
                    Thread.Sleep(1);
                else
                    Thread.Sleep(30);
            }
        }

        /// <summary>
        /// Loads the engine on first use with double-checked locking on syncRoot; singleton is
        /// volatile, so a thread that skips the lock still sees a fully assigned reference. Load
        /// falls back to a new default engine, so the result is never null.
        /// </summary>
        public static Pos_engine Instance
        {
            get
            {
                if (singleton == null)
                {
                    lock (syncRoot)
                    {
                        if (singleton == null)
                        {
                            singleton = Load();
                            // SQLBuffer is nonserialized, so a deserialized engine can arrive
                            // without it; the parsers add to it through Instance.
                            if (singleton.SQLBuffer == null)
                                singleton.SQLBuffer = new SynchronizedCollection<string>();
                        }
                    }
                }
                return singleton;
            }
        }

        /// <summary>
        /// Exposes the stored System.Drawing colour through the Colour type by explicit casts, so
        /// the serialized field itself stays a Color.
        /// </summary>
        public Colour LineColor
        {
            get
            {
                return (Colour)line_color;
            }
            set
            {
                line_color = (Color)value;
            }
        }

        public Colour HeaderLineColor
        {
            get
            {
                return (Colour)headerline_color;
            }
            set
            {
                headerline_color = (Color)value;
            }
        }

        public bool PosColorBarActive { get; set; }

        /// <summary>
        /// Assigned only inside the lock in Instance.
        /// </summary>
        private static volatile Pos_engine singleton;

        /// <summary>
        /// -1 until SetScenario stores a value.
        /// </summary>
        public int Scenario = -1;

        /// <summary>
        /// Number of lines to show; IPosEngine.GetLineCount maps 0 to this same default of 20.
        /// </summary>
        public int line_count = 20;

        private Color line_color = Color.Red;

        private Color headerline_color = Color.Aqua;

        private bool isRun = true;

        /// <summary>
        /// Serialized backing list behind PosList, which recreates it if deserialization left it
        /// null.
        /// </summary>
        private List<Pos> Poslist = new List<Pos>();

        /// <summary>
        /// Time for which GetPosTextFromDB last returned text, so each playback second is shown
        /// once; reset to MinValue when playback moves backwards.
        /// </summary>
        public DateTime PlayerTime = DateTime.MinValue;

        /// <summary>
        /// Outgoing text updates consumed by Sender; nonserialized, hence the null checks in
        /// PosTextSenderQueueAdd and Sender.
        /// </summary>
        [NonSerialized]
        public SynchronizedCollection<PosTextStream> PTSQUEUE = new SynchronizedCollection<PosTextStream>();

        [NonSerialized]
        public bool QueueWorks = false;

        private static object syncRoot = new Object();

        /// <summary>
        /// Last receipt id handed out: seeded from the database when StartPosList makes a new
        /// connection and advanced only by GetDBReceiptIndex.
        /// </summary>
        public int db_receipt_last_index = 0;

        /// <summary>
        /// Latest search or playback data from server answers: handleSearchResult merges plain
        /// results into it, and discreet answers replace it outright.
        /// </summary>
        public DataSet dtable_search = null;

        /// <summary>
        /// Raised whenever dtable_search gets new data; waiting code clears it before sending a
        /// question and polls it afterwards.
        /// </summary>
        public bool DatagridSearchingChanged = false;

        public bool UpdatePosListOnClient = false;

        /// <summary>
        /// True after a discreet answer replaced dtable_search, false after a plain result was
        /// merged into it.
        /// </summary>
        public bool IsDiscreet = false;

        public bool exportPathOpen = true;
        public int exportAfterSec = 5;
        public int exportBeforeSec = 5;

        public DateTime exportFrom = DateTime.MinValue;
        public DateTime exportTo = DateTime.MinValue;

        public int ExportIsPosnet = 0;
        public bool ExportIsTransactionExport = false;

        public DateTime exportStart = DateTime.MinValue;
        public DateTime exportEnd = DateTime.MinValue;

        /// <summary>
        /// Rows for subtitle export, with columns in the order of the export query: id, receipt_id,
        /// line, date_time; column 2 is read as text and column 3 as DateTime.
        /// </summary>
        public DataTable exportSubtitleList = new DataTable();
        /// <summary>
        /// Time for which GetExportedLine last returned text, so each second's subtitle is produced
        /// once.
        /// </summary>
        public DateTime ExportLastSec = DateTime.MinValue;
        public DateTime GetNextSubtitleTime = DateTime.MinValue;
        /// <summary>
        /// Timestamp of the row behind the last exported subtitle.
        /// </summary>
        public DateTime ExportActualTextTime = DateTime.MinValue;
        /// <summary>
        /// Per-pos playback buffers, filled by UpdateTextBufferPlayback on the player thread and
        /// read by GetPosTextFromDB; one entry is kept per PosId.
        /// </summary>
        [NonSerialized]
        private List<Buffer> bufList = new List<Buffer>();

        public string aviExportPath;

        /// <summary>
        /// Invoked after a plain, non-discreet search answer has been merged into dtable_search.
        /// </summary>
        [NonSerialized]
        public Action ReceivedSearchingResult;

        /// <summary>
        /// Guards the receipt counter and the start of ThreadPlayer; StartPosList replaces it, and
        /// GetPosTextFromDB recreates it when deserialization left it null.
        /// </summary>
        [NonSerialized]
        public object o = new Object();

        /// <summary>
        /// Guards reading and removing the head of PTSQUEUE in Sender.
        /// </summary>
        [NonSerialized]
        public object mmm = new Object();

        /// <summary>
        /// Guards reading, executing and removing the head of SQLBuffer in SQLWriter.
        /// </summary>
        [NonSerialized]
        public object nnn = new Object();

        /// <summary>
        /// Set when a discreet playback answer arrives; UpdateTextBufferPlayback waits for it
        /// together with DatagridSearchingChanged and clears it afterwards.
        /// </summary>
        [NonSerialized]
        public bool playbackClient = false;

        /// <summary>
        /// Records whether the last answer that UpdatePosPackage processed for an authorised user
        /// was non-null.
        /// </summary>
        public bool ResposeFromServerPresent = false;

        /// <summary>
        /// Replaced with a new dictionary by each GetInputsCollection call.
        /// </summary>
        private Dictionary<int, IInputBaseElement> keyList = null;

        /// <summary>
        /// Private so instances come only from Load, either deserialized or created there as a
        /// default.
        /// </summary>
        private Pos_engine() { }

        /// <summary>
        /// Server-side start-up: connects the database, connects every configured pos and starts
        /// the sender and SQL writer threads; in client mode it does nothing. The receipt counter
        /// is reloaded only when a new connection is made, so calling this again while connected
        /// keeps the in-memory counter. Threads are created only when none is alive, so repeated
        /// calls do not start duplicates.
        /// </summary>
        public void StartPosList()
        {
            if (!Root.IsClientMode)
            {
                if (pdb == null)
                    pdb = new PosDB();
                if (!pdb.IsConnected())
                {
                    pdb = new PosDB();
                    pdb.ConnectToPosDB();
                    db_receipt_last_index = pdb.GetDBReceiptLastIndex();
                }
                if (pdb.IsConnected() && pdb != null)
                {
                    isRun = true;
                    foreach (var pos in Instance.PosList)
                        pos.Connect();
                }
                // New lock objects; these fields are nonserialized and may be null after Load.
                o = new Object();
                mmm = new Object();
                nnn = new Object();
                if (ThreadSender == null || !ThreadSender.IsAlive)
                {
                    ThreadSender = new Thread(Sender);
                    // Background threads, so these endless loops do not keep the process alive at
                    // exit.
                    ThreadSender.IsBackground = true;
                    ThreadSender.Start();
                }
                if (ThreadSQLWriter == null || !ThreadSQLWriter.IsAlive)
                {
                    ThreadSQLWriter = new Thread(SQLWriter);
                    ThreadSQLWriter.IsBackground = true;
                    ThreadSQLWriter.Start();
                }
            }
        }

        /// <summary>
        /// Disconnects each pos. The sender and SQL writer loops keep running, so statements
        /// already queued still reach the database.
        /// </summary>
        public void StopPosList()
        {
            isRun = false;
            foreach (var pos in Instance.PosList)
            {
                pos.Disconnect();
            }
        }

        public void SavePosList()
        {
            SaveConfigturation(this);
        }

        public void RemovePos(long id)
        {
            for (int i = 0; i < PosList.Count; i++)
            {
                if (id == PosList[i].Id)
                    PosList.RemoveAt(i);
            }
        }

        /// <summary>
        /// Appends a Pos built from the arguments without checking for an existing id; the change
        /// survives a restart only after SavePosList.
        /// </summary>
        public void AddPos(int id, string name, LanPort lan, ComPort com, List<long> streamId, bool isComDevice, bool isUDPDevice, bool isTCPDevice, List<string> ignoredList, char newLinechar, string receiptsEndLine, string posType, string highlight)
        {
            PosList.Add(new Pos(id, name, lan, com, streamId, isComDevice, isUDPDevice, isTCPDevice, ignoredList, newLinechar, receiptsEndLine, posType, highlight));
        }

        /// <summary>
        /// Runs the given SQL text through pdb and returns its result set; pdb exists only after
        /// StartPosList has run in server mode.
        /// </summary>
        public DataSet Searching(string text)
        {
            return pdb.AskCommand(text);
        }

        /// <summary>
        /// Same as Searching with a from/to range passed to pdb.AskCommandByDate; playback passes
        /// from equal to to and puts its real time window into the SQL text.
        /// </summary>
        public DataSet SearchingByDate(string text, DateTime from, DateTime to)
        {
            return pdb.AskCommandByDate(text, from, to);
        }

        /// <summary>
        /// Queues a text update for Sender, creating the queue first if deserialization left it
        /// null.
        /// </summary>
        public void PosTextSenderQueueAdd(PosTextStream ptsBlank)
        {
            if (PTSQUEUE == null)
                PTSQUEUE = new SynchronizedCollection<PosTextStream>();
            PTSQUEUE.Add(ptsBlank);
        }

        /// <summary>
        /// Never returns null; the list returned is the serialized one, so changes to it are saved
        /// with the engine.
        /// </summary>
        public List<Pos> PosList {
            get {
                if (Poslist == null)
                    Poslist = new List<Pos>();
                return Poslist;
            }
        }

        /// <summary>
        /// Background loop that never returns and forwards queued text updates to
        /// Root.QuasarenServer, one per pass every 2 ms. An update whose Time is 7000 ms or more in
        /// the past is discarded unsent: one stamped 10:00:00.000 reached at 10:00:07.500 is 7500
        /// ms old and dropped. If sending throws, the head stays and is retried, and the queue is
        /// cleared only when it then holds more than 1000 items.
        /// </summary>
        private void Sender()
        {
            while (true)
            {
                if (PTSQUEUE == null)
                    PTSQUEUE = new SynchronizedCollection<PosTextStream>();
                if (PTSQUEUE != null)
                    if (PTSQUEUE.Count > 0)
                        try
                        {
                            lock (mmm)
                            {
                                if (PTSQUEUE[0] == null)
                                    PTSQUEUE.RemoveAt(0);
                                else
                                {
                                    if ((DateTime.Now - PTSQUEUE[0].Time).TotalMilliseconds < 7000)
                                    {
                                        Root.QuasarenServer.SendPosTextUpdate(PTSQUEUE[0]);
                                        PTSQUEUE.RemoveAt(0);
                                    }
                                    else
                                        PTSQUEUE.RemoveAt(0);
                                }
                            }
                        }
                        catch
                        {
                            if (PTSQUEUE != null)
                                if (PTSQUEUE.Count > 1000)
                                    PTSQUEUE.Clear();
                        }
                Thread.Sleep(2);
            }
        }

        /// <summary>
        /// Tries the current file "pos" first, then the legacy file. An engine found only in the
        /// legacy file is saved at once, which writes "pos" and, on success, deletes the legacy
        /// file, so the migration happens a single time. With neither file a default engine is
        /// created and saved, so the next start finds "pos".
        /// </summary>
        private static Pos_engine Load()
        {
            var pos = LoadConfiguration();
            if(pos == null)
            {
                pos = LoadOldConfiguration();
                if (pos != null)
                {
                    SaveConfigturation(pos);
                }
            }
            if (pos == null)
            {
                pos = new Pos_engine();
                SaveConfigturation(pos);
            }
            return pos;
        }

        /// <summary>
        /// Sends a question without waiting; replies arrive later through UpdatePosPackage. A null
        /// deviceIp sends to every IDradeRa device. Otherwise SendPosCommand is the predicate of
        /// First, so devices with the matching address are tried in order until one returns true;
        /// if none does, First throws and the empty catch absorbs that, as it does any send
        /// failure.
        /// </summary>
        public void PosQuestion(PosQuestionPackage pqp)
        {
            try
            {
                if (pqp.deviceIp == null)
                    Root.BaseQuasarenRoot.Devices.Devices.Where(x => x is IDradeRa).ToList().ForEach(x => (x as IDradeRa).SendPosCommand(pqp));
                else
                    Root.BaseQuasarenRoot.Devices.Devices.Where(x => x is IDradeRa && (x as IDradeRa).Address.GetIP().ToString() == pqp.deviceIp).ToList().First(x => (x as IDradeRa).SendPosCommand(pqp));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks the devices one at a time, passing 1000 as the request timeout, and returns the
        /// first answer that reports RecordingExists; answers without it let the search go on. A
        /// null deviceIp asks every device, otherwise only those whose address matches. Returns
        /// null when no device confirms a recording, and also when any call throws, since the catch
        /// ends the whole search.
        /// </summary>
        public PosAnswerPackage PosRequestAndWaitForPosAnswerPackage(PosQuestionPackage pqp)
        {
            try
            {
                foreach (IDradeRa client in Root.BaseQuasarenRoot.Devices.Devices.Where(d => d is IDradeRa).ToList())
                {
                    if (pqp.deviceIp == null)
                    {
                        PosAnswerPackage tempPAP = client.SendPosRequest(pqp, 1000) as PosAnswerPackage;
                        if (tempPAP != null && tempPAP.RecordingExists)
                            return tempPAP;
                    }
                    else
                    {
                        if (client.Address.GetIP().ToString() == pqp.deviceIp)
                        {
                            PosAnswerPackage tempPAP = client.SendPosRequest(pqp, 1000) as PosAnswerPackage;
                            if (tempPAP != null && tempPAP.RecordingExists)
                                return tempPAP;
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Linear scan by Id; an empty list gives false.
        /// </summary>
        public bool IsContainPosOnList(List<Pos> PList, long id)
        {
            foreach (var Pos in PList)
                if (Pos.Id == id)
                    return true;
            return false;
        }

        /// <summary>
        /// Merges the pos list reported by the server at ip into the local list and saves the
        /// result. In client mode, local entries tagged with this ip whose Id the server no longer
        /// reports are removed first; entries of other servers are left alone. A reported pos that
        /// exists locally is updated field by field, keeping the local object; a new one is added
        /// as a copy. Example: local ids 1 and 2 from ip, reported ids 2 and 3: 2 is updated, 1
        /// removed and 3 added.
        /// </summary>
        public void Research_pos(List<Pos> Pos_current, string ip)
        {
            List<long> PosOnServer = new List<long>();
            if (Root.IsClientMode)
            {
                // Ids are collected first and removed in a second loop, because removing from
                // PosList while enumerating it would throw.
                foreach (var Pos in Instance.PosList)
                {
                    if (!IsContainPosOnList(Pos_current, Pos.Id))
                    {
                        if (Pos.ServerIp == ip)
                            PosOnServer.Add(Pos.Id);
                    }
                }

                foreach (var rem in PosOnServer)
                {
                    Instance.PosList.RemoveAll(e => e.Id == rem);
                }
            }
            foreach (Pos p in Pos_current)
            {               
                Pos e = StaticTools.FindPosByPosId(Instance.PosList, p.Id);
                if (e != null)
                {
                    // The matched local entry is re-tagged with this server's ip, whatever
                    // ServerIp it had before.
                    e.ServerIp = ip;
                    e.Id = p.Id;
                    e.QuasarenId = p.QuasarenId;
                    e.Id = p.Id;
                    e.Name = p.Name;
                    e.Lan._IpAddress = p.Lan._IpAddress;
                    e.Lan._Port = p.Lan._Port;
                    e.Com._BaudRate = p.Com._BaudRate;
                    e.Com._DataBits = p.Com._DataBits;
                    e.Com._Parity = p.Com._Parity;
                    e.Com._PortName = p.Com._PortName;
                    e.Com._StopBits = p.Com._StopBits;
                    // StreamId and IgnoredList end up as the reported pos's own list objects; the
                    // new lists created just before are replaced immediately.
                    e.StreamId = new List<long>();
                    e.StreamId = p.StreamId;
                    e.IgnoredList = new List<string>();
                    e.IgnoredList = p.IgnoredList;
                    e.IsComDevice = p.IsComDevice;
                    e.IsUDPDevice = p.IsUDPDevice;
                    e.IsTCPDevice = p.IsTCPDevice;
                    e.ICamera = p.ICamera;
                    e.NewLineChar = p.NewLineChar;
                    e.ReceiptsEndLine = p.ReceiptsEndLine;
                    e.ReceiptsStartLine = p.ReceiptsStartLine;
                    e.PosType = p.PosType;
                    e.HighLihgt = p.HighLihgt;
                    e.NumberOkPlateText = p.NumberOkPlateText;
                    e.NumberOkPlateSelected = p.NumberOkPlateSelected;
                    e.NumberOkDirectionText = p.NumberOkDirectionText;
                    e.NumberOkDirectionSelected = p.NumberOkDirectionSelected;
                    e.NumberOkDescriptionText = p.NumberOkDescriptionText;
                    e.NumberOkDescriptionSelected = p.NumberOkDescriptionSelected;
                    e.NumberOkCountryText = p.NumberOkCountryText;
                    e.NumberOkCountrySelected = p.NumberOkCountrySelected;
                    e.NumberOkConfidenceText = p.NumberOkConfidenceText;
                    e.NumberOkConfidenceSelected = p.NumberOkConfidenceSelected;
                    e.NumberOkStatusText = p.NumberOkStatusText;
                    e.NumberOkStatusSelected = p.NumberOkStatusSelected;
                    e.NumberOkZoneText = p.NumberOkZoneText;
                    e.NumberOkZoneSelected = p.NumberOkZoneSelected;
                    e.NumberOkAccessText = p.NumberOkAccessText;
                    e.NumberOkAccessSelected = p.NumberOkAccessSelected;
                    e.NumberOkDateAndTimeText = p.NumberOkDateAndTimeText;
                    e.NumberOkDateAndTimeSelected = p.NumberOkDateAndTimeSelected;

                    e.ANPR2_Settings.OCRSettings = p.ANPR2_Settings.OCRSettings;
                    e.ANPR2_Settings.OCRHighlightSettings = p.ANPR2_Settings.OCRHighlightSettings;
                }
                else
                {
                    // Only client mode tags new entries with the server's ip; on a server the copy
                    // keeps the ServerIp it was reported with.
                    if (Root.IsClientMode)
                        p.ServerIp = ip;
                    Instance.PosList.Add(StaticTools.CopyPosObject(p));
                }
            }
            // Saved after every merge, so the client's configuration file reflects the latest
            // server lists.
            Instance.SavePosList();
        }
        
        /// <summary>
        /// Entry point for server answers, ignored unless the current group is Administrators, or
        /// Operators with the Pos right. A null answer records that no response arrived and stops.
        /// A reported pos list is merged only in client mode. The grid is then routed by the
        /// answer's IsDiscreet and Playback flags.
        /// </summary>
        public void UpdatePosPackage(object answer, string ip)
        {
            if (Root.BaseQuasarenRoot.UserManager != null)
                if (Root.BaseQuasarenRoot.UserManager.CurrentGroup != null)
                    if (Root.BaseQuasarenRoot.UserManager.CurrentGroup.GroupType == GroupType.Administrators || (Root.BaseQuasarenRoot.UserManager.CurrentGroup.GroupType == GroupType.Operators && Root.BaseQuasarenRoot.UserManager.CurrentGroup.Pos))
                    {
                        // A cast rather than as, so an answer of another type throws here.
                        PosAnswerPackage pas = (PosAnswerPackage)answer;
                        if (pas == null)
                            ResposeFromServerPresent = false;
                        else
                            ResposeFromServerPresent = true;
                        if (pas == null)
                            return;
                        if (pas.PosList != null)
                            if (Root.IsClientMode)
                            {
                                Research_pos(pas.PosList, ip);
                                Instance.UpdatePosListOnClient = true;
                            }
                        // Plain answers are merged through handleSearchResult; discreet ones
                        // replace dtable_search, with Playback deciding playbackClient, which
                        // UpdateTextBufferPlayback waits for. A grid with IsDiscreet false and
                        // Playback true matches none of the three branches and is not stored.
                        if (pas.Grid != null && !pas.IsDiscreet && !pas.Playback)
                        {                                                       
                            handleSearchResult(pas, ip);                          
                        }
                        if (pas.Grid != null && pas.IsDiscreet && !pas.Playback)
                        {
                            Instance.dtable_search = new DataSet();
                            Instance.dtable_search = pas.Grid.Copy();
                            Instance.DatagridSearchingChanged = true;
                            Instance.IsDiscreet = true;
                            playbackClient = false;
                        }
                        if (pas.Grid != null && pas.IsDiscreet && pas.Playback)
                        {
                            Instance.dtable_search = new DataSet();
                            Instance.dtable_search = pas.Grid.Copy();
                            Instance.DatagridSearchingChanged = true;
                            Instance.IsDiscreet = true;
                            Instance.playbackClient = true;
                        }
                    }
        }

        /// <summary>
        /// Merges a plain search grid into dtable_search, so answers from several servers
        /// accumulate in one data set. A grid with no tables changes nothing. If dtable_search is
        /// null the merge is skipped, but the flags are still set and ReceivedSearchingResult still
        /// fires.
        /// </summary>
        private void handleSearchResult(PosAnswerPackage pas, string ip)
        {
            if (pas.Grid.Tables.Count > 0)
            {
                Instance.dtable_search?.Merge(pas.Grid);
                Instance.IsDiscreet = false;
                playbackClient = false;
                Instance.DatagridSearchingChanged = true;
                ReceivedSearchingResult?.Invoke();
            }
        }

        /// <summary>
        /// Console dump, one row per line with every cell preceded by two tabs; column headers are
        /// not printed.
        /// </summary>
        public static void WriteTableInOutput(DataTable dt)
        {
            Console.WriteLine();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                    Console.Write("\t\t" + dt.Rows[i].ItemArray[j]);
                Console.WriteLine();
            }
        }

        #region render

        /// <summary>
        /// Returns the live list, not a copy, so a caller that changes it changes the engine's
        /// configuration.
        /// </summary>
        public object GetPosList()
        {
            return PosList;
        }
        #endregion

        /// <summary>
        /// Ładuje stary plik konfiguracyjny z pliku xml
        /// </summary>
        /// <returns>obiekt serializowany lub null</returns>
        static public Pos_engine LoadOldConfiguration()
        {
            // The legacy file is read with LoadFromBinary even though its name ends in .xml.
            string path = Path.Combine(Quasaren.Common.Static.Paths.ConfigurationDirectory, "Quasaren.Pos.Pos_engine.xml");
            
            Save.SaveClass.LoadFromBinary<Pos_engine>(path, out Pos_engine pos);
            return pos;
        }

        /// <summary>
        /// Ładuje plik z katalogu Configuration
        /// </summary>
        /// <returns>obiekt serializowany lub null</returns>
        static public Pos_engine LoadConfiguration()
        {
            // Current configuration file, binary format; Load tries it before the legacy file.
            string path = Path.Combine(Quasaren.Common.Static.Paths.ConfigurationDirectory, "pos");

            Save.SaveClass.Load<Pos_engine>(path, out Pos_engine pos, SerializationMethod.Binary);
            return pos;
        }

        /// <summary>
        /// Zapisuje plik konfiguracji do katalogu Configuration
        /// </summary>
        /// <param name="pos"></param>
        static public void SaveConfigturation(Pos_engine pos)
        {
            string path = Path.Combine(Quasaren.Common.Static.Paths.ConfigurationDirectory, "pos");
            // The legacy file is deleted only after a successful save, so a failed save leaves it
            // in place for the next Load.
            if (Save.SaveClass.Save(path,pos, SerializationMethod.Binary, false))
            {
                string oldFile = Path.Combine(Quasaren.Common.Static.Paths.ConfigurationDirectory, "Quasaren.Pos.Pos_engine.xml");
                if (File.Exists(oldFile))
                    File.Delete(oldFile);
            }
        }

        /// <summary>
        /// Appends one XML-serialized object followed by a &lt;separator/&gt; marker, creating the
        /// file if needed. The marker follows the closing tag on the same line, which is how
        /// GetReceiptsFromFile finds where each record ends.
        /// </summary>
        public static void Save_posAdd<T>(string filename, T ob)
        {
            using (StreamWriter sr = new StreamWriter(filename, true))
            {
                ser = new XmlSerializer(typeof(T));
                ser.Serialize(sr, ob);
                sr.WriteLine("<separator/>");
            }
        }

        /// <summary>
        /// Scans a file written by Save_posAdd, deserializes each record between markers as a list
        /// of lines, and adds to list every receipt whose first line is strictly after from, whose
        /// last line is strictly before to, and which has a line containing key_word. Reading stops
        /// at end of file or at the first empty line. If the file cannot be opened, list is left
        /// unchanged.
        /// </summary>
        public void GetReceiptsFromFile(string filename, string key_word, DateTime from, DateTime to)
        {
            TextReader sr;
            try
            {
                sr = new StreamReader(filename);
            }
            catch
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            string read = sr.ReadLine();
            // Lines of a record are joined without line breaks until the line holding the marker,
            // whose text before the marker completes the record.
            while (!string.IsNullOrEmpty(read))
            {

                if (read.IndexOf("<separator/>") > -1)
                {
                    sb.AppendLine(read.Substring(0, read.IndexOf("<separator/>")));
                    StringReader stringReader = new StringReader(sb.ToString());
                    List<Receipt_line_and_date> ld = ToRec(stringReader);
                    if (ld[0].Date > from && ld[ld.Count - 1].Date < to && key_word_present(key_word, ld) > -1)
                    {
                        Receipt new_receipt = new Receipt(ld);
                        // Finder holds the index of the first matching line, e.g. 2 when the key
                        // first appears in the third line.
                        new_receipt.Finder = key_word_present(key_word, ld);
                        list.Add(new_receipt);
                    }
                    sb = new StringBuilder();
                }
                else
                    sb.Append(read);
                read = sr.ReadLine();
            }
            sr.Close();
        }

        private int key_word_present(string key, List<Receipt_line_and_date> ld)
        {
            for (int i = 0; i < ld.Count; i++)
            {
                if (ld[i].Line.Contains(key))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns null when the text is not a valid serialized list.
        /// </summary>
        private List<Receipt_line_and_date> ToRec(StringReader sb)
        {
            XmlSerializer ser = new XmlSerializer(typeof(List<Receipt_line_and_date>));
            List<Receipt_line_and_date> rec = null;
            try
            {
                rec = ser.Deserialize(sb) as List<Receipt_line_and_date>;
            }
            catch (Exception) { }

            return rec;
        }

        /// <summary>
        /// Pre-increments under o, so concurrent callers get distinct ids: with the counter at 41,
        /// two callers receive 42 and 43.
        /// </summary>
        public int GetDBReceiptIndex()
        {
            lock (o)
            {
                db_receipt_last_index++;
                return db_receipt_last_index;
            }
        }

        /// <summary>
        /// Client-side handling of one live text line: finds the local camera for the stream and
        /// the pos for its stream id, runs the parser for the pos type to update colour, condition
        /// triggers and parse state, then appends the resulting text to the camera's pos view.
        /// Without a pos the colour stays yellow and nothing is shown; a camera that is not an IPos
        /// gets no text.
        /// </summary>
        public void UpdatePosTextStream(object o, string IpAddress)
        {
            PosTextStream pre = (PosTextStream)o;
            int id = pre.StreamId;
            ICamera icam = CameraAndPos.FindaLocalCam(id, IpAddress);
            Pos pos = StaticTools.FindPosByStreamId(pre.StreamId);
            Color color = Color.Yellow;
            string anprText = "";
            if (pos != null)
            {
                // The colour is reset to yellow before each parse, so red left by an earlier line
                // does not carry over to this one.
                if (pos.PosType == pos.videoAnalyticsName)
                {
                    pos.color = Color.Yellow;
                    VideoAnalyticsParser(pre.Line, false, pos);
                    color = pos.color;
                }
                else if (pos.PosType == "THERMAL")
                {
                    pos.color = Color.Yellow;
                    ThermalParser2(pre.Line, false, pos);
                    color = pos.color;
                }
                else if (pos.PosType == "NUMBER-OK" || pos.PosType == "ANPR-2")
                {
                    pos.color = Color.Yellow;
                    anprText = ANPRParser_ForClient(pre.Line, pos);
                    color = pos.color;
                }
                else
                    color = CheckColorCondition(pre.Line, pos);
                
            }
            List<string> responseList = new List<string>();
            if (icam is IPos && pos != null)
            {
                if (pos.PosType == "POSNET" || pos.PosType == "Default")
                    ((IPos)icam).AddPosLine(new PosListView(Posnet.PosnetFrameParser(pre.Line), color));
                else if (pos.PosType == "THERMAL")
                {
                    // Parsed a second time with no pos, which gives the parser a throwaway Pos, so
                    // the display text is produced without advancing the real pos's transaction or
                    // firing its conditions again.
                    responseList = ThermalParser2(pre.Line, false, null).Split('\n').ToList();
                    foreach (var response in responseList)
                        ((IPos)icam).AddPosLine(new PosListView(response, color));
                }
                else if (pos.PosType == "NUMBER-OK" || pos.PosType == "ANPR-2")
                {
                    responseList = anprText.Split('\n').ToList();
                    foreach (var response in responseList)
                        ((IPos)icam).AddPosLine(new PosListView(response, color));
                }
                else if (pos.PosType == pos.videoAnalyticsName)
                {
                    // Video analytics lines are also parsed twice; with writeToBase false neither
                    // call writes to the database.
                    responseList = VideoAnalyticsParser(pre.Line, false, pos);
                    foreach (var response in responseList)
                        ((IPos)icam).AddPosLine(new PosListView(response, color));
                }
            }
        }

        /// <summary>
        /// Returns red when the line matches the pos's colour rule and yellow otherwise, after
        /// first evaluating the event conditions for their trigger side effects. For "Default" the
        /// rule is a text match on the whole line and needs at least two characters. For the
        /// tab-separated frame type, ColorsChoiceParserMethod picks one frame family: 1 sale or
        /// reversal lines, 2 login and logout, 3 payment and cash-out, 4 drawer, 5 package start,
        /// complete and cancel, 6 discounts. Any other type, or a null line, gives yellow.
        /// </summary>
        private Color CheckColorCondition(string message, Pos owner)
        {
            if (message != null)
            {
                CheckEventsCondition(message, owner);
                if (owner.colorEventRule != null && owner.colorEventRule.Length > 1 && owner.PosType == "Default")
                {
                    if (StaticTools.IsSourcMatchTextCondition(message, owner.colorEventRule))
                        return Color.Red;
                    return Color.Yellow;
                }
                if (owner.PosType == "POSNET")
                {
                    if (owner.ColorsChoiceParserMethod == 1)
                    {
                        // Tab-separated fields: [1] is matched with ColorsPLU, [3] with
                        // ColorsNazwaTowaru, and [5] and [6] with ColorsCena and ColorsWartosc
                        // after StaticTools.ConvertToGrosz. ColorsStornowanie true selects
                        // reversal frames, false selects sale frames; the fields are read only
                        // after the frame type and flag have matched.
                        string[] ls = message.Split('\t');
                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.ReceiptReversal && owner.ColorsStornowanie && StaticTools.IsSourceMatchToAnyNumericCondition(ls[1], owner.ColorsPLU) && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(ls[5]), owner.ColorsCena) && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(ls[6]), owner.ColorsWartosc) && StaticTools.IsSourcMatchTextCondition(ls[3], owner.ColorsNazwaTowaru) && owner.ColorsChoiceParserMethod == 1)
                        {
                            return Color.Red;
                        }

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.ReceiptSale && !owner.ColorsStornowanie && StaticTools.IsSourceMatchToAnyNumericCondition(ls[1], owner.ColorsPLU) && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(ls[5]), owner.ColorsCena) && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(ls[6]), owner.ColorsWartosc) && StaticTools.IsSourcMatchTextCondition(ls[3], owner.ColorsNazwaTowaru) && owner.ColorsChoiceParserMethod == 1)
                        {
                            return Color.Red;
                        }
                    }

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashierLogin && owner.ColorsLogowanie && owner.ColorsChoiceParserMethod == 2)
                    {
                        return Color.Red;
                    }

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashierLogout && owner.ColorsWylogowanie && owner.ColorsChoiceParserMethod == 2)
                    {
                        return Color.Red;
                    }

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.Payment && owner.ColorsWplata && owner.ColorsChoiceParserMethod == 3)
                    {
                        return Color.Red;
                    }

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashOut && owner.ColorsWyplata && owner.ColorsChoiceParserMethod == 3)
                    {
                        return Color.Red;
                    }

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.Drawer && owner.ColorsChoiceParserMethod == 4)
                    {
                        return Color.Red;
                    }

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.PackageComplete && owner.ColorsZakonczone && owner.ColorsChoiceParserMethod == 5)
                    {
                        return Color.Red;
                    }

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.PackageCancelation && owner.ColorsAnulowane && owner.ColorsChoiceParserMethod == 5)
                    {
                        return Color.Red;
                    }

                    // Discount frames need field [3] equal to "1" and field [5] matching
                    // ColorsRabat; ColorsRabatTyp 0 ignores field [4], 1 requires it to be "1",
                    // and 2 requires "0".
                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.DiscountOrCoating1 || Posnet.GetFrameType(message) == Posnet.PosnetFrameType.DiscountOrCoating2)
                    {
                        string[] ls = message.Split('\t');
                        if (ls[3] == "1" && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(ls[5]), owner.ColorsRabat) && owner.ColorsRabatTyp == 0 && owner.ColorsChoiceParserMethod == 6)
                        {
                            return Color.Red;
                        }

                        if (ls[3] == "1" && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(ls[5]), owner.ColorsRabat) && ls[4] == "1" && owner.ColorsRabatTyp == 1 && owner.ColorsChoiceParserMethod == 6)
                        {
                            return Color.Red;
                        }

                        if (ls[3] == "1" && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(ls[5]), owner.ColorsRabat) && ls[4] == "0" && owner.ColorsRabatTyp == 2 && owner.ColorsChoiceParserMethod == 6)
                        {
                            return Color.Red;
                        }
                    }

                    if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.StartPacking && owner.ColorsChoiceParserMethod == 5 && owner.ColorsRozpoczecie)
                    {
                        return Color.Red;
                    }
                }
            }

            return Color.Yellow;
        }

        /// <summary>
        /// Same frame matching as CheckColorCondition, but done per Condition in owner.LCondition
        /// against its Events* settings, calling owner.TriggerOn on each match instead of
        /// returning. One line can trigger several conditions, and each condition at most once,
        /// since the branches open to one condition exclude each other by frame type or
        /// EventsRabatTyp.
        /// </summary>
        private void CheckEventsCondition(string message, Pos owner)
        {
            if (message != null)
            {
                foreach (Condition cond in owner.LCondition)
                {
                    // A "Default" rule of at least two characters is matched against the whole
                    // line; a miss sets cond.IsOn to InputOutputState.True, and continue skips the
                    // frame checks. A "Default" condition with a shorter rule falls through and
                    // matches nothing.
                    if (owner.PosType == "Default" && cond.triggerEventRule!=null && cond.triggerEventRule.Length>1)
                    {
                        if (StaticTools.IsSourcMatchTextCondition(message, cond.triggerEventRule) && cond.triggerEventRule.Length>0)
                            owner.TriggerOn(cond);
                        else
                            cond.IsOn = Quasaren.Common.Enums.InputOutput.InputOutputState.True;
                        continue;
                    }
                    if (owner.PosType == "POSNET")
                    {
                        if (cond.EventsChoiceParserMethod == 1)
                        {
                            string[] ls = message.Split('\t');
                            if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.ReceiptReversal && cond.EventsStornowanie && StaticTools.IsSourceMatchToAnyNumericCondition(ls[1], cond.EventsPLU) && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(ls[5]), cond.EventsCena) && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(ls[6]), cond.EventsWartosc) && StaticTools.IsSourcMatchTextCondition(ls[3], cond.EventsNazwaTowaru) && cond.EventsChoiceParserMethod == 1)
                            {
                                owner.TriggerOn(cond);
                            }

                            if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.ReceiptSale && !cond.EventsStornowanie && StaticTools.IsSourceMatchToAnyNumericCondition(ls[1], cond.EventsPLU) && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(ls[5]), cond.EventsCena) && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(ls[6]), cond.EventsWartosc) && StaticTools.IsSourcMatchTextCondition(ls[3], cond.EventsNazwaTowaru) && cond.EventsChoiceParserMethod == 1)
                            {
                                owner.TriggerOn(cond);
                            }
                        }

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashierLogin && cond.EventsLogowanie && cond.EventsChoiceParserMethod == 2)
                        {
                            owner.TriggerOn(cond);
                        }

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashierLogout && cond.EventsWylogowanie && cond.EventsChoiceParserMethod == 2)
                        {
                            owner.TriggerOn(cond);
                        }

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.Payment && cond.EventsWplata && cond.EventsChoiceParserMethod == 3)
                        {
                            owner.TriggerOn(cond);
                        }

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.CashOut && cond.EventsWyplata && cond.EventsChoiceParserMethod == 3)
                        {
                            owner.TriggerOn(cond);
                        }

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.Drawer && cond.EventsChoiceParserMethod == 4)
                        {
                            owner.TriggerOn(cond);
                        }

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.PackageComplete && cond.EventsZakonczone && cond.EventsChoiceParserMethod == 5)
                        {
                            owner.TriggerOn(cond);
                        }

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.PackageCancelation && cond.EventsAnulowane && cond.EventsChoiceParserMethod == 5)
                        {
                            owner.TriggerOn(cond);
                        }

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.StartPacking && cond.EventsRozpoczecie && cond.EventsChoiceParserMethod == 5)
                        {
                            owner.TriggerOn(cond);
                        }

                        if (Posnet.GetFrameType(message) == Posnet.PosnetFrameType.DiscountOrCoating1 || Posnet.GetFrameType(message) == Posnet.PosnetFrameType.DiscountOrCoating2)
                        {
                            string[] ls = message.Split('\t');


                            if (ls[3] == "1" && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(ls[5]), cond.EventsRabat) && cond.EventsRabatTyp == 0 && cond.EventsChoiceParserMethod == 6)
                            {
                                owner.TriggerOn(cond);
                            }

                            if (ls[3] == "1" && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(ls[5]), cond.EventsRabat) && ls[4] == "1" && cond.EventsRabatTyp == 1 && cond.EventsChoiceParserMethod == 6)
                            {
                                owner.TriggerOn(cond);
                            }

                            if (ls[3] == "1" && StaticTools.IsSourceMatchToAnyNumericCondition(StaticTools.ConvertToGrosz(ls[5]), cond.EventsRabat) && ls[4] == "0" && cond.EventsRabatTyp == 2 && cond.EventsChoiceParserMethod == 6)
                            {
                                owner.TriggerOn(cond);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Server path: the only one that writes to the database, passing the channel into the
        /// message and the pos for colour and events.
        /// </summary>
        public static string ANPRParser_ForSerwer(string message, Pos pos, int channel)
        {
            return ANPRMessageParser(message, pos, channel, true);
        }
        /// <summary>
        /// Client path: the pos supplies colour, events and its own field layout; with pos null the
        /// fixed layout is returned.
        /// </summary>
        public static string ANPRParser_ForClient(string message, Pos pos = null)
        {
            return ANPRMessageParser(message, pos);
        }
        /// <summary>
        /// Playback and export pass no pos, so they get the fixed layout with no colour change,
        /// events or database write.
        /// </summary>
        public static string ANPRParser_ForPlayback(string message)
        {
            return ANPRMessageParser(message);
        }

        public static string ANPRParser_ForExport(string message)
        {
            return ANPRMessageParser(message);
        }

        /// <summary>
        /// Builds an ANPR_message from the raw line; without a plate the result is an empty string
        /// and nothing else happens. Otherwise it optionally writes the record, sets the pos
        /// colour, fires plate conditions and returns display text. Failures in the write, colour
        /// or event steps are swallowed, so the text is still produced.
        /// </summary>
        static string ANPRMessageParser(string message, Pos pos = null, int channel = -1, bool WriteToBase = false)
        {
            ANPR_message anprMessage = new ANPR_message(message, channel);
            if (!string.IsNullOrEmpty(anprMessage.plate))
            {
                int id = 0;
                try
                {
                    if (WriteToBase)
                        id = ANPR_DB.WriteToDB(pos, anprMessage, id);
                    // Only "ANPR-2" uses the ANPR_OSD highlight settings; any other type with a
                    // pos uses the NumberOk colour rules.
                    if (pos != null)
                    {
                        if (pos.PosType == "ANPR-2")
                            pos.color = ANPR_OSD.OSDColor(anprMessage, pos.ANPR2_Settings.OCRHighlightSettings);
                        else
                            NumberOK_OSDColor(pos, anprMessage);
                        
                        // Conditions fire on server and client alike whenever a pos is given.
                        PlateEvent(pos, anprMessage);
                    }
                }
                catch (Exception)
                {
                }
                // state and accessor are translated texts; accessor appears only in the fixed
                // layout used when there is no pos.
                string state = ANPR_Texts.NumberOKFrameType(anprMessage.FrameType);
                string accessor = ANPR_Texts.NumberOKAccessorToTranslateString(anprMessage.Accessor);
                if (pos != null)
                {
                    if (pos.PosType == "ANPR-2")
                        return ANPR_OSD.TextBuilder(anprMessage, pos.ANPR2_Settings.OCRSettings, state);
                    else
                        return OKPlate_BuildTextToShow(anprMessage, pos, state);
                }
                else
                    return state + StaticTexts.text_plate + ": " + anprMessage.plate + " " + accessor + "  " + StaticTexts.text_direction + " " + anprMessage.CarDirection + " " + StaticTexts.text_note + " " + anprMessage.EtalonDescription;
            }
            else
                return "";
        }

        /// <summary>
        /// Builds display text from the pos's NumberOk* switches in a fixed order: date and time,
        /// status, plate, country, access, zone, confidence, direction, description. Each selected
        /// part is its label, a space, the value and trailing spaces; with every switch off the
        /// result is an empty string.
        /// </summary>
        [Obsolete]
        private static string OKPlate_BuildTextToShow(ANPR_message anprMessage, Pos pos, string state)
        {
            string ToShow = "";

            if (pos.NumberOkDateAndTimeSelected)
            {
                DateTime OKPlateTime;
                DateTime Date = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                // TimeStampInMilisecId is taken as milliseconds since 1970-01-01 and rounded to
                // whole seconds: 1234567 gives 1234.567 and so 1235 s. Math.Round rounds exact
                // halves to even, so 2500 gives 2 s. The result has Unspecified kind, which
                // ToLocalTime converts as if it were UTC.
                Date = Date.AddSeconds(Math.Round(Convert.ToInt64(anprMessage.TimeStampInMilisecId) / 1000.0));

                OKPlateTime = Date.ToLocalTime();
                ToShow += pos.NumberOkDateAndTimeText + " " + OKPlateTime.ToLongDateString() + " " + OKPlateTime.ToLongTimeString() + " ";
            }
            if (pos.NumberOkStatusSelected)
                ToShow += pos.NumberOkStatusText + " " + state + "  ";
            if (pos.NumberOkPlateSelected)
                ToShow += pos.NumberOkPlateText + " " + anprMessage.plate + "  ";
            if (pos.NumberOkCountrySelected)
                ToShow += pos.NumberOkCountryText + " " + anprMessage.country + "  ";
            if (pos.NumberOkAccessSelected)
                ToShow += pos.NumberOkAccessText + " " + anprMessage.access + "  ";
            // The zone is shown one-based: ZoneIndex "0" is displayed as 1. A non-numeric value
            // makes int.Parse throw, and this call runs outside the caller's try.
            if (pos.NumberOkZoneSelected)
                ToShow += pos.NumberOkZoneText + " " + (int.Parse(anprMessage.ZoneIndex) + 1) + "  ";
            if (pos.NumberOkConfidenceSelected)
                ToShow += pos.NumberOkConfidenceText + " " + anprMessage.PlateConfidenceInPercent + "%  ";
            if (pos.NumberOkDirectionSelected)
                ToShow += pos.NumberOkDirectionText + " " + anprMessage.CarDirection + "  ";
            if (pos.NumberOkDescriptionSelected)
                ToShow += pos.NumberOkDescriptionText + " " + anprMessage.EtalonDescription + "  ";

            return ToShow;
        }

        /// <summary>
        /// Sets pos.color to red when colour rules are enabled and the plate passes every active
        /// filter; it never sets another colour, so the caller's earlier yellow remains on a miss.
        /// Access and direction filter only when they are not their non-specified values, and empty
        /// plate or country rules accept anything. Example: a specific accessor with direction
        /// non-specified requires that accessor, and any direction passes.
        /// </summary>
        [Obsolete]
        private static void NumberOK_OSDColor(Pos pos, ANPR_message aNPRData)
        {
            bool TurnOnAccess = true;
            if (pos.NumberOkColorsAccessValue == NumberOkAccessor.ACT_NON_SPECIFIED)
                TurnOnAccess = false;

            bool TurnOnDirection = true;
            if (pos.NumberOkColorsDirectionValue == NumberOkDirection.DIR_NONSPECIFIED)
                TurnOnDirection = false;

            if (pos.NumberOkColorsEnabledValue)
                if (!TurnOnAccess || pos.NumberOkColorsAccessValue == aNPRData.Accessor)
                    if (!TurnOnDirection || pos.NumberOkColorsDirectionValue == aNPRData.nod)
                        if (aNPRData.plate.IsSourcMatchTextCondition(pos.NumberOkColorsPlateValue) || pos.NumberOkColorsPlateValue.Length == 0)
                            if (aNPRData.country.IsSourcMatchTextCondition(pos.NumberOkColorsCountryValue) || pos.NumberOkColorsCountryValue.Length == 0)
                                pos.color = Color.Red;
        }

        /// <summary>
        /// Fires each condition whose NumberOkEvents* filters the plate passes; FT_ALL accepts any
        /// frame type. Whether access and direction are compared at all is decided by the pos-level
        /// NumberOkColors*Value settings, while the values compared come from each condition, so a
        /// pos with access non-specified ignores every condition's access value.
        /// </summary>
        static void PlateEvent(Pos pos, ANPR_message aNPRData)
        {
            bool TurnOnAccess = true;
            if (pos.NumberOkColorsAccessValue == NumberOkAccessor.ACT_NON_SPECIFIED)
                TurnOnAccess = false;

            bool TurnOnDirection = true;
            if (pos.NumberOkColorsDirectionValue == NumberOkDirection.DIR_NONSPECIFIED)
                TurnOnDirection = false;

            foreach (Condition cond in pos.LCondition)
            {
                if (!TurnOnAccess || cond.NumberOkEventsAccessValue == aNPRData.Accessor)
                    if (!TurnOnDirection || cond.NumberOkEventsDirectionValue == aNPRData.nod)
                        if (aNPRData.plate.IsSourcMatchTextCondition(cond.NumberOkEventsPlateValue) || cond.NumberOkEventsPlateValue.Length == 0)
                            if (aNPRData.country.IsSourcMatchTextCondition(cond.NumberOkEventsCountryValue) || cond.NumberOkEventsCountryValue.Length == 0)
                                if (cond.NumberOkEventsFrameType == NumberOkFrameType.FT_ALL || cond.NumberOkEventsFrameType == aNPRData.FrameType)
                                {
                                    pos.TriggerOn(cond);
                                }
            }
        }

        /// <summary>
        /// Parses one thermal printer frame into display text and updates the pos's running state:
        /// current transaction, collected raw lines, cashier, register and colour. Commands are
        /// told apart by the two-character code after the parameter list. With WriteToBase,
        /// finished transactions and cash or login records are stored. A null pos is replaced by a
        /// throwaway Pos, so callers can get text without touching real state.
        /// </summary>
        public static string ThermalParser2(string message, bool WriteToBase = false, Pos pos = null)
        {
            // NULs and line feeds go first, so '\r' is the only line separator left for the splits
            // below.
            message = message.Replace("\0", "");
            message = message.Replace("\n", "");
            if (pos == null)
                pos = new Pos();
            // check is the cleaned frame: it is stored as the raw line, passed to
            // ThermalDbManager, and returned on failure or for input that is not a frame.
            string check = message;

            if (pos.receipt == null)
                pos.receipt = new List<Receipt_line_and_date>();

            if (pos.thermal_transaction == null)
                pos.thermal_transaction = new ThermalTransaction(pos.thermal_kasa, pos.thermal_kasjer);

            string msg = check;
            List<string> od_p = new List<string>();
            List<string> do_od = new List<string>();
            string ns = "";
            string inm = "";
            string rest = "";
            int i = 0;

            try
            {

                // Input without this header skips all parsing, and msg stays check, so it is
                // displayed as received.
                if (message != null && message.Length > 2 && message[0] == 27 && message[1] == 'P') //27 80 <-> <ESC>P
                {
                    msg = "";
                    message = message.Remove(0, 2);
                   
                    // Drops the two characters before the last one and keeps the last: "abcXYz"
                    // becomes "abcz".
                    message = message.Remove(message.Length - 3, 2);

                    if (message.Length > 2)
                    {
                        // The parameter part runs up to the first '#' or '$'; without either the
                        // index runs past the end and the catch returns check.
                        for (i = 0; message[i] != '#' && message[i] != '$'; i++)
                            ns += message[i];
                    }
                    
                    message = message.Remove(0, i);
                    // The command code is the marker and the character after it, e.g. "$l"; od_p
                    // will hold the ';'-separated parameters from before it.
                    rest = "" + message[0] + message[1];
                    message = message.Remove(0, 2);
                    for (i = 0; i < message.Length; i++)
                        inm += message[i];
                    // Example: inm "A\rB/1,5/X" gives do_od ["A\rB", "1.5"], because a last piece
                    // without '\r' is dropped while one with it is cut at its last '\r', and rt
                    // ["A", "B/1.5/X"]; commas become dots in both for decimal values.
                    do_od = inm.Split('/').ToList<string>();
                    if (do_od.Count > 0)
                        if (do_od[do_od.Count - 1].Contains('\r'))
                            do_od[do_od.Count - 1] = do_od[do_od.Count - 1].Remove(do_od[do_od.Count - 1].LastIndexOf('\r'));
                        else
                            do_od.RemoveAt(do_od.Count - 1);
                    List<string> rt = new List<string>();
                    rt = inm.Split('\r').ToList<string>();
                    od_p = ns.Split(';').ToList<string>();
                    for (int a = 0; a < do_od.Count; a++)
                        do_od[a] = do_od[a].Replace(",", ".");
                    for (int a = 0; a < rt.Count; a++)
                        rt[a] = rt[a].Replace(",", ".");

                    // Every command except #i, #d, #p and #q joins pos.receipt; those four are
                    // stored directly through ThermalDbManager instead.
                    if (rest != "#i" && rest != "#d" && rest != "#p" && rest != "#q")
                        pos.receipt.Add(new Receipt_line_and_date(check));


                    //************************TRANM********************************
                    if (rest == "$h")//Transaction Start
                    {
                        if (pos.receipt == null)
                            pos.receipt = new List<Receipt_line_and_date>();
                        // Starting a transaction discards any unfinished one, and the new object
                        // takes the pos's last known register and cashier.
                        pos.thermal_transaction = new ThermalTransaction(pos.thermal_kasa, pos.thermal_kasjer);
                        msg = " \n\t" + StaticTexts.text_StartOfTransaction + "\t";
                        // When od_p[1] is not "0", rt[0] is stored as nr_sys and shown.
                        if (od_p.Count > 1)
                            if (od_p[1] != "0")
                            {
                                pos.thermal_transaction.nr_sys = rt[0];
                                msg = msg + "\n\t" + StaticTexts.text_PosSystemNumber + "  " + rt[0];
                            }
                    }
                    if (rest == "$l")//Transaction line
                    {

                        // do_od[0] split at '\r' gives [0] towar_nazwa, [1] towar_ilosc and [2]
                        // either towar_ptu or "P"; do_od[1] is towar_cena and do_od[2]
                        // towar_wartosc, the latter skipped with "P". od_p[0] equal to "0" marks
                        // the line as storno.
                        ThermalSaleLine L_o_t = new ThermalSaleLine();
                        if (od_p[0] == "0")
                        {
                            msg += "\t" + StaticTexts.text_PosGridSaleReversal + ":\n\t";
                            L_o_t.storno = true;
                        }
                        else
                        {
                            msg += "\t" + StaticTexts.text_PosGridSaleSale + ":\n\t";
                            L_o_t.storno = false;
                        }
                        // With "P", the codes 6, 7, 10 and 11 in od_p[0] each add one label; other
                        // codes add none.
                        if (do_od[0].Split('\r').ToList<string>()[2] == "P" && od_p[0] == "6")
                            msg += "\t" + StaticTexts.text_DepositTaken + ":\n\t";
                        if (do_od[0].Split('\r').ToList<string>()[2] == "P" && od_p[0] == "7")
                            msg += "\t" + StaticTexts.text_CancellationDepositTaken + ":\n\t";
                        if (do_od[0].Split('\r').ToList<string>()[2] == "P" && od_p[0] == "10")
                            msg += "\t" + StaticTexts.text_DepositIssued + ":\n\t";
                        if (do_od[0].Split('\r').ToList<string>()[2] == "P" && od_p[0] == "11")
                            msg += "\t" + StaticTexts.text_CancellationDepositIssued + ":\n\t";
                        msg += "\t" + do_od[0].Split('\r').ToList<string>()[0];
                        msg += " " + do_od[0].Split('\r').ToList<string>()[1];
                        if (do_od.Count > 1)
                            msg += " x" + do_od[1];
                        if (do_od.Count > 2 && do_od[0].Split('\r').ToList<string>()[2] != "P")
                            msg += " " + do_od[2];
                        if (do_od[0].Split('\r').ToList<string>()[2] != "P")
                            msg += do_od[0].Split('\r').ToList<string>()[2];

                        L_o_t.towar_nazwa = do_od[0].Split('\r').ToList<string>()[0];
                        L_o_t.towar_ilosc = do_od[0].Split('\r').ToList<string>()[1];
                        if (do_od[0].Split('\r').ToList<string>()[2] != "P")
                            L_o_t.towar_ptu = do_od[0].Split('\r').ToList<string>()[2];
                        if (do_od.Count > 1)
                            L_o_t.towar_cena = do_od[1];
                        if (do_od.Count > 2 && do_od[0].Split('\r').ToList<string>()[2] != "P")
                            L_o_t.towar_wartosc = do_od[2];
                        if (od_p.Count > 1 && od_p[1] != "0")//Discount+description on line
                        {
                            // The discount type is od_p[1] passed through DiscountSaleCorrection
                            // and its amount is do_od[3]; it is recorded both on the line and in
                            // the transaction's Discounts list.
                            msg += "\n\t" + ThermalTextAndDataConverters.getDiscountType(ThermalTextAndDataConverters.DiscountSaleCorrection(od_p[1]));
                            pos.thermal_transaction.Discounts.Add(new ThermalDiscount(ThermalTextAndDataConverters.DiscountSaleCorrection(od_p[1]), do_od[3]));
                            L_o_t.towar_rabat_wartosc = do_od[3];
                            L_o_t.towar_rabat_typ = ThermalTextAndDataConverters.DiscountSaleCorrection(od_p[1]);
                            
                            if (od_p.Count > 2)//OPIS
                            {
                                string opis_rabatu = "";

                                // Only description code "16" takes free text, from the first '\r'
                                // part of do_od[4]; for other codes getDiscountDescribe gets an
                                // empty text.
                                if (od_p[2] == "16")
                                    opis_rabatu = do_od[4].Split('\r').ToList<string>()[0];
                                
                                msg += " " + ThermalTextAndDataConverters.getDiscountDescribe(od_p[2], opis_rabatu);

                            }
                            if (od_p.Count > 2 && od_p[2] != "0")
                            {
                                L_o_t.towar_rabat_opis = od_p[2];
                            }
                            msg = msg + " " + do_od[3];
                        }
                        // The line is added before the colour and event checks, which read it back
                        // through Line.Last().
                        pos.thermal_transaction.Line.Add(L_o_t);

                        // Colour operation type 1 requires name, quantity, price, value and storno
                        // all to match the line just added.
                        if (pos.ThermalColorsOperationType == 1)
                            if (pos.thermal_transaction.Line.Last().towar_nazwa.IsSourcMatchTextCondition(pos.ThermalColorsName) && pos.thermal_transaction.Line.Last().towar_ilosc.IsSourceMatchToAnyNumericCondition(pos.ThermalColorsCount) && pos.thermal_transaction.Line.Last().towar_cena.IsSourceMatchToAnyNumericCondition(pos.ThermalColorsPrice) && pos.thermal_transaction.Line.Last().towar_wartosc.IsSourceMatchToAnyNumericCondition(pos.ThermalColorsValue) && pos.ThermalColorsStorno == pos.thermal_transaction.Line.Last().storno)
                                pos.color = Color.Red;

                        // Each condition of operation type 1 that matches fires; every other
                        // condition, including conditions of other types, gets IsOn set to
                        // InputOutputState.True.
                        foreach (Condition cond in pos.LCondition)
                            if (cond.ThermalEventsOperationType == 1
                                && pos.thermal_transaction.Line.Last().towar_nazwa.IsSourcMatchTextCondition(cond.ThermalEventsName) && pos.thermal_transaction.Line.Last().towar_ilosc.IsSourceMatchToAnyNumericCondition(cond.ThermalEventsCount)
                                && pos.thermal_transaction.Line.Last().towar_cena.IsSourceMatchToAnyNumericCondition(cond.ThermalEventsPrice) && pos.thermal_transaction.Line.Last().towar_wartosc.IsSourceMatchToAnyNumericCondition(cond.ThermalEventsValue)
                                && cond.ThermalEventsStorno == pos.thermal_transaction.Line.Last().storno)
                                pos.TriggerOn(cond);
                            else
                                cond.IsOn = Quasaren.Common.Enums.InputOutput.InputOutputState.True;

                    }

                    // #w only produces text; transaction and pos state are unchanged.
                    if (rest == "#w")//Deposit released
                    {
                        msg = msg + StaticTexts.text_DepositIssued + ": \n";
                        if (do_od[0].Split('\r').ToList<string>().Count > 0)
                            msg += "\t" + StaticTexts.text_PosGridSaleAmount + "  " + do_od[0].Split('\r').ToList<string>()[0];
                        if (do_od[0].Split('\r').ToList<string>().Count > 1)
                            msg += "\t" + StaticTexts.text_CashRegister + "  " + do_od[0].Split('\r').ToList<string>()[1];
                        if (do_od[0].Split('\r').ToList<string>().Count > 2)
                            msg += "\t" + StaticTexts.text_PosOtherCashier + "  " + do_od[0].Split('\r').ToList<string>()[2];
                    }

                    if (rest == "$e")//Payment
                    {
                        // od_p[0] "0" marks the transaction cancelled: rt[0] and rt[1] become kasa
                        // and kasjer, and with od_p[2] equal to "1", rt[2] becomes nr_sys.
                        if (od_p[0] == "0")
                        {
                            pos.thermal_transaction.anulow = true;
                            pos.thermal_transaction.kasjer = pos.thermal_kasjer;
                            pos.thermal_transaction.kasa = pos.thermal_kasa;
                            msg = msg + "\n\t" + StaticTexts.text_CashRegister + "  " + rt[0];
                            pos.thermal_transaction.kasa = rt[0];
                            msg = msg + "\t" + StaticTexts.text_PosOtherCashier + "  " + rt[1];
                            pos.thermal_transaction.kasjer = rt[1];
                            if (od_p.Count > 2)
                            {
                                if (od_p[2] == "1")
                                {
                                    msg = msg + "\n\t" + StaticTexts.text_PosSystemNumber + "  " + rt[2];
                                    pos.thermal_transaction.nr_sys = rt[2];
                                }
                            }

                            msg = msg + "\n\t" + StaticTexts.text_CancellationOfTransaction + "\t";
                        }

                        // od_p[0] "1": with at least four parameters the summary row is rt[1 +
                        // od_p[2]], e.g. od_p[2] "2" selects rt[3]; its '/' fields are [0] wplata,
                        // [1] total and, when exactly six parameters are present, [2] a discount
                        // of type od_p[4]. With fewer parameters the summary row is rt[1].
                        if (od_p[0] == "1")
                        {
                            pos.thermal_transaction.anulow = false;

                            pos.thermal_transaction.kasjer = pos.thermal_kasjer;
                            pos.thermal_transaction.kasa = pos.thermal_kasa;

                            if (od_p.Count >= 4)
                            {
                                if (od_p.Count == 6)
                                {
                                    if (od_p[4] != "0")
                                        msg = msg + "\t" + ThermalTextAndDataConverters.getDiscountType(od_p[4]) + "  " + rt[1 + int.Parse(od_p[2])].Split('/').ToList<string>()[2];
                                    // The discount is recorded even when od_p[4] is "0"; only its
                                    // text is skipped.
                                    pos.thermal_transaction.Discounts.Add(new ThermalDiscount(od_p[4], rt[1 + int.Parse(od_p[2])].Split('/').ToList<string>()[2]));
                                }
                                msg = msg + "\n\t" + StaticTexts.text_Sum + "  " + rt[1 + int.Parse(od_p[2])].Split('/').ToList<string>()[1];
                                pos.thermal_transaction.total = rt[1 + int.Parse(od_p[2])].Split('/').ToList<string>()[1];
                                msg += "\n\t- - - - - - - - - - - - - -  - - - - -\n";
                                msg = msg + "\t" + StaticTexts.text_Cash + "  " + rt[1 + int.Parse(od_p[2])].Split('/').ToList<string>()[0];
                                pos.thermal_transaction.wplata = rt[1 + int.Parse(od_p[2])].Split('/').ToList<string>()[0];
                                msg = msg + "\n\t" + StaticTexts.text_Code + "  " + rt[0];
                                // When od_p[2] is not "0", nr_sys is the part of rt[1] before its
                                // first '/'.
                                if (od_p[2] != "0")
                                {
                                    msg = msg + "\n\t" + StaticTexts.text_PosSystemNumber + "  " + rt[1];
                                    pos.thermal_transaction.nr_sys = rt[1].Split('/').ToList<string>().First();
                                }
                            }
                            else
                            {
                                msg = msg + "\n\t" + StaticTexts.text_Sum + "  " + rt[1].Split('/').ToList<string>()[1];
                                pos.thermal_transaction.total = rt[1].Split('/').ToList<string>()[1];
                                msg += "\n\t- - - - - - - - - - - - - -  - - - - -\n";
                                msg = msg + "\t" + StaticTexts.text_Cash + "  " + rt[1].Split('/').ToList<string>()[0];
                                pos.thermal_transaction.wplata = rt[1].Split('/').ToList<string>()[0];
                                msg = msg + "\n\t" + StaticTexts.text_Code + "  " + rt[0];
                            }
                            msg = msg + "\n\t" + StaticTexts.text_EndOfTheTransaction + "\t";
                        }

                        // Saved for every $e frame, cancelled or not; SaveThermalRaw_line_to_DB
                        // empties pos.receipt, while pos.thermal_transaction stays until the next
                        // $h replaces it.
                        if (WriteToBase)
                            SaveThermalTransactionToDB(SaveThermalRaw_line_to_DB(pos.receipt, pos.o), pos.thermal_transaction, pos.Id, pos.Name);


                    }

                    if (rest == "$x")//Transaction discount + payments
                    {
                        // Register and cashier come from the pos's last known values, which #i,
                        // #d, #p and #q keep up to date.
                        pos.thermal_transaction.kasjer = pos.thermal_kasjer;
                        pos.thermal_transaction.kasa = pos.thermal_kasa;
                        int technical_flag_offset_value = int.Parse(od_p[0]);
                        technical_flag_offset_value = 5;

                        pos.thermal_transaction.kasjer = pos.thermal_kasjer;
                        pos.thermal_transaction.kasa = pos.thermal_kasa;
                        // The summary row used below is rt[1 + 5 + 3], i.e. rt[9]. Its '/' fields:
                        // [0] total, [1] a discount of type od_p[3] when that is not "0", [2] to
                        // [5] amounts for flags od_p[4] to od_p[7], [6] and [7] shown for od_p[8]
                        // and od_p[9], and [8] reszta for od_p[10].
                        if (od_p[3] != "0")
                        {
                            msg = msg + "\t" + StaticTexts.text_PosGridSaleDiscount + "  " + rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[1];
                            pos.thermal_transaction.Discounts.Add(new ThermalDiscount(od_p[3], rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[1]));

                        }

                        msg = msg + "\n\t" + StaticTexts.text_Sum + "  " + rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[0];
                        pos.thermal_transaction.total = rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[0];
                        msg += "\n\t- - - - - - - - - - - - - -  - - - - -\n";
                        // Each of flags od_p[4] to od_p[7] equal to "1" records a payment with
                        // code "0" to "3" in that order, and the first also sets wplata; flags
                        // od_p[8] and od_p[9] only add text.
                        if (od_p[4] == "1")
                        {
                            msg = msg + "\t" + StaticTexts.text_Cash + "  " + rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[2];
                            pos.thermal_transaction.wplata = rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[2];
                            pos.thermal_transaction.Payments.Add(new ThermalPayment("0", ThermalTextAndDataConverters.getPaymentType("0"), rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[2]));
                        }
                        if (od_p[5] == "1")
                        {
                            msg = msg + "\t" + StaticTexts.text_Card + "  " + rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[3];
                            pos.thermal_transaction.Payments.Add(new ThermalPayment("1", ThermalTextAndDataConverters.getPaymentType("1"), rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[3]));
                        }
                        if (od_p[6] == "1")
                        {
                            msg = msg + "\t" + StaticTexts.text_Check + "  " + rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[4];
                            pos.thermal_transaction.Payments.Add(new ThermalPayment("2", ThermalTextAndDataConverters.getPaymentType("2"), rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[4]));
                        }
                        if (od_p[7] == "1")
                        {
                            msg = msg + "\t" + StaticTexts.text_Voucher + "  " + rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[5];
                            pos.thermal_transaction.Payments.Add(new ThermalPayment("3", ThermalTextAndDataConverters.getPaymentType("3"), rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[5]));
                        }
                        if (od_p[8] == "1")
                            msg = msg + "\t" + StaticTexts.text_DepositTaken + "  " + rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[6];
                        if (od_p[9] == "1")
                            msg = msg + "\t" + StaticTexts.text_DepositIssued + "  " + rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[7];
                        if (od_p[10] == "1")
                        {
                            msg = msg + "\n\t" + StaticTexts.text_Rest + "  " + rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[8];
                            pos.thermal_transaction.reszta = rt[1 + technical_flag_offset_value + 3].Split('/').ToList<string>()[8];
                        }
                        msg = msg + "\n\t" + StaticTexts.text_Code + "  " + rt[0];


                        // Saved before the end-of-transaction text is appended; the text does not
                        // affect what is stored.
                        if (WriteToBase)
                            SaveThermalTransactionToDB(SaveThermalRaw_line_to_DB(pos.receipt, pos.o), pos.thermal_transaction, pos.Id, pos.Name);

                        msg = msg + "\n\t" + StaticTexts.text_EndOfTheTransaction + "\t";

                    }

                    if (rest == "$y")//Return
                    {
                        pos.thermal_transaction.kasjer = pos.thermal_kasjer;
                        pos.thermal_transaction.kasa = pos.thermal_kasa;
                        // With od_p[1] other than "3", counts od_p[8], od_p[5] and od_p[6] size
                        // the arrays, and their rt entries follow each other from rt[3 + od_p[0]]:
                        // product names, deposit names, deposit prices, deposit info, deposit
                        // values.
                        if (od_p[1] != "3")
                        {
                            string[] productNames = new string[Int32.Parse(od_p[8])];
                            string[] depositNames = new string[Int32.Parse(od_p[5])];
                            string[] depositPricesArray = new string[Int32.Parse(od_p[5])];
                            string[] depositInformationArray = new string[Int32.Parse(od_p[6])];
                            string[] depositValueArray = new string[Int32.Parse(od_p[6])];
                            string[] payMethodArray = new string[Int32.Parse(od_p[8])];
                            string[] depositCountArray = new string[Int32.Parse(od_p[5])];
                            string[] depositCountArray2 = new string[Int32.Parse(od_p[6])];

                            int index = Int32.Parse(od_p[0]);

                            //Items
                            for (i = 0; i < productNames.Length; i++)
                                productNames[i] = rt[3 + index + i];
                            for (i = 0; i < depositNames.Length; i++)
                                depositNames[i] = rt[3 + index + productNames.Length + i];
                            for (i = 0; i < depositPricesArray.Length; i++)
                                depositPricesArray[i] = rt[3 + index + productNames.Length + depositNames.Length + i];
                            for (i = 0; i < depositInformationArray.Length; i++)
                                depositInformationArray[i] = rt[3 + index + productNames.Length + depositNames.Length + depositPricesArray.Length + i];
                            for (i = 0; i < depositValueArray.Length; i++)
                                depositValueArray[i] = rt[3 + index + productNames.Length + depositNames.Length + depositPricesArray.Length + depositInformationArray.Length + i];

                            //data
                            int summaryIndex = 3 + index + productNames.Length + depositNames.Length + depositPricesArray.Length + depositInformationArray.Length + depositValueArray.Length + Int32.Parse(od_p.Last());
                            // Example: od_p[0] "1", od_p[8] "2", od_p[5] "1", od_p[6] "0" and a
                            // last parameter "0": products are rt[4] and rt[5], the deposit name
                            // rt[6], its price rt[7], and summaryIndex = 3+1+2+1+1+0+0+0 = 8. The
                            // summary's '/' fields are [0] total, [2] a discount of type od_p[4],
                            // [3] wplata, then one amount per product entry, then deposit counts.
                            List<string> summary = rt[summaryIndex].Split('/').ToList<string>();

                            msg = msg + "\n\t" + ThermalTextAndDataConverters.getDiscountType(od_p[4]) + " " + summary[2];
                            string dec = summary[0];
                            msg = msg + "\n\t" + StaticTexts.text_sum + " " + dec;
                            pos.thermal_transaction.total = dec;

                            pos.thermal_transaction.Discounts.Add(new ThermalDiscount(od_p[4], summary[2]));

                            for (i = 0; i < payMethodArray.Length; i++)
                                payMethodArray[i] = summary[4 + i];
                            for (i = 0; i < depositCountArray.Length; i++)
                                depositCountArray[i] = summary[4 + payMethodArray.Length + i];
                            for (i = 0; i < depositCountArray2.Length; i++)
                                depositCountArray2[i] = summary[4 + payMethodArray.Length + depositCountArray.Length + i];

                            // Each product entry becomes a payment with type code od_p[11 + i] and
                            // its amount from the summary; the cash in summary[3] is added
                            // afterwards as one more payment of code "0".
                            for (i = 0; i < productNames.Length; i++)
                            {
                                msg = msg + "\n\t" + StaticTexts.text_PosOtherPayment + " " + ThermalTextAndDataConverters.getPaymentType(od_p[11 + i]);
                                msg = msg + "  " + productNames[i];
                                msg = msg + " " + payMethodArray[i];
                                pos.thermal_transaction.Payments.Add(new ThermalPayment(od_p[11 + i], productNames[i], payMethodArray[i]));
                            }

                            msg = msg + "\n\t" + StaticTexts.text_PosOtherPayment + " " + ThermalTextAndDataConverters.getPaymentType("0") + " " + summary[3];

                            pos.thermal_transaction.wplata = summary[3];
                            pos.thermal_transaction.Payments.Add(new ThermalPayment("0", "", pos.thermal_transaction.wplata));
                            for (i = 0; i < depositNames.Length; i++)
                            {
                                msg = msg + "\n\t" + StaticTexts.text_Returned_deposit + depositNames[i];
                                msg = msg + " " + depositPricesArray[i];
                                msg = msg + " x" + depositCountArray[i];
                            }
                            for (i = 0; i < depositInformationArray.Length; i++)
                            {
                                msg = msg + "\n\t" + StaticTexts.text_Cash_deposit + depositInformationArray[i];
                                msg = msg + " " + depositValueArray[i];
                                msg = msg + " x" + depositCountArray2[i];
                            }

                            msg = msg + "\n\t" + StaticTexts.text_Rest + " " + summary[4 + productNames.Length];
                            pos.thermal_transaction.reszta = summary[4 + productNames.Length];
                            // In this branch rt[0], rt[1] and rt[2] overwrite kasa, kasjer and
                            // nr_sys.
                            pos.thermal_transaction.kasa = rt[0];
                            pos.thermal_transaction.kasjer = rt[1];
                            pos.thermal_transaction.nr_sys = rt[2];

                            msg = msg + "\n\t" + StaticTexts.text_CashRegister + "  " + rt[0];
                            msg = msg + "\t" + StaticTexts.text_PosSearchCashier + "  "  + rt[1];
                            msg = msg + "\n\t" + StaticTexts.text_PosSystemNumber + "  " + rt[2];
                        }
                        else
                        {
                            // od_p[1] "3": the summary row has a base chosen by flags od_p[5] and
                            // od_p[6] (7 when both are "1", 5 when exactly one is, 3 when
                            // neither), moved down by od_p[8] when that is nonzero. Fields: [0]
                            // total, [2] discount, [3] cash, then od_p[8] payment amounts, then
                            // reszta. Example: both flags "0" and od_p[8] "2" use rt[5], with
                            // payments in fields [4] and [5] and reszta in [6].
                            if (od_p[5] == "1" && od_p[6] == "1")
                            {
                                if (od_p[8] == "0")
                                {
                                    msg = msg + "\n\t" + StaticTexts.text_Sum + " " + rt[7].Split('/')[0];
                                    msg = msg + "\n\t" + StaticTexts.text_PosParserPayment + " " + rt[7].Split('/')[3];
                                    msg = msg + "\n\t" + StaticTexts.text_Rest + " " + rt[7].Split('/')[4 + Int32.Parse(od_p[8])];
                                    pos.thermal_transaction.total = rt[7].Split('/')[0];
                                    pos.thermal_transaction.wplata = rt[7].Split('/')[3];
                                    pos.thermal_transaction.reszta = rt[7].Split('/')[4];
                                    pos.thermal_transaction.Payments.Add(new ThermalPayment("0", "0", rt[7].Split('/')[3]));
                                    pos.thermal_transaction.Discounts.Add(new ThermalDiscount("0", rt[7].Split('/')[2]));
                                }
                                else
                                {
                                    msg = msg + "\n\t" + StaticTexts.text_Sum + " " + rt[7 + Int32.Parse(od_p[8])].Split('/')[0];
                                    msg = msg + "\n\t" + StaticTexts.text_PosParserPayment + " " + ThermalTextAndDataConverters.getPaymentType("0") + " " + rt[7 + Int32.Parse(od_p[8])].Split('/')[3];
                                    pos.thermal_transaction.Payments.Add(new ThermalPayment("0", "0", rt[7 + Int32.Parse(od_p[8])].Split('/')[3]));
                                    for (int a = 0; a < Int32.Parse(od_p[8]); a++)
                                    {
                                        msg = msg + "\n\t" + StaticTexts.text_PosParserPayment + " " + ThermalTextAndDataConverters.getPaymentType(od_p[11 + a]) + " " + rt[7 + Int32.Parse(od_p[8])].Split('/')[4 + a];
                                        pos.thermal_transaction.Payments.Add(new ThermalPayment(od_p[11 + a], ThermalTextAndDataConverters.getPaymentType(od_p[11 + a]), rt[7 + Int32.Parse(od_p[8])].Split('/')[4 + a]));
                                    }
                                    msg = msg + "\n\t" + StaticTexts.text_Rest + " " + rt[7 + Int32.Parse(od_p[8])].Split('/')[4 + Int32.Parse(od_p[8])];
                                    pos.thermal_transaction.total = rt[7 + Int32.Parse(od_p[8])].Split('/')[0];
                                    pos.thermal_transaction.reszta = rt[7 + Int32.Parse(od_p[8])].Split('/')[4 + Int32.Parse(od_p[8])];
                                    pos.thermal_transaction.Discounts.Add(new ThermalDiscount("0", rt[7 + Int32.Parse(od_p[8])].Split('/')[2]));
                                }
                            }
                            // && binds tighter than ||, so this is the case of exactly one flag
                            // set to "1".
                            if (od_p[5] == "0" && od_p[6] == "1" || od_p[5] == "1" && od_p[6] == "0")
                            {
                                if (od_p[8] == "0")
                                {
                                    msg = msg + "\n\t" + StaticTexts.text_Sum + " " + rt[5].Split('/')[0];
                                    msg = msg + "\n\t" + StaticTexts.text_PosParserPayment + " " + rt[5].Split('/')[3];
                                    msg = msg + "\n\t" + StaticTexts.text_Rest + " " + rt[5].Split('/')[4 + Int32.Parse(od_p[8])];

                                    pos.thermal_transaction.total = rt[5].Split('/')[0];
                                    pos.thermal_transaction.wplata = rt[5].Split('/')[3];
                                    pos.thermal_transaction.reszta = rt[5].Split('/')[4];
                                    pos.thermal_transaction.Payments.Add(new ThermalPayment("0", "0", rt[5].Split('/')[3]));
                                    pos.thermal_transaction.Discounts.Add(new ThermalDiscount("0", rt[5].Split('/')[2].ToString()));
                                }
                                else
                                {
                                    msg = msg + "\n\t" + StaticTexts.text_Sum + " " + rt[5 + Int32.Parse(od_p[8])].Split('/')[0];
                                    msg = msg + "\n\t" + StaticTexts.text_PosParserPayment + " " + ThermalTextAndDataConverters.getPaymentType("0") + " " + rt[5 + Int32.Parse(od_p[8])].Split('/')[3];
                                    pos.thermal_transaction.Payments.Add(new ThermalPayment("0", "0", rt[5 + Int32.Parse(od_p[8])].Split('/')[3]));
                                    for (int a = 0; a < Int32.Parse(od_p[8]); a++)
                                    {
                                        msg = msg + "\n\t" + StaticTexts.text_PosParserPayment + " "+ ThermalTextAndDataConverters.getPaymentType(od_p[11 + a]) + " " + rt[5 + Int32.Parse(od_p[8])].Split('/')[4 + a];
                                        pos.thermal_transaction.Payments.Add(new ThermalPayment(od_p[11 + a], ThermalTextAndDataConverters.getPaymentType(od_p[11 + a]), rt[5 + Int32.Parse(od_p[8])].Split('/')[4 + a]));
                                    }

                                    msg = msg + "\n\t" + StaticTexts.text_Rest + " " + rt[5 + Int32.Parse(od_p[8])].Split('/')[4 + Int32.Parse(od_p[8])];

                                    pos.thermal_transaction.total = rt[5 + Int32.Parse(od_p[8])].Split('/')[0];
                                    pos.thermal_transaction.reszta = rt[5 + Int32.Parse(od_p[8])].Split('/')[4 + Int32.Parse(od_p[8])];
                                    pos.thermal_transaction.Discounts.Add(new ThermalDiscount("0", rt[5 + Int32.Parse(od_p[8])].Split('/')[2]));
                                }
                            }
                            if (od_p[5] == "0" && od_p[6] == "0")
                            {
                                if (od_p[8] == "0")
                                {
                                    msg = msg + "\n\t" + StaticTexts.text_Sum + " " + rt[3].Split('/')[0];
                                    msg = msg + "\n\t" + StaticTexts.text_PosParserPayment + " " + rt[3].Split('/')[3];
                                    msg = msg + "\n\t" + StaticTexts.text_Rest + " " + rt[3].Split('/')[4 + Int32.Parse(od_p[8])];
                                    pos.thermal_transaction.total = rt[3].Split('/')[0];
                                    pos.thermal_transaction.wplata = rt[3].Split('/')[3];
                                    pos.thermal_transaction.reszta = rt[3].Split('/')[4];
                                    pos.thermal_transaction.Payments.Add(new ThermalPayment("0", "0", rt[3].Split('/')[3]));
                                    pos.thermal_transaction.Discounts.Add(new ThermalDiscount("0", rt[3].Split('/')[2]));
                                }
                                else
                                {
                                    msg = msg + "\n\t" + StaticTexts.text_Sum + " " + rt[3 + Int32.Parse(od_p[8])].Split('/')[0];
                                    msg = msg + "\n\t" + StaticTexts.text_PosParserPayment + " " + ThermalTextAndDataConverters.getPaymentType("0") + " " + rt[3 + Int32.Parse(od_p[8])].Split('/')[3];
                                    pos.thermal_transaction.Payments.Add(new ThermalPayment("0", "0", rt[3 + Int32.Parse(od_p[8])].Split('/')[3]));
                                    for (int a = 0; a < Int32.Parse(od_p[8]); a++)
                                    {
                                        msg = msg + "\n\t" + StaticTexts.text_PosParserPayment + " "+ ThermalTextAndDataConverters.getPaymentType(od_p[11 + a]) + " " + rt[3 + Int32.Parse(od_p[8])].Split('/')[4 + a];
                                        pos.thermal_transaction.Payments.Add(new ThermalPayment(od_p[11 + a], ThermalTextAndDataConverters.getPaymentType(od_p[11 + a]), rt[3 + Int32.Parse(od_p[8])].Split('/')[4 + a]));
                                    }
                                    msg = msg + "\n\t" + StaticTexts.text_Rest + " " + rt[3 + Int32.Parse(od_p[8])].Split('/')[4 + Int32.Parse(od_p[8])];
                                    pos.thermal_transaction.total = rt[3 + Int32.Parse(od_p[8])].Split('/')[0];
                                    pos.thermal_transaction.reszta = rt[3 + Int32.Parse(od_p[8])].Split('/')[4 + Int32.Parse(od_p[8])];
                                    pos.thermal_transaction.Discounts.Add(new ThermalDiscount("0", rt[3 + Int32.Parse(od_p[8])].Split('/')[2]));

                                }
                            }

                            // This branch only shows rt[0] to rt[2]; kasa and kasjer keep the pos
                            // values set at the start of $y, and nr_sys is not set.
                            msg = msg + "\n\t" + StaticTexts.text_CashRegister + "  " + rt[0];
                            msg = msg + "\t" + StaticTexts.text_PosSearchCashier + "  " + rt[1];
                            msg = msg + "\n\t" + StaticTexts.text_PosSystemNumber + "  " + rt[2];

                        }
                        msg = msg + "\n\t" + StaticTexts.text_EndOfTheTransaction + "\t";

                        // Both $y branches are stored the same way as $e and $x.
                        if (WriteToBase)
                            SaveThermalTransactionToDB(SaveThermalRaw_line_to_DB(pos.receipt, pos.o), pos.thermal_transaction, pos.Id, pos.Name);


                    }

                    if (rest == "#i")//Change in machine
                    {
                        // The null guards keep the text matches below from running on null; these
                        // pos-level values persist and seed every later transaction.
                        if (pos.thermal_kasa == null)
                            pos.thermal_kasa = "";
                        if (pos.thermal_kasjer == null)
                            pos.thermal_kasjer = "";

                        msg = " \n\t" + StaticTexts.text_CashIn + "\t";

                        // do_od[0] is the amount; do_od[1] split at '\r' gives the register in [0]
                        // and the cashier in [1], each applied only when present.
                        msg = msg + "\t\n\t" + StaticTexts.text_PosGridSaleAmount + " " + do_od[0];
                        if (do_od.Count > 1)
                            if (do_od[1].Split('\r').ToList<string>().Count > 0)
                            {
                                msg = msg + "\n\t" + StaticTexts.text_CashRegister + " " + do_od[1].Split('\r').ToList<string>()[0];
                                pos.thermal_kasa = do_od[1].Split('\r').ToList<string>()[0];
                            }

                        if (do_od.Count > 1)
                            if (do_od[1].Split('\r').ToList<string>().Count > 1)
                            {
                                msg = msg + "\t" + StaticTexts.text_PosSearchCashier + " " + do_od[1].Split('\r').ToList<string>()[1];
                                pos.thermal_kasjer = do_od[1].Split('\r').ToList<string>()[1];
                            }

                        // The raw frame in check goes with the split fields, since #i frames were
                        // not added to pos.receipt.
                        if (WriteToBase)
                            ThermalDbManager.ThermalPaymentToCashMachine(pos, do_od, check);

                        // Colour operation type 4 matches cashier, register and amount together.
                        if (pos.ThermalColorsOperationType == 4)
                        {
                            if (pos.thermal_kasjer.IsSourcMatchTextCondition(pos.ThermalColorsCashier) && pos.thermal_kasa.IsSourceMatchToAnyNumericCondition(pos.ThermalColorsCashMachine) && do_od[0].IsSourceMatchToAnyNumericCondition(pos.ThermalColorsValue))
                                pos.color = Color.Red;
                        }
                        // A matching condition of operation type 4 fires; every other condition
                        // gets IsOn set to InputOutputState.True.
                        foreach (Condition cond in pos.LCondition)
                            if (cond.ThermalEventsOperationType == 4 && pos.thermal_kasjer.IsSourcMatchTextCondition(cond.ThermalEventsCashier) && pos.thermal_kasa.IsSourceMatchToAnyNumericCondition(cond.ThermalEventsCashMachine) && do_od[0].IsSourceMatchToAnyNumericCondition(cond.ThermalEventsValue))
                                pos.TriggerOn(cond);
                            else cond.IsOn = Quasaren.Common.Enums.InputOutput.InputOutputState.True;
                    }

                    if (rest == "#d")//Take out
                    {
                        if (pos.thermal_kasa == null)
                            pos.thermal_kasa = "";
                        if (pos.thermal_kasjer == null)
                            pos.thermal_kasjer = "";
                        // Same layout and handling as #i, with colour and event operation type 5
                        // and ThermalPaymentFromCashMachine for storage.
                        msg = " \n\t" + StaticTexts.text_CashOut + "\t";

                        msg = msg + "\t\n\t" + StaticTexts.text_PosGridSaleAmount + " " + do_od[0];
                        if (do_od.Count > 1)
                            if (do_od[1].Split('\r').ToList<string>().Count > 0)
                            {
                                msg = msg + "\n\t" + StaticTexts.text_CashRegister + " " + do_od[1].Split('\r').ToList<string>()[0];
                                pos.thermal_kasa = do_od[1].Split('\r').ToList<string>()[0];
                            }

                        if (do_od.Count > 1)
                            if (do_od[1].Split('\r').ToList<string>().Count > 1)
                            {
                                msg = msg + "\t" + StaticTexts.text_PosSearchCashier + " " + do_od[1].Split('\r').ToList<string>()[1];
                                pos.thermal_kasjer = do_od[1].Split('\r').ToList<string>()[1];
                            }


                        if (WriteToBase)
                            ThermalDbManager.ThermalPaymentFromCashMachine(pos, do_od, check);


                        if (pos.ThermalColorsOperationType == 5)
                        {
                            if (pos.thermal_kasjer.IsSourcMatchTextCondition(pos.ThermalColorsCashier) && pos.thermal_kasa.IsSourceMatchToAnyNumericCondition(pos.ThermalColorsCashMachine) && do_od[0].IsSourceMatchToAnyNumericCondition(pos.ThermalColorsValue))
                                pos.color = Color.Red;
                        }
                        foreach (Condition cond in pos.LCondition)
                            if (cond.ThermalEventsOperationType == 5 && pos.thermal_kasjer.IsSourcMatchTextCondition(cond.ThermalEventsCashier) && pos.thermal_kasa.IsSourceMatchToAnyNumericCondition(cond.ThermalEventsCashMachine) && do_od[0].IsSourceMatchToAnyNumericCondition(cond.ThermalEventsValue))
                                pos.TriggerOn(cond);
                            else cond.IsOn = Quasaren.Common.Enums.InputOutput.InputOutputState.True;

                    }

                    if (rest == "#p")//Login
                    {
                        // do_od[0] split at '\r' gives the cashier in [0] and the register in [1],
                        // the reverse of the #i and #d order, and both replace the pos-level
                        // values used by later transactions; colour and event operation type 2.
                        msg = msg + "\t\n\t" + StaticTexts.text_Log_In + " ";
                        msg = msg + "\n\t" + StaticTexts.text_CashRegister + " " + do_od[0].Split('\r').ToList<string>()[1];
                        msg = msg + "\t" + StaticTexts.text_PosSearchCashier + " " + do_od[0].Split('\r').ToList<string>()[0];
                        pos.thermal_kasjer = do_od[0].Split('\r').ToList<string>()[0];
                        pos.thermal_kasa = do_od[0].Split('\r').ToList<string>()[1];

                        if (WriteToBase)
                            ThermalDbManager.ThermalLogin(pos, do_od, check);

                        if (pos.ThermalColorsOperationType == 2)
                        {
                            if (pos.thermal_kasjer.IsSourcMatchTextCondition(pos.ThermalColorsCashier) && pos.thermal_kasa.IsSourceMatchToAnyNumericCondition(pos.ThermalColorsCashMachine))
                                pos.color = Color.Red;
                        }
                        foreach (Condition cond in pos.LCondition)
                            if (cond.ThermalEventsOperationType == 2 && pos.thermal_kasjer.IsSourcMatchTextCondition(cond.ThermalEventsCashier) && pos.thermal_kasa.IsSourceMatchToAnyNumericCondition(cond.ThermalEventsCashMachine))
                                pos.TriggerOn(cond);
                            else cond.IsOn = Quasaren.Common.Enums.InputOutput.InputOutputState.True;
                    }
                }
                // Placed after the frame block, but rest is set only for frames with the header,
                // so other input never reaches it; same layout as #p with operation type 3.
                if (rest == "#q")//Logout
                {
                    msg = msg + "\t\n\t" + StaticTexts.text_Log_Out + " ";
                    msg = msg + "\n\t" + StaticTexts.text_CashRegister + " " + do_od[0].Split('\r').ToList<string>()[1];
                    msg = msg + "\t" + StaticTexts.text_PosSearchCashier + " " + do_od[0].Split('\r').ToList<string>()[0];
                    pos.thermal_kasjer = do_od[0].Split('\r').ToList<string>()[0];
                    pos.thermal_kasa = do_od[0].Split('\r').ToList<string>()[1];
                    if (WriteToBase)
                        ThermalDbManager.ThermalLogout(pos, do_od, check);

                    if (pos.ThermalColorsOperationType == 3)
                    {
                        if (pos.thermal_kasjer.IsSourcMatchTextCondition(pos.ThermalColorsCashier) && pos.thermal_kasa.IsSourceMatchToAnyNumericCondition(pos.ThermalColorsCashMachine))
                            pos.color = Color.Red;
                    }
                    foreach (Condition cond in pos.LCondition)
                        if (cond.ThermalEventsOperationType == 3 && pos.thermal_kasjer.IsSourcMatchTextCondition(cond.ThermalEventsCashier) && pos.thermal_kasa.IsSourceMatchToAnyNumericCondition(cond.ThermalEventsCashMachine))
                            pos.TriggerOn(cond);
                        else cond.IsOn = Quasaren.Common.Enums.InputOutput.InputOutputState.True;
                }
            }
            catch (Exception)
            {
                // Any index, parse or null error drops the text built so far and returns the
                // cleaned frame; state changed before the error is kept.
                msg = check;
            }

            return msg;
        }

        /// <summary>
        /// Turns a JSON message into one display line per analytics packet, empty for packets
        /// without a Type, labelled with the pos's strings or the default StaticTexts. With
        /// writeToBase and a pos, each typed packet queues a receipt header and a VideoAnalytics
        /// row and stores the raw message with its photo data cut off. Write errors are swallowed
        /// per packet; a parse error returns the lines built so far, and a message with no packets
        /// gives an empty list.
        /// </summary>
        public static List<string> VideoAnalyticsParser(string clientMessage, bool writeToBase = false, Pos pos = null)
        {
            List<string> textListView = new List<string>();
            try
            {

                List<AnalyticsPacket> listAP = AnalyticsPacket.CreateAnalyticsPacketsFromJsonString(clientMessage);

                if (listAP != null)
                {
                    foreach (AnalyticsPacket aPacket in listAP)
                    {
                        string plikister = "";

                        if (aPacket.Type != null)
                        {
                            try
                            {
                                if (writeToBase)
                                {
                                    // Each packet gets its own receipt id, so a message with three
                                    // typed packets produces three receipt rows; with pos null the
                                    // write fails inside the inner try and only text is produced.
                                    int index = Instance.GetDBReceiptIndex();
                                    Instance.SQLBuffer.Add("INSERT INTO receipt (id,receipt_name,receipt_type, pos_id,pos_name, date_time) VALUES (" + index.ToString() + ",'" + SqlText(Convert.ToString(pos.videoAnalyticsName)) + "',99," + pos.Id.ToString() + ",'" + SqlText(pos.Name) + "','" + DateTime.Now.ToString(StaticTools.FullDateAndTimeFormat) + "')");

                                    Instance.SQLBuffer.Add("INSERT INTO VideoAnalytics(receipt_id, object_id, type, channel_number, val, date_time) VALUES (" + index.ToString() + ",'" + SqlText(aPacket.ObjectID.ToString()) + "','" + SqlText(Convert.ToString(aPacket.Type)) + "','" + SqlText(aPacket.ChannelNumber.ToString()) + "','" + SqlText(Convert.ToString(aPacket.Value)) + "','" + aPacket.Timestamp.ToString(StaticTools.FullDateAndTimeFormat) + "')");

                                    PosDB.InsertDataIntoRawLineTable(index, AnalyticsPacket.CutOffPhotoData(clientMessage), DateTime.Now);
                                }
                            }
                            catch (Exception)
                            {
                            }

                            if (pos != null)
                            {
                                plikister = pos.videoAnalyticsTimestampString + ": " + aPacket.Timestamp.ToString() + " " + pos.videoAnalyticsObjectIDString + ": " + aPacket.ObjectID.ToString() + " " + pos.videoAnalyticsTypeString + ": " + aPacket.Type + " " + pos.videoAnalyticsChannelNumberString + ": " + aPacket.ChannelNumber.ToString() + " " + pos.videoAnalyticsValueString + ": " + aPacket.Value;
                            }
                            else
                            {
                                plikister = StaticTexts.text_videoAnalyticsTimestampString + ": " + aPacket.Timestamp.ToString() + " " + StaticTexts.text_videoAnalyticsObjectIDString + ": " + aPacket.ObjectID.ToString() + " " + StaticTexts.text_videoAnalyticsTypeString + ": " + aPacket.Type + " " + StaticTexts.text_videoAnalyticsChannelNumberString + ": " + aPacket.ChannelNumber.ToString() + " " + StaticTexts.text_videoAnalyticsValueString + ": " + aPacket.Value;
                            }
                        }
                        else
                        {
                            plikister = "";
                        }
                        textListView.Add(plikister);


                    }
                }
            }
            catch (Exception)
            {
            }
            return textListView;
        }

        /// <summary>
        /// Fixed acknowledgement string; the command is not inspected, and OpenInit below behaves
        /// the same way.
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
        /// Always reports visible; the setter still forwards to the base property, but the getter
        /// ignores it.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return true;
            }
            set
            {
                base.Visible = value;
            }
        }

        /// <summary>
        /// First pos whose QuasarenId equals id, or null, returned as object.
        /// </summary>
        public object GetPosByQuasarenId(int id)
        {
            foreach (Pos pos in Instance.PosList)
            {
                if (id == pos.QuasarenId)
                    return pos;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds keyList on each call with keys 0 to n-1 in PosList order, so keys are positions
        /// rather than pos ids: three pos give keys 0, 1 and 2, and removing the first shifts the
        /// others down on the next call.
        /// </summary>
        public Dictionary<int, IInputBaseElement> GetInputsCollection()
        {
            keyList = new Dictionary<int, IInputBaseElement>();

            foreach (Pos pos in Instance.PosList)
                keyList.Add(keyList.Count, pos);

            return keyList;
        }

        /// <summary>
        /// Localized display name; the setter ignores assignments.
        /// </summary>
        public override string Name
        {
            get
            {
                return Quasaren.Common.Static.StaticTexts.text_posAndAnalytics;
            }
            set { }
        }

        public string NameElement
        {
            get
            {
                return "Pos List";
            }
        }

        public int LineCount { get => line_count; set => line_count = value; }

        public string DescriptionElement
        {
            get
            {
                return "Pos list";
            }
        }

        public override string ToString()
        {
            return " ";
        }

        /// <summary>
        /// Returns this engine when id equals its own QuasarenId, otherwise null.
        /// </summary>
        public Object IsMyId(int id)
        {
            if (QuasarenId == id)
                return this;
            else
                return null;
        }

        /// <summary>
        /// Runs on ThreadPlayer to keep the buffer of PosId filled with parsed lines around date.
        /// Every buffer is first trimmed of lines older than date and cleared entirely when date is
        /// earlier than its last time. The buffer of PosId is refilled only when it holds fewer
        /// than 10 lines, from the database on a server or from the pos's server on a client.
        /// Errors are swallowed and the search flags are cleared at the end.
        /// </summary>
        public void UpdateTextBufferPlayback(DateTime date, int PosId)
        {
            // Every run starts with this pause and a new run starts only after the previous one
            // ends, so refills happen at most about twice a second.
            System.Threading.Thread.Sleep(500);
            if (bufList == null)
                bufList = new List<Buffer>();

            bool IsInList = false;

            // A buffer is created for PosId on first use and never removed, so bufList keeps one
            // entry per pos seen during playback.
            foreach (Buffer item in bufList)
            {
                if (item.PosId == PosId)
                {
                    IsInList = true;
                    break;
                }
            }
            if (!IsInList)
                bufList.Add(new Buffer(PosId));


            foreach (Buffer buf in bufList)
            {
                List<Receipt_line_and_date> toDelete = new List<Receipt_line_and_date>();
                for (int i = 0; i < buf.PosTextList.Count; i++)
                    if (buf.PosTextList[i].Date.Ticks < date.Ticks)
                        toDelete.Add(buf.PosTextList[i]);
                foreach (Receipt_line_and_date tode in toDelete)
                    buf.PosTextList.Remove(tode);
                // Example: a buffer last set to 12:00:30 and date 12:00:10 means playback moved
                // back, so nothing buffered is reused.
                if (buf.LastCurrentDateTime > date)
                {
                    buf.LastCurrentDateTime = date;
                    buf.PosTextList.Clear();
                }
                else
                    buf.LastCurrentDateTime = date;


                string posType="";
                string srvip="";
                // Type and server ip of PosId; if several entries share the id the last wins, and
                // with none posType stays empty and no parser branch below matches.
                foreach (Pos p in Instance.PosList)
                {
                    if (p.Id == PosId)
                    {
                        posType = p.PosType;
                        srvip = p.ServerIp;
                    }
                }

                if (buf.PosId == PosId && buf.PosTextList.Count < 10)
                {
                    try
                    {
                        if (!Root.IsClientMode)
                        {

                            // Window example: date 12:00:10 selects raw lines strictly between
                            // 12:00:07 and 12:01:10, while the range passed to SearchingByDate is
                            // just date to date. The query runs once to check for a table and
                            // again to read it; with no table the whole method returns early.
                            if (SearchingByDate("select raw_line.line, raw_line.date_time from raw_line, receipt where receipt.pos_id = " + PosId.ToString() + " and receipt.id = raw_line.receipt_id and raw_line.date_time > '" + date.AddSeconds(-3).ToString(StaticTools.FullDateAndTimeFormat) + "' and raw_line.date_time < '" + date.AddMinutes(1).ToString(StaticTools.FullDateAndTimeFormat) + "'", date, date).Tables.Count == 0)
                                return;
                            DataTable dt = SearchingByDate("select raw_line.line, raw_line.date_time from raw_line, receipt where receipt.pos_id = " + PosId.ToString() + " and receipt.id = raw_line.receipt_id and raw_line.date_time > '" + date.AddSeconds(-3).ToString(StaticTools.FullDateAndTimeFormat) + "' and raw_line.date_time < '" + date.AddMinutes(1).ToString(StaticTools.FullDateAndTimeFormat) + "'", date, date).Tables[0];
                            buf.PosTextList.Clear();
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                // Each raw line goes through the same parser as live text but
                                // without a pos, so no state, colour or database write is touched;
                                // a video analytics line can add several entries with one time.
                                if (posType == "POSNET")
                                    buf.PosTextList.Add(new Receipt_line_and_date(Posnet.PosnetFrameParser(dt.Rows[i].ItemArray[0].ToString()), (DateTime)dt.Rows[i].ItemArray[1]));
                                else if (posType == "THERMAL")
                                    buf.PosTextList.Add(new Receipt_line_and_date(ThermalParser2(dt.Rows[i].ItemArray[0].ToString()), (DateTime)dt.Rows[i].ItemArray[1]));
                                else if (posType == "NUMBER-OK" || posType == "ANPR-2")
                                    buf.PosTextList.Add(new Receipt_line_and_date(ANPRParser_ForPlayback(dt.Rows[i].ItemArray[0].ToString()), (DateTime)dt.Rows[i].ItemArray[1]));
                                else if (posType == "Default")
                                    buf.PosTextList.Add(new Receipt_line_and_date(dt.Rows[i].ItemArray[0].ToString(), (DateTime)dt.Rows[i].ItemArray[1]));
                                else if (posType == StaticTexts.text_videoAnalyticsName)
                                {
                                    List<string> ls = VideoAnalyticsParser(dt.Rows[i].ItemArray[0].ToString());

                                    foreach (var toadd in ls)
                                        buf.PosTextList.Add(new Receipt_line_and_date(toadd, (DateTime)dt.Rows[i].ItemArray[1]));
                                }
                            }
                        }
                        else
                        {
                            
                            PosQuestionPackage pqp = new PosQuestionPackage(); 
                            {
                                pqp.GetPos = false;
                                pqp.GetDataTable = true;
                                pqp.GetDiscreet = true;
                                pqp.GetPlayback = true;
                                pqp.GetRecordingExists = false;
                                pqp.From = date;
                                pqp.To = date;
                                pqp.deviceIp = srvip;
                                pqp.Sql = "select raw_line.line, raw_line.date_time from raw_line, receipt where receipt.pos_id = " + PosId.ToString() + " and receipt.id = raw_line.receipt_id and raw_line.date_time > '" + date.AddSeconds(-3).ToString(StaticTools.FullDateAndTimeFormat) + "' and raw_line.date_time < '" + date.AddMinutes(1).ToString(StaticTools.FullDateAndTimeFormat) + "'";
                            }
                            
                            // The flag is cleared before sending so only an answer arriving after
                            // this question ends the wait; UpdatePosPackage sets it together with
                            // playbackClient for a discreet playback answer.
                            Instance.DatagridSearchingChanged = false;
                            Instance.PosQuestion(pqp);
                            double Timeout = 0;
                            // Polls every 100 ms for about 5 s.
                            while (!(Instance.DatagridSearchingChanged && playbackClient) && Timeout <= 5)
                            {
                                Thread.Sleep(100);
                                Timeout += 0.1;
                            }
                           
                            buf.PosTextList.Clear();
                            // Only a timely playback answer fills the buffer; otherwise it stays
                            // empty after the clear above.
                            if (Timeout<5 && dtable_search != null && playbackClient)
                            {
                                for (int i = 0; i < dtable_search.Tables[0].Rows.Count; i++)
                                    if (posType == "POSNET")
                                        buf.PosTextList.Add(new Receipt_line_and_date(Posnet.PosnetFrameParser(dtable_search.Tables[0].Rows[i].ItemArray[0].ToString()), (DateTime)dtable_search.Tables[0].Rows[i].ItemArray[1]));
                                    else if (posType == "THERMAL")
                                        buf.PosTextList.Add(new Receipt_line_and_date(ThermalParser2(dtable_search.Tables[0].Rows[i].ItemArray[0].ToString()), (DateTime)dtable_search.Tables[0].Rows[i].ItemArray[1]));
                                    else if (posType == "NUMBER-OK" || posType == "ANPR-2")
                                        buf.PosTextList.Add(new Receipt_line_and_date(ANPRParser_ForPlayback(dtable_search.Tables[0].Rows[i].ItemArray[0].ToString()), (DateTime)dtable_search.Tables[0].Rows[i].ItemArray[1]));
                                    else if (posType == "Default")
                                        buf.PosTextList.Add(new Receipt_line_and_date(dtable_search.Tables[0].Rows[i].ItemArray[0].ToString(), (DateTime)dtable_search.Tables[0].Rows[i].ItemArray[1]));
                                    else if (posType == StaticTexts.text_videoAnalyticsName)
                                    {
                                        List<string> lis = VideoAnalyticsParser(dtable_search.Tables[0].Rows[i].ItemArray[0].ToString());
                                        foreach (var toadd in lis)
                                            buf.PosTextList.Add(new Receipt_line_and_date(toadd, (DateTime)dtable_search.Tables[0].Rows[i].ItemArray[1]));
                                    }
                                
                            }
                            playbackClient = false;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Flags are cleared after every refill attempt, so the next question waits for
                    // its own answer.
                    Instance.DatagridSearchingChanged = false;
                    playbackClient = false;
                }
            }
        }

        /// <summary>
        /// Returns the overlay text at CurrentTime for the pos linked to camera IcameraId, reading
        /// only the in-memory buffer and starting a refill thread when none is running. A line
        /// matches when its hour, minute and second equal CurrentTime's, with the date ignored, and
        /// a second is served only once thanks to PlayerTime. Returns the matching lines in
        /// LightSkyBlue, or null text in BlueViolet when nothing is due or an error occurs.
        /// </summary>
        public PosListView GetPosTextFromDB(DateTime CurrentTime, long IcameraId)
        {
            if (o == null)
                o = new Object();
            try
            {
                lock (o)
                {
                    if (ThreadPlayer == null || !ThreadPlayer.IsAlive)
                    {
                        // The thread captures this call's time; later calls do not change it, so
                        // each refill works from the time at which it was started.
                        ThreadPlayer = new Thread(() => UpdateTextBufferPlayback(CurrentTime, StaticTools.GetPosFromCamera(IcameraId)));
                        ThreadPlayer.IsBackground = true;
                        ThreadPlayer.Start();
                    }
                }
                int PosId = StaticTools.GetPosFromCamera(IcameraId);
                string ret = "";
                // A backward seek resets PlayerTime so a second already shown can be shown again.
                if (CurrentTime < Instance.PlayerTime)
                    Instance.PlayerTime = DateTime.MinValue;
                if (Instance.bufList != null)
                {
                    foreach (Buffer buf in Instance.bufList)
                    {
                        if (PosId == buf.PosId)
                        {
                            for (int i = 0; i < buf.PosTextList.Count; i++)
                            {
                                // Example: lines at 12:00:05.1 and 12:00:05.7 with CurrentTime
                                // 12:00:05.3 return both joined by a newline and set PlayerTime; a
                                // second call at 12:00:05.8 finds PlayerTime in the same second
                                // and gets null text.
                                if (buf.PosTextList.Count > 0 && buf.PosTextList[i].Date.Hour == CurrentTime.Hour && buf.PosTextList[i].Date.Minute == CurrentTime.Minute && buf.PosTextList[i].Date.Second == CurrentTime.Second && CurrentTime.ToString("yyyy-MM-dd HH:mm:ss") != Instance.PlayerTime.ToString("yyyy-MM-dd HH:mm:ss"))
                                {
                                    // This loop only checks that PosId still exists in PosList
                                    // before building the result.
                                    foreach (Pos p in Instance.PosList)
                                        if (PosId == p.Id)
                                        {
                                            ret = buf.GetPosLineAndDate(i).Line;
                                            for (int a = i + 1; a < buf.PosTextList.Count; a++)
                                                if (buf.PosTextList[i].Date.ToString("yyyy-MM-dd HH:mm:ss") == buf.PosTextList[a].Date.ToString("yyyy-MM-dd HH:mm:ss"))
                                                    ret = ret + "\n" + buf.GetPosLineAndDate(a).Line;
                                            Instance.PlayerTime = CurrentTime;
                                            return new PosListView(ret, Color.LightSkyBlue);
                                        }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return new PosListView(null, Color.BlueViolet);
        }

        /// <summary>
        /// 0 means unset and maps to 20, the field's default.
        /// </summary>
        int IPosEngine.GetLineCount()
        {
            if (Instance.LineCount == 0)
                return 20;
            return Instance.LineCount;
        }

        public void SetLineCount(int i)
        {
            Instance.LineCount = i;
        }

        public void SaveConfig()
        {
            Pos_engine.SaveConfigturation(this);
        }

        /// <summary>
        /// Subtitle text for Time during export, from exportSubtitleList: the first row whose hour,
        /// minute and second equal Time's, plus later rows in the same full second, joined by
        /// newlines. Each second yields text once, since ExportLastSec is set on a match and blocks
        /// further matches for that second, including later rows of the same scan. Returns null
        /// rather than an empty string when nothing matches.
        /// </summary>
        public string GetExportedLine(DateTime Time, int isPosnet)
        {
            string line = "";

            if (Instance.exportSubtitleList != null && Instance.exportSubtitleList.Rows.Count > 0)
            {
                for (int i = 0; i < Instance.exportSubtitleList.Rows.Count; i++)
                    if (((DateTime)Instance.exportSubtitleList.Rows[i][3]).Hour == Time.Hour
                        && ((DateTime)Instance.exportSubtitleList.Rows[i][3]).Minute == Time.Minute 
                        && ((DateTime)Instance.exportSubtitleList.Rows[i][3]).Second == Time.Second
                        && Instance.ExportLastSec.ToString("yyyy-MM-dd HH:mm:ss") != Time.ToString("yyyy-MM-dd HH:mm:ss"))
                    {
                        // Column 3 is date_time and column 2 the line text, in the order of the
                        // export query.
                        Instance.ExportActualTextTime = (DateTime)Instance.exportSubtitleList.Rows[i][3];
                        line = (string)Instance.exportSubtitleList.Rows[i][2];
                        for (int a = i+1; a < Instance.exportSubtitleList.Rows.Count; a++)
                        {
                            if (((DateTime)Instance.exportSubtitleList.Rows[i][3]).ToString("yyyy-MM-dd HH:mm:ss") == ((DateTime)Instance.exportSubtitleList.Rows[a][3]).ToString("yyyy-MM-dd HH:mm:ss"))
                            {
                                line += "\n"+Instance.exportSubtitleList.Rows[a][2].ToString();
                            }
                        }
                        Instance.ExportLastSec = Time;
                    }
            }
            if (line != "")
                return line;
            else
                return null;
        }

        bool IPosEngine.ExportIsTransactionExport()
        {
            return Instance.ExportIsTransactionExport;
        }
        int IPosEngine.ExportIsPosnet()
        {
            return Instance.ExportIsPosnet;
        }

        public void SetExportIsPosnet(int exportIsPosnet)
        {
            Instance.ExportIsPosnet = exportIsPosnet;
        }

        /// <summary>
        /// Scans rows in table order and returns the first time later than actual whose seconds
        /// field differs from actual's, or DateTime.MaxValue when none does. Example: actual
        /// 12:00:05.2 skips 12:00:05.8 and returns 12:00:06.0; a row at 12:01:05 would also be
        /// skipped, because only the seconds field is compared.
        /// </summary>
        DateTime IPosEngine.GetNextSubtitleTime(DateTime actual)
        {
            DateTime nextsubtitletime = DateTime.MinValue;
            for (int i = 0; i < Instance.exportSubtitleList.Rows.Count; i++)
            {
                nextsubtitletime = ((DateTime)Instance.exportSubtitleList.Rows[i][3]);
                if (nextsubtitletime > actual && actual.Second != nextsubtitletime.Second)
                    return nextsubtitletime;
            }
            return DateTime.MaxValue;
        }

        /// <summary>
        /// Compares only the millisecond components: actual at .700 with ExportActualTextTime at
        /// .200 returns ExportActualTextTime; otherwise actual is returned.
        /// </summary>
        public DateTime GetExportActualSubtitlesTime(DateTime actual)
        {

            if (actual.Millisecond > Instance.ExportActualTextTime.Millisecond)
                return Instance.ExportActualTextTime;
            else
                return actual;
        }

        public DateTime GetExportActualTime()
        {
            return Instance.ExportActualTextTime;
        }

        /// <summary>
        /// Interface wrappers over the static parsers; none of them passes a pos or writes to the
        /// database.
        /// </summary>
        public string Pos_parser(string o)
        {
            return Posnet.PosnetFrameParser(o);
        }
        public string Thermal_parser(string o)
        {
            return ThermalParser2(o);
        }

        public string ANPRParser_forExport(string message)
        {
            return ANPRParser_ForExport(message);
        }
        public List<string> VideoAnalytics_Parser(string o)
        {
            return VideoAnalyticsParser(o);
        }

        public void SetExportIsNotTransactionExport()
        {
            Instance.ExportIsTransactionExport = false;
        }

        
        public void SetExportIsTransactionExport()
        {
            Instance.ExportIsTransactionExport = true;
        }

        /// <summary>
        /// Loads the raw lines of the pos tied to CameraId between ExportFrom and ExportTo into
        /// exportSubtitleList, the source for GetExportedLine and GetNextSubtitleTime. A server
        /// queries its database directly; a client asks the servers and waits for the answer.
        /// Returns false after showing a message on timeout or unexpected columns, and true
        /// otherwise, including when the answer has no tables and exportSubtitleList is left as it
        /// was.
        /// </summary>
        public bool UpdateCameraSubtitlesToAVIExport(int CameraId, DateTime ExportFrom, DateTime ExportTo)
        {
            int PosFromCameraId = StaticTools.GetPosFromCamera(CameraId);

            // Table 0 becomes the subtitle list, with columns in the order of the select: id,
            // receipt_id, line, date_time.
            if (!Root.IsClientMode)
                Instance.exportSubtitleList = Instance.SearchingByDate("select raw_line.id, raw_line.receipt_id, raw_line.line, raw_line.date_time from raw_line, receipt where raw_line.receipt_id= receipt.id and pos_id =" + PosFromCameraId.ToString(), ExportFrom, ExportTo).Tables[0];
            else
            {
                // deviceIp is left null, so PosQuestion sends this question to every device.
                PosQuestionPackage pqp = new PosQuestionPackage();
                {
                    pqp.GetPos = false;
                    pqp.GetDataTable = true;
                    pqp.GetDiscreet = true;
                    pqp.GetPlayback = false;
                    pqp.GetRecordingExists = false;
                    pqp.From = ExportFrom;
                    pqp.To = ExportTo;
                    pqp.Sql = "select raw_line.id, raw_line.receipt_id, raw_line.line, raw_line.date_time from raw_line, receipt where raw_line.receipt_id= receipt.id and pos_id =" + PosFromCameraId.ToString();
                }
               
                Instance.DatagridSearchingChanged = false;
                
                Instance.PosQuestion(pqp);
                double Timeout = 0;
                // Polls every 100 ms; a set flag ends the wait, and about 15 s without one shows a
                // message and returns false.
                while (true && Timeout <= 15) //============================================< 15 SECONDS TIMEOUT
                {
                    if (Instance.DatagridSearchingChanged)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(100);
                    Timeout += 0.1;
                }

                if (Timeout > 15)
                {
                    Quasaren.Forms.NBase_GUI.Forms.NMessageBox.ShowF(StaticTexts.text_posButtonSearchingNoResponse);
                    return false;
                }

                // The answer's first table is adopted only when its columns are ID, RECEIPT_ID,
                // LINE and DATE_TIME in that order, the layout GetExportedLine reads by index.
                if (Instance.dtable_search.Tables.Count > 0)
                    if (Instance.dtable_search.Tables[0].Columns[0].ColumnName == "ID" &&
                        Instance.dtable_search.Tables[0].Columns[1].ColumnName == "RECEIPT_ID" &&
                        Instance.dtable_search.Tables[0].Columns[2].ColumnName == "LINE" &&
                        Instance.dtable_search.Tables[0].Columns[3].ColumnName == "DATE_TIME")
                    {
                        Instance.exportSubtitleList = Instance.dtable_search.Tables[0];
                    }
                    else
                    {
                        Quasaren.Forms.NBase_GUI.Forms.NMessageBox.ShowF(StaticTexts.text_posExportError);
                        return false;
                    }

                Instance.DatagridSearchingChanged = false;
                Instance.DatagridSearchingChanged = false;
            }
            return true;
        }

        /// <summary>
        /// Client mode only: drops the entries of server ip and any entries without a server ip; on
        /// a server the list is left unchanged.
        /// </summary>
        public void ClearPosList(string ip)
        {
            if(Root.IsClientMode)
                Instance.PosList.RemoveAll(e => e.ServerIp == ip || e.ServerIp == null);
        }

        public void SetScenario(int scen)
        {
            Instance.Scenario = scen;
        }

        public int GetScenario()
        {
            return Instance.Scenario;
        }



        public void SetColor(Color c)
        {
            Instance.line_color = c;
        }

        /// <summary>
        /// An empty colour, such as a default struct value, falls back to Aqua and is stored back;
        /// the property is excluded from XML serialization.
        /// </summary>
        [XmlIgnore]
        public Color HeaderlineColor
        {
            get
            {
                if (headerline_color.IsEmpty)
                    headerline_color = Color.Aqua;
                return headerline_color;
            }
            set
            {
                headerline_color = value;
            }
        }

        /// <summary>
        /// Forces full opacity and stores it back: ARGB(128, 255, 0, 0) becomes (255, 255, 0, 0).
        /// </summary>
        public Color GetColor()
        {
            line_color = System.Drawing.Color.FromArgb(255, line_color);
            return line_color;
        }
    }
}
