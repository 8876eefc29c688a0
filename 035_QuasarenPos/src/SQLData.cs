/*
 * Keeps one embedded Firebird database file per calendar day in Paths.PdbDirectory, named
 * yyyy-MM-dd.dat, and defines the objects exchanged around it. PosDB opens the current day's file
 * or creates it, builds its tables and triggers, and runs commands under a static lock. It reads
 * query results into DataSets, either from the open connection or by opening each dated file in a
 * range in turn. ConnectToPosDB must succeed before AskCommand or GetDBReceiptLastIndex can use
 * the shared connection. The other classes are serializable request and answer packages and
 * in-memory holders for POS text, receipts and thermal transactions.
 */
using FirebirdSql.Data.FirebirdClient;
using Quasaren.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using Quasaren.Common.Enums;
using Quasaren.Common.Static;
using Quasaren.Pos.PosDevice;

namespace Quasaren.Pos
{
    /// <summary>
    /// Data base clas for SQL related operation 
    /// </summary>
    [Serializable]
    public class PosDB
    {
         
        /// <summary>
        /// Database object
        /// </summary>
        [NonSerialized]
        private FbConnection dataBase;
        /// <summary>
        /// Filled only by SetDB and used only for CreateNewDB; the connections opened later are
        /// built from literal connection strings instead.
        /// </summary>
        [NonSerialized]
        private FbConnectionStringBuilder cs;
        /// <summary>
        /// This and BaseSavePeriod are the only instance fields without NonSerialized, so a
        /// deserialized PosDB keeps its file path but has no connection, builder or command.
        /// </summary>
        private string dbPathAndName;
        [NonSerialized]
        private readonly static Object _object=new object();
        [NonSerialized]
        private FbCommand com;
        public PosDB()
        {
            // The connection starts with no connection string and stays closed until
            // ConnectToPosDB replaces it.
            dataBase = new FirebirdSql.Data.FirebirdClient.FbConnection();
            cs = new FirebirdSql.Data.FirebirdClient.FbConnectionStringBuilder();
            // Placeholder path; ConnectToPosDB replaces it with the dated file name for the
            // current day.
            dbPathAndName = Path.Combine(Paths.PdbDirectory,"pdb.dat");
        }

        public bool IsConnected()
        {
            // The null check covers an instance restored by deserialization, where the constructor
            // did not run and dataBase is null.
            if (dataBase!=null && dataBase.State == ConnectionState.Open)
            {
                return true;
            }
            return false;
        }

        public int BaseSavePeriod = 1;

        /// <summary>
        /// Setting database connection string
        /// </summary>
        private void SetDB()
        {
            // Embedded server type with dialect 3 and UTF8; the same settings appear in the
            // literal connection strings built in ConnectToPosDB and AskCommandByDate.
            cs.Database = dbPathAndName;
            cs.UserID = "rooot";
            cs.Password = "passs";
            cs.ServerType =  FbServerType.Embedded;
            cs.Dialect = 3;
            cs.Charset = "UTF8";
        }

         
        /// <summary>
        /// Create new database file based on connection string saved in cs(FbConnectionStringBuilder)
        /// </summary>
        private void CreateNewDB()
        {
            // With no POS configured, no database file is created.
            if (Pos_engine.Instance.PosList.Count == 0) 
                return;
            if (!Directory.Exists(Path.GetDirectoryName(dbPathAndName)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(dbPathAndName));
                dbPathAndName = Path.Combine(Paths.PdbDirectory, FindLastDatabaseFileName());
            }
            // overwrite: true replaces any existing file at cs.Database with an empty database, so
            // this must only run when no file for the day exists.
            FbConnection.CreateDatabase(cs.ToString(), overwrite: true);
        }

        public void DisconnectFromPosDB()
        {
            // Closes anything that is not already Closed, including a connection still opening or
            // broken.
            if(dataBase != null && dataBase.State!=ConnectionState.Closed)
                dataBase.Close();
        }
        /// <summary>
        /// Find name of this day datbasefile based on actual date
        /// </summary>
        /// <returns>Name of file in format yyyy-MM-dd.dat or not found</returns>
        public string FindLastDatabaseFileName()
        {
            List<DateTime> fileList = new List<DateTime>();
            // Creates the directory on first use, so the GetFiles call below cannot fail for a
            // missing folder.
            if (!Directory.Exists(Quasaren.Common.Static.Paths.PdbDirectory))
                Directory.CreateDirectory(Quasaren.Common.Static.Paths.PdbDirectory);
            string path = Quasaren.Common.Static.Paths.PdbDirectory;

            string[] allFoundFiles = Directory.GetFiles(path, "*.dat");

            // Collects every parseable file date; the result is not read by the search below.
            foreach (var times in allFoundFiles)
                if (this.GetDateTimeFromFileName(times) != DateTime.MinValue)
                    fileList.Add(this.GetDateTimeFromFileName(times));

            // Compares each file's date with today's, both formatted as yyyy-MM-dd; a file that
            // does not parse yields DateTime.MinValue and never matches.
            foreach (var times in allFoundFiles)
            {
                if (this.GetDateTimeFromFileName(times).ToString("yyyy-MM-dd") == DateTime.Now.ToString("yyyy-MM-dd"))
                    return GetDateTimeFromFileName(times).ToString("yyyy-MM-dd") + ".dat";
            }

            // Sentinel compared by ConnectToPosDB and ExecuteCommand to decide that a new day file
            // must be created.
            return "not found";
        }

        public List<string> FindFileListByDate(DateTime from, DateTime to)
        {
            // Formatting to yyyy-MM-dd and parsing back drops the time of day, so both bounds
            // become midnight; a file dated on the 'to' day is still included because its parsed
            // date is also midnight.
            string fromDate = from.ToString("yyyy-MM-dd");
            string toDate = to.ToString("yyyy-MM-dd");
            from = DateTime.Parse(fromDate);
            to = DateTime.Parse(toDate);
            List<string> fileList = new List<string>();
            List<DateTime> dtList = new List<DateTime>();

            string path = Quasaren.Common.Static.Paths.PdbDirectory;
            // A missing directory yields an empty list rather than an exception.
            if (Directory.Exists(path))
            {
                string[] filesForChecking = Directory.GetFiles(path, "*.dat");
                foreach (var times in filesForChecking)
                    if (this.GetDateTimeFromFileName(times) >= from && this.GetDateTimeFromFileName(times) <= to)
                        dtList.Add(this.GetDateTimeFromFileName(times));

                // Paths are rebuilt from the parsed date rather than taken from GetFiles, so only
                // files whose names are exactly the date plus .dat match.
                foreach (var times in dtList)
                    fileList.Add(path+"\\"+times.ToString("yyyy-MM-dd")+".dat");
            }
            return fileList;
        }
        /// <summary>
        /// Taking Date and time from filename
        /// </summary>
        /// <param name="filename">Name of file called in format yyyy-MM-dd.dat</param>
        /// <returns>Return datetime from file without microsecs</returns>
        public DateTime GetDateTimeFromFileName(string filename)
        {
            // Keeps only the last 14 characters, the length of yyyy-MM-dd.dat; for example a path
            // ending in \pdb.dat keeps "...\pdb.dat", which fails to parse and returns
            // DateTime.MinValue.
            filename = filename.Remove(0, filename.Length - 14);
            try
            {
                if (filename.Length == 14)
                {
                    // Removes the 4-character ".dat" at index 10, leaving the 10-character date
                    // for DateTime.Parse.
                    filename = filename.Remove(10, 4);
                    return DateTime.Parse(filename);
                }
            }
            catch { }
            return DateTime.MinValue;
        }


        /// <summary>
        /// Connect to DB or create it new as ( yyyy-MM-dd.dat)
        /// </summary>
        /// <returns>Return true is everythink is OK</returns>
        public bool ConnectToPosDB()
        {
           // Without any configured POS no connection is attempted and false is returned.
           if(Pos_engine.Instance.PosList.Count==0)
                return false;
            // No file for today means either a first start on this date or a day change since the
            // last connection.
            if (FindLastDatabaseFileName() == "not found") // searching for actual date database file
            {
                // if it's first start of the day crate new file
                dbPathAndName = Path.Combine(Paths.PdbDirectory,DateTime.Now.ToString("yyyy-MM-dd") + ".dat");
                // SetDB must run before CreateNewDB because creation reads the builder's
                // connection string.
                SetDB();
                CreateNewDB();
                // ServerType=1 selects the embedded server, matching SetDB.
                string cs = "ServerType=1;User=rooot;Password=passs;Dialect=3;Charset=UTF8;Database=";
                cs += dbPathAndName;
                cs += "; SAFETHREAD = Y";
                try
                {
                    dataBase = new FirebirdSql.Data.FirebirdClient.FbConnection(cs);
                    dataBase.Open();
                    // Create_tables runs the full script on every connect; on a new file it builds
                    // the schema, and on an existing one it only adds columns that are missing.
                    Create_tables();
                    return true;
                }
                catch (Exception e)
                {
                    // Any failure after creation is logged and reported as false; no retry is made
                    // on this path.
                    Root.LogException($"POS: function {e.TargetSite} \n{e}");
                    return false;
                }

            }
            else // file from this day exists
            {
                dbPathAndName = Path.Combine(Paths.PdbDirectory, FindLastDatabaseFileName()); // for this day
                string cs = "ServerType=1;User=rooot;Password=passs;Dialect=3;Charset=UTF8;Database=";
                cs += dbPathAndName;
                cs += "; SAFETHREAD = Y";
                try
                {
                    dataBase = new FirebirdSql.Data.FirebirdClient.FbConnection(cs);
                    dataBase.Open();
                    Create_tables();
                    return true;
                }
                catch (Exception e)
                {
                    try
                    {
                        // Renames a file that will not open to a name ending in _damaged_ plus the
                        // current ticks; it no longer ends in .dat, so the recursive call finds no
                        // file for today and creates a fresh one.
                        File.Move(dbPathAndName, (dbPathAndName + "_damaged_" +DateTime.Now.Ticks.ToString()));
                        // Waits 500 ms after the rename before the retry connects.
                        System.Threading.Thread.Sleep(500);
                        return ConnectToPosDB();
                     }
                    catch(Exception e2)
                    {
                        // If the rename or the retried connect throws, both the rename error and
                        // the original error are logged and false is returned.
                        Root.LogException($"POS: connection corrupted {e2}");
                    }
                    Root.LogException($"POS: connection {e.TargetSite} \n{e}");
                }
                return false;
            }
        }

        /// <summary>
        /// Run in order by Create_tables. Every table uses an int primary key id. Each table except
        /// receipt has a generator and a before-insert trigger that fills id from that generator
        /// when id is null or 0, so inserts may leave id out. The closing EXECUTE blocks run ALTER
        /// TABLE ADD for a NumberOk column only when the RDB$RELATION_FIELDS lookup returns no row.
        /// </summary>
        private static readonly string[] TableCommands =
        {
            "create table receipt(id int primary key, receipt_name varchar(500), receipt_type int, pos_id int, pos_name varchar(100), date_time TimeStamp);",
            "create table raw_line(id int primary key,receipt_id int,line varchar(7500), date_time TimeStamp);",
            "create generator gidTest;",
            "create trigger trg1 for raw_line active before insert position 0 as begin  if ((new.id is null) or (new.id = 0)) then  begin   new.id = gen_id( gidtest, 1 );  end end",
            "create table posnet_logowania(id int primary key,receipt_id int, kasjer_numer real, kasjer_nazwa varchar(500), date_time TimeStamp);",
            "create generator gidTest4;",
            "create trigger trg4 for posnet_logowania active before insert position 0 as begin  if ((new.id is null) or (new.id = 0)) then  begin   new.id = gen_id( gidtest4, 1 );  end end",
            "create table posnet_opakowania(id int primary key,receipt_id int, kasjer_numer real, do_zaplaty real, zakonczenie_opakowan varchar(500),date_time_start TimeStamp, date_time TimeStamp);",
            "create generator gidTest5;",
            "create trigger trg5 for posnet_opakowania active before insert position 0 as begin  if ((new.id is null) or (new.id = 0)) then  begin   new.id = gen_id( gidtest5, 1 );  end end",
            "create table posnet_wplaty(id int primary key,receipt_id int, nr_formy_platnosci int, typ_formy_platnosci int , nazwa_formy_platnosci varchar(500), kwota real, date_time TimeStamp);",
            "create generator gidTest6;",
            "create trigger trg6 for posnet_wplaty active before insert position 0 as begin  if ((new.id is null) or (new.id = 0)) then  begin   new.id = gen_id( gidtest6, 1 );  end end",
            "create table posnet(id int primary key, receipt_id int,plu int, nazwa varchar(100), kasjer real,narzut real,typ_narzutu varchar(100),rabat real,typ_rabatu varchar(100), wartosc real, cena real,ilosc real,forma_platnosci varchar(100), stornowanie varchar(100),do_zaplaty real,anulowanie varchar(100), date_time timestamp);",
            "create generator gidTest2;",
            "create trigger trg2 for posnet active before insert position 0 as begin  if ((new.id is null) or (new.id = 0)) then  begin   new.id = gen_id( gidtest2, 1 );  end end",
            "create table thermal_logowania(id int primary key,receipt_id int, kasjer varchar(500), kasa varchar(500), date_time TimeStamp);",
            "create generator gidTest7;",
            "create trigger trg7 for thermal_logowania active before insert position 0 as begin  if ((new.id is null) or (new.id = 0)) then  begin   new.id = gen_id( gidtest7, 1 );  end end",
            "create table thermal_wplaty(id int primary key,receipt_id int, kasjer varchar(500), kasa varchar(500) ,kwota real, date_time TimeStamp);",
            "create generator gidTest8;",
            "create trigger trg8 for thermal_wplaty active before insert position 0 as begin  if ((new.id is null) or (new.id = 0)) then  begin   new.id = gen_id( gidtest8, 1 );  end end",
            "create table thermal_sale(id int primary key, receipt_id int, towar_nazwa varchar(200), towar_ilosc real, towar_cena real, towar_wartosc real, towar_ptu varchar(1), towar_storno varchar(50),  rabat_typ varchar(200),rabat_opis varchar(200), rabat_wartosc  real,total real, wplata real, reszta real, kasa varchar(200), kasjer varchar(200), paragon_anulowany varchar(15), nr_systemowy varchar(200), nr_pracownika varchar(200), nr_zamowienia varchar(200) , date_time timestamp);",
            "create generator gidTest9;",
            "create trigger trg9 for thermal_sale active before insert position 0 as begin  if ((new.id is null) or (new.id = 0)) then  begin   new.id = gen_id( gidtest9, 1 );  end end",
            "create table thermal_platnosci(id int primary key, receipt_id int, nazwa_formy_platnosci varchar(200), typ_formy_platnosci int, kwota_formy_platnosci real);",
            "create generator gidTest10;",
            "create trigger trg10 for thermal_platnosci active before insert position 0 as begin  if ((new.id is null) or (new.id = 0)) then  begin   new.id = gen_id( gidtest10, 1 );  end end",
            "create table thermal_rabaty(id int primary key, receipt_id int,typ_rabatu int, kwota_rabatu real);",
            "create generator gidTest11;",
            "create trigger trg11 for thermal_rabaty active before insert position 0 as begin  if ((new.id is null) or (new.id = 0)) then  begin   new.id = gen_id( gidtest11, 1 );  end end",
            "create table NumberOk(id int primary key,receipt_id int, plate varchar(500), country varchar(500),runtimeId varchar(20),direction varchar(500), databaseId int, passMode int,access varchar(500), date_time TimeStamp);",
            "create generator gidTest12;",
            "create trigger trg12 for NumberOk active before insert position 0 as begin  if ((new.id is null) or (new.id = 0)) then  begin   new.id = gen_id( gidtest12, 1 );  end end",
            "create table VideoAnalytics(id int primary key,receipt_id int, object_id int, type varchar(200), channel_number int, val varchar(200), date_time TimeStamp);",
            "create generator gidTest13;",
            "create trigger trg13 for VideoAnalytics active before insert position 0 as begin  if ((new.id is null) or (new.id = 0)) then  begin   new.id = gen_id( gidtest13, 1 );  end end",
            " EXECUTE block as BEGIN if (not exists(select 1 from RDB$RELATION_FIELDS rf where rf.RDB$RELATION_NAME = 'NumberOk' and rf.RDB$FIELD_NAME = 'access')) then execute statement 'ALTER TABLE NumberOk ADD access varchar(500) '; END",
            " EXECUTE block as BEGIN if (not exists(select 1 from RDB$RELATION_FIELDS rf where rf.RDB$RELATION_NAME = 'NumberOk' and rf.RDB$FIELD_NAME = 'confidence')) then execute statement 'ALTER TABLE NumberOk ADD confidence real '; END",
            " EXECUTE block as BEGIN if (not exists(select 1 from RDB$RELATION_FIELDS rf where rf.RDB$RELATION_NAME = 'NumberOk' and rf.RDB$FIELD_NAME = 'zone')) then execute statement 'ALTER TABLE NumberOk ADD zone varchar(500) '; END",
            " EXECUTE block as BEGIN if (not exists(select 1 from RDB$RELATION_FIELDS rf where rf.RDB$RELATION_NAME = 'NumberOk' and rf.RDB$FIELD_NAME = 'notes')) then execute statement 'ALTER TABLE NumberOk ADD notes varchar(500) '; END",
            " EXECUTE block as BEGIN if (not exists(select 1 from RDB$RELATION_FIELDS rf where rf.RDB$RELATION_NAME = 'NumberOk' and rf.RDB$FIELD_NAME = 'channel')) then execute statement 'ALTER TABLE NumberOk ADD channel varchar(500) '; END"
        };

        /// <summary>
        /// Create table receipt and all tables in database
        /// </summary>
        public void Create_tables()
        {
            // On an existing file the create statements fail; ExecuteCommand swallows those
            // errors, so the loop continues to the column-adding blocks.
            foreach (string tableCommand in TableCommands)
                ExecuteCommand(tableCommand);
        }
        /// <summary>
        /// Executes SQL command on the pos database file of the actual day
        /// </summary>
        /// <param name="command">Text to execut</param>
        public void ExecuteCommand(string command)
        {
            // Held for the reconnect and the execution, so concurrent callers cannot interleave
            // commands or replace com under each other.
            lock (_object)
            {
                try
                {
                    if (command != null)
                    {
                        // A closed connection is reopened only when no file for today exists; if
                        // today's file exists but the connection is closed, the command is
                        // silently not run.
                        if (dataBase.State != System.Data.ConnectionState.Open)
                            if (FindLastDatabaseFileName() == "not found")
                                ConnectToPosDB();
                        if (dataBase.State == System.Data.ConnectionState.Open)
                        {
                            // Errors from the statement itself are discarded here, without
                            // logging, so Create_tables can rerun create statements against an
                            // existing schema.
                            try
                            {
                                com = new FbCommand(command, dataBase);
                                com.ExecuteNonQuery();
                            }
                            catch (Exception)
                            {
                            }
                        }

                    }
                }
                catch (Exception e)
                {
                    Root.LogException($"POS executecommand: function {e.TargetSite} \n{e}");
                }
                
            }
            // After the lock is released, a missing file for the current date, for example after
            // midnight, triggers a new connection, so later commands go to the new day's file.
            if (FindLastDatabaseFileName() == "not found")
                ConnectToPosDB();
        }

        /// <summary>
        /// For creating dataset for gridview in Pos windows form 
        /// </summary>
        /// <param name="text">SQL question as string</param>
        /// <returns>DataSet for binding in grid</returns>
        public DataSet AskCommand(string text)
        {
            // Uses the current connection without checking its state; any failure is logged and
            // null is returned, so callers must check for null.
            try
            {
                FbDataAdapter adapterDataPaket1 = new FbDataAdapter(text,dataBase);
            DataSet ds1 = new DataSet();
            adapterDataPaket1.Fill(ds1);
            return ds1;
            }
            catch (Exception e)
            {
                Root.LogException($"POS ask command: function {e.TargetSite} \n{e}");
            
            }
            return null;

        }

        public int GetDBReceiptLastIndex()
        {
            // Returns -1 with no POS configured, so callers can treat -1 as no receipt index.
            if(Pos_engine.Instance.PosList.Count==0)
                return -1;
            int id=-1;
            try
            {
                // MAX over an empty table still returns one row with a NULL value; its ToString is
                // empty, Convert.ToInt32 throws, and the inner catch returns -1.
                FbCommand c = new FbCommand("SELECT MAX(id) AS id FROM receipt", dataBase);

                using (FbDataReader r = c.ExecuteReader())
                {
                    while (r.Read())
                    {
                        try
                        {
                            id = Convert.ToInt32(r["ID"].ToString());
                            return id;
                        }
                        catch
                        {
                            return -1;
                        }

                    }
                    // Reached only if the reader yields no rows at all.
                    return -1;
                }
            }
            catch(Exception e)
            {
                Root.LogException("POS GetDBReceiptLastIndex "+ e);
                return -1;
            }
        }

        public DataSet AskCommandByDate(string text, DateTime from, DateTime to)
        {
            // The query text is run unchanged against each daily file whose date lies in the
            // range.
            List<string> filesToOpen = new List<string>();
            filesToOpen = FindFileListByDate(from, to);

            FbConnection tempDB=new FbConnection();

            DataSet ds = new DataSet();
            DataSet ds1 = new DataSet();
            FbDataAdapter adapterDataPaket1 = new FbDataAdapter();

            foreach (var times in filesToOpen)
            {
                // Each file gets its own short-lived connection, closed after its result is
                // filled.
                string cs = "ServerType=1;User=rooot;Password=passs;Dialect=3;Charset=UTF8;Database=";
                cs += times;
                cs += "; SAFETHREAD = Y";
                try
                {
                    tempDB = new FbConnection(cs);
                    tempDB.Open();
                    adapterDataPaket1 = new FbDataAdapter(text, tempDB);
                    ds = new DataSet();
                    adapterDataPaket1.Fill(ds);
                    if (tempDB != null && tempDB.State != System.Data.ConnectionState.Closed)
                        tempDB.Close();

                }
                catch (Exception)
                {
                }
                // The first result is copied whole and sets the schema; later files only add rows
                // to Tables[0], so any further tables they return are not merged.
                if (ds1.Tables.Count == 0)
                    ds1 = ds.Copy();
                else
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        ds1.Tables[0].Rows.Add(ds.Tables[0].Rows[i].ItemArray);
            }

            // An empty range yields a DataSet with no tables rather than null.
            return ds1;
        }


        /// <summary>
        /// Standard method for saving data to database used in pos
        /// </summary>
        /// <param name="DbIndex">Index of receipt</param>
        /// <param name="rawLine">Text to save</param>
        /// <param name="dateAndTime">Date of occured</param>
        public static void InsertDataIntoRawLineTable(int DbIndex, string rawLine, DateTime dateAndTime)
        {
            // Does not touch the database; it queues the INSERT text in
            // Pos_engine.Instance.SQLBuffer. Single quotes are doubled, so it's becomes it''s, and
            // a null rawLine is stored as an empty string. id is left out so trg1 fills it from
            // the generator.
            Pos_engine.Instance.SQLBuffer.Add("INSERT INTO raw_line (receipt_id, line, date_time) VALUES (" + DbIndex.ToString() + ",'" + (rawLine ?? "").Replace("'", "''")
                 + "','" + dateAndTime.ToString(StaticTools.FullDateAndTimeFormat)+ "');");
        }


    }

    /// <summary>
    /// Holds a single POS information string; unlike the search request class it carries no
    /// Serializable attribute.
    /// </summary>
    class PosReqPackage
    {
        public string Posinfo { get; set; }
    }


    [Serializable]
    public class PosSearcherReqPackage
    {
        public string Posinfo { get; set; }
    }

    [Serializable]
    public class PosQuestionPackage
    {
        public bool GetDataTable { get; set; }
        public string Sql { get; set; }
        public bool GetPos { get; set; }
        public bool GetDiscreet { get; set; }
        public bool GetPlayback { get; set; }
        public bool GetRecordingExists { get; set; }
        public string PosName { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public string deviceIp { get; set; }
    }

    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(Quasaren.Pos.Pos))]
    [System.Xml.Serialization.XmlInclude(typeof(DataSet))]
    public class PosAnswerPackage
    {
        public DataSet Grid { get; set; }
        public string returnSql { get; set; }
        public List<Pos> PosList { get; set; }
        public bool IsDiscreet { get; set; }
        public bool Playback { get; set; }
        public bool RecordingExists { get; set; }
    }
    [Serializable]
    public class PosTextStream
    {
        private bool isLiveText;
        private int streamId;
        private string line;
        private DateTime time;
        private PosTextType postType = PosTextType.Standard;
        /// <summary>
        /// Defaults describe a live text with no stream id (-1), the text "empty", the current time
        /// and the Standard type.
        /// </summary>
        public PosTextStream()
        {
            this.isLiveText = true;
            this.streamId = -1;
            this.line = "empty";
            this.time = DateTime.Now;
            postType = PosTextType.Standard;
        }
        public PosTextType PostType
        {
            get { return this.postType; }
            set { this.postType = value; }
        }
        /// <summary>
        /// Falg for switching between textbox or video mode
        /// </summary>
        public bool IsLiveText
        {
            get { return this.isLiveText; }
            set { this.isLiveText = value; }
        }

        /// <summary>
        /// Buffered text table index
        /// </summary>
        public int StreamId
        {
            get { return this.streamId; }
            set { this.streamId = value; }
        }

        /// <summary>
        /// Text line with POS inforamtion
        /// </summary>
        public string Line
        {
            get { return this.line; }
            set { this.line = value; }
        }

        /// <summary>
        /// Time of creating text golden time stamp
        /// </summary>
        public DateTime Time
        {
            get { return this.time; }
            set { this.time = value; }
        }
        /// <summary>
        /// Static method for creating live form - 
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static PosTextStream CreateLiveText(string line,bool IsAnpr=false)
        {
            return new PosTextStream(line,IsAnpr);
        }
        /// <summary>
        /// Choose private constructor to create live text stream
        /// </summary>
        /// <param name="line"></param>
        private PosTextStream(string line,bool IsAnpr)
        {
            // Same defaults as the public constructor except the line, so streamId stays -1 and
            // isLiveText true.
            this.line = line;
            this.time = DateTime.Now;
            isLiveText = true;
            this.streamId = -1;
            if (IsAnpr)
                postType=PosTextType.ANPR;
        }
    }
    [Serializable]
    [System.Xml.Serialization.XmlType("Receipts")]
    [System.Xml.Serialization.XmlInclude(typeof(Receipt))]
    [System.Xml.Serialization.XmlInclude(typeof(Receipt_line_and_date))]
    public class Receipts
    {
        private List<Receipt> receipts;
        /// <summary>
        /// Parameterless form for serializers; it leaves the list null.
        /// </summary>
        public Receipts() : base()
        {
        }
        /// <summary>
        /// The bool value is ignored; this overload only starts with an empty list.
        /// </summary>
        public Receipts(bool b)
        {
            receipts = new List<Receipt>();
        }
        public Receipts(List<Receipt> rec)
        {
            receipts = new List<Receipt>();
            // Keeps the caller's list reference, so later changes to that list show up here; the
            // empty list made on the line above is discarded.
            receipts = rec;
        }
        public List<Receipt> Rec
        {
            get { return receipts; }
            set { receipts = value; }
        }
    }

    [Serializable]
    [System.Xml.Serialization.XmlType("Receipt")]
    [System.Xml.Serialization.XmlInclude(typeof(Receipt_line_and_date))]
    public class Receipt
    {
        private List<Receipt_line_and_date> rec;
        private int finder;

        /// <summary>
        /// Leaves rec null and finder at 0; only the other constructors set finder to -1.
        /// </summary>
        public Receipt() : base()
        {
        }
        public Receipt(bool b)
        {
            rec = new List<Receipt_line_and_date>();
            // -1 marks that no line is selected; ToString then returns "empty".
            finder = -1;
        }
        public Receipt(List<Receipt_line_and_date> receipts)
        {
            rec = new List<Receipt_line_and_date>();
            rec = receipts;
            finder = -1;
        }
        public List<Receipt_line_and_date> Rec
        {
            get { return rec; }
            set { rec = value; }
        }
        public override string ToString()
        {
            // Shows the first line's date with the line at Finder; for example with Finder 2 it
            // prints rec[0].Date followed by " -> " and rec[2].Line.
            if (rec != null && rec.Count > 0 && rec[0] != null && finder > -1)
                return rec[0].Date.ToString() + " -> " + rec[finder].Line;
            else
                return "empty";
        }
        /// <summary>
        /// Not written to XML, so after XML deserialization Finder is 0 from the parameterless
        /// constructor and ToString shows the first line.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int Finder
        {
            get { return finder; }
            set { finder = value; }
        }
    }
    [Serializable]
    [System.Xml.Serialization.XmlType("Receipt_line_and_date")]
    public class Receipt_line_and_date
    {
        public string line;
        public DateTime date;

        public Receipt_line_and_date() : base()
        {
        }
        /// <summary>
        /// The bool value is ignored; this overload creates an empty line stamped with the current
        /// time.
        /// </summary>
        public Receipt_line_and_date(bool x)
        {
            line = "";
            date = DateTime.Now;
        }

        /// <summary>
        /// The date is taken from DateTime.Now at construction, not from the text.
        /// </summary>
        public Receipt_line_and_date(string _line)
        {
            line = "";
            line = _line;
            date = DateTime.Now;
        }

        public Receipt_line_and_date(string _line, DateTime _date)
        {
            line = "";
            line = _line;
            date = _date;
        }
        public string Line
        {
            get { return line; }
            set { line = value; }
        }
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }
        public override string ToString()
        {
            // DateTime is a value type and cannot be null, so only a null line produces "empty".
            if (line != null && date != null)
                return line + " -> " + date.ToString();
            else
                return "empty";
        }
    }

    /// <summary>
    /// Holds the text lines of one POS, identified by posId.
    /// </summary>
    public class Buffer
    {
        List<Receipt_line_and_date> posText;
        private int posId;
        private DateTime lastCurrentDateTime;
        public Buffer(int _posId)
        {
            posText = new List<Receipt_line_and_date>();
            posId = _posId;
            // MinValue marks that no current time has been recorded yet.
            LastCurrentDateTime = DateTime.MinValue;
        }
        public List<Receipt_line_and_date> PosTextList
        {
            get { return posText; }
            set { posText = value; }
        }
        public int PosId
        {
            get { return posId; }
            set { posId = value; }
        }
        public DateTime LastCurrentDateTime
        {
            get { return lastCurrentDateTime; }
            set { lastCurrentDateTime = value; }
        }
        public Receipt_line_and_date GetPosLineAndDate(int index)
        {
            // An index at or past the end returns an empty line dated DateTime.MinValue instead of
            // throwing.
            if (posText.Count > index)
            {
                // Returns a new object with the same line and date, so the caller's changes do not
                // reach the stored list.
                return new Receipt_line_and_date(posText[index].Line, posText[index].Date);
            }
            else
                return new Receipt_line_and_date("", DateTime.MinValue);

        }
    }
    /// <summary>
    /// Monetary and identifier values are kept as strings; totals default to "0" and text fields to
    /// "empty" so nothing is null before use.
    /// </summary>
    public class ThermalTransaction
    {
        public String total;
        public String wplata;
        public String reszta;
        public String kasa;
        public String kasjer;

        public String nr_sys;
        public String nr_prac;
        public String nr_zam;

        public bool anulow;

        /// <summary>
        /// Sale lines, payments and discounts start as empty lists in both constructors, so items
        /// can be added without null checks.
        /// </summary>
        public List<ThermalSaleLine> Line;
        public List<ThermalPayment> Payments;
        public List<ThermalDiscount> Discounts;

        public ThermalTransaction()

        {
            total = "0";
            wplata = "0";
            reszta = "0";
            kasa = "empty";
            kasjer = "empty";
            anulow = false;

            nr_sys = "empty";
            nr_prac = "empty";
            nr_zam = "empty";

            Line = new List<ThermalSaleLine>();
            Payments = new List<ThermalPayment>();
            Discounts = new List<ThermalDiscount>();
        }

        public ThermalTransaction(String par_kasa, String par_kasjer)
        {
            total = "0";
            wplata = "0";
            reszta = "0";
            kasa = par_kasa;
            kasjer = par_kasjer;
            anulow = false;

            nr_sys = "empty";
            nr_prac = "empty";
            nr_zam = "empty";

            Line = new List<ThermalSaleLine>();
            Payments = new List<ThermalPayment>();
            Discounts = new List<ThermalDiscount>();
        }
    }
    /// <summary>
    /// Field names mirror the thermal_sale columns; values start as "0" or "empty", and towar_ptu
    /// starts as a single space.
    /// </summary>
    public class ThermalSaleLine
    {
        public String towar_nazwa;
        public String towar_cena;
        public String towar_ilosc;
        public String towar_wartosc;
        public String towar_ptu;
        public String towar_rabat_typ;
        public String towar_rabat_opis;
        public String towar_rabat_wartosc;
        public DateTime timeStamp;
        public bool storno;

        public ThermalSaleLine()
        {
            towar_nazwa = "empty";
            towar_cena = "0";
            towar_ilosc = "0";
            towar_wartosc = "0";
            towar_rabat_typ = "0";
            towar_rabat_opis = "empty";
            towar_rabat_wartosc = "0";
            towar_ptu = " ";
            storno = false;
            // Each sale line is stamped with the time it was created.
            timeStamp = DateTime.Now;
        }

    }
    /// <summary>
    /// Payment form, name and value as strings; the value defaults to "0".
    /// </summary>
    public class ThermalPayment
    {
        public String platnos_forma;
        public String platnosc_nazwa;
        public String platnosc_wartosc;

        public ThermalPayment()
        {
            platnos_forma = "";
            platnosc_nazwa = "";
            platnosc_wartosc = "0";
        }

        public ThermalPayment(String forma, String nazwa, String wartosc)
        {
            platnos_forma = forma;
            platnosc_nazwa = nazwa;
            platnosc_wartosc = wartosc;
        }



    }
    /// <summary>
    /// Discount type and value as strings; the value defaults to "0" and the type to an empty
    /// string.
    /// </summary>
    public class ThermalDiscount
    {
        public String rabat_wartosc;
        public String rabat_rodzaj;

        public ThermalDiscount()
        {
            rabat_rodzaj = "";
            rabat_wartosc = "0";
        }

        public ThermalDiscount(String rodzaj, String wartosc)
        {
            rabat_rodzaj = rodzaj;
            rabat_wartosc = wartosc;
        }



    }

}
