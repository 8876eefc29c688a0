using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using FirebirdSql.Data.FirebirdClient;
using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Base.FileSystem;
using Quasaren.Common.Base.Recorder;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.InputOutput;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Common.Interfaces.InputOutput.Recorder;
using Quasaren.Common.Interfaces.NBuffer;

namespace Quasaren.FileSystem.Recorder
{
    /// <summary>
    /// Records a camera's frames into its record space, the folder RootFolder: a ring of
    /// Setting.Count data files DataN.ndat of Setting.Size bytes each, the time index rec3.fdb
    /// (see DataBaseMethod) and Settings.xml.
    /// A data file starts with a 100-byte FileHeader; then come blocks of a 50-byte Header and
    /// its data: a frame (DataFrame.ToArray) or, at the end of each minute, the MinInfoFrame
    /// that tells where each second of the minute begins. Every frame header links the key
    /// frame before it, and each key frame the next one; a header with the end flag follows the
    /// last block. Each minute gives one index row (a RecLog) whose begin file and position are
    /// those of its MinInfoFrame. Reader reads it all back.
    /// The recorder is also the camera's input for a missing record folder and a changed
    /// record space.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(SRecorder)), XmlInclude(typeof(EmptyRecorder))]
    public class Recorder : QuasarenObject, IRecorder, IInput_DirectoryNotExist, IInput_DirectoryChangeSize
    {
        private const string SettingsFileName = "Settings.xml";
        private const string LockFileName = "Record.lock";
        private const string MessageFileName = "Messages.txt";
        private const string LoginsFileName = "Logins.txt";
        private const int FILE_HEADER_LENGHT = 100;

        protected string baseName = "Data";
        protected string baseExtension = ".ndat";

        private Settings setting = new Settings();
        private string rootFolder = "";
        private string deviceName = "";
        private bool allowWriter = true;
        [NonSerialized] private ICamera cameraChannel;
        private readonly object sync = new object();
        [NonSerialized] private DataBaseMethod dbm;
        [NonSerialized] private bool isOpen;
        [NonSerialized] private bool blockNewConnection;
        [NonSerialized] private bool isChangingSpace;
        [NonSerialized] private int createDateFilesProcent;

        // the data file being written
        [NonSerialized] private FileStream writeFs;
        [NonSerialized] private FileHeader writeHeader;
        [NonSerialized] private int writeIndex = -1;
        [NonSerialized] private long writePos;
        [NonSerialized] private long lastKeyAddress;
        [NonSerialized] private int lastFrameSize;

        // the minute being recorded and the index of the minutes of today
        [NonSerialized] private MinInfoFrame minInfoFrame;
        [NonSerialized] private RecLog minuteLog;
        [NonSerialized] private DateTime currentMinute;
        private List<RecLog> logsCache = new List<RecLog>();

        // statistics
        [NonSerialized] private DateTime openStamp;
        [NonSerialized] private DateTime diagnosticStamp;
        [NonSerialized] private long writeB, motionCount, motionSize, mpeg4pCount, mpeg4pSize, mpeg4iCount, mpeg4iSize,
            pcmCount, pcmSize, mjpegCount, mjpegSize, otherCount, otherSize;

        // the inputs
        [NonSerialized] private InputOutputState dirNotExistState;
        [NonSerialized] private DateTime dirNotExistStamp;
        [NonSerialized] private InputOutputState changeSizeState;
        [NonSerialized] private DateTime changeSizeStamp;
        [NonSerialized] private long newSize;

        public Recorder() : this(null)
        {
        }

        public Recorder(QuasarenObject owner) : base(owner)
        {
        }

        #region properties
        public Settings Setting
        {
            get { return setting; }
            set { setting = value ?? new Settings(); }
        }

        public string RootFolder
        {
            get { return rootFolder; }
            set { rootFolder = value ?? ""; }
        }

        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value ?? ""; }
        }

        public bool AllowWriter
        {
            get { return allowWriter; }
            set { allowWriter = value; }
        }

        [XmlIgnore]
        public ICamera CameraChannel
        {
            get { return cameraChannel; }
            set { cameraChannel = value; }
        }

        public bool IsOpen
        {
            get { return isOpen; }
        }

        /// <summary>
        /// The time index; null until Open.
        /// </summary>
        public IRecDataBaseMethod Dbm
        {
            get { return dbm; }
        }

        /// <summary>
        /// The index of the minute being recorded, still in memory.
        /// </summary>
        public MinInfoFrame MinInfoFrame
        {
            get { lock (sync) return minInfoFrame; }
        }

        public int DeleteAfter
        {
            get { return setting.DeleteAfter; }
            set { setting.DeleteAfter = value; }
        }

        public DateTime RecordFrom
        {
            get { return setting.FromRecordFrame; }
        }

        public DateTime RecordTo
        {
            get { return setting.ToRecordFrame; }
        }

        public double UsagePercent
        {
            get { return setting.UsagePercent; }
        }

        public bool IsChangingSpace
        {
            get { return isChangingSpace; }
            set { isChangingSpace = value; }
        }

        public int CreateDateFilesProcent
        {
            get { return createDateFilesProcent; }
        }

        public long WriteB { get { return writeB; } }

        public double WriteBToS
        {
            get
            {
                double seconds = isOpen ? (DateTime.Now - openStamp).TotalSeconds : 0;
                return seconds > 0 ? writeB / seconds : 0;
            }
        }

        public double WriteKBToS { get { return WriteBToS / 1024.0; } }
        public double WriteMBToS { get { return WriteBToS / (1024.0 * 1024.0); } }

        /// <summary>
        /// Percent of the whole record space written each second.
        /// </summary>
        public double ProcentToS
        {
            get { return setting.Space > 0 ? WriteBToS * 100.0 / setting.Space : 0; }
        }

        /// <summary>
        /// How much of a day of recording the record space holds at the present rate (1: all of it).
        /// </summary>
        public double PropabilityTimeOfRecord
        {
            get
            {
                double perDay = WriteBToS * 86400.0;
                return perDay > 0 ? Math.Min(1.0, setting.Space / perDay) : 0;
            }
        }

        public double TimeDiagnostic
        {
            get { return diagnosticStamp != DateTime.MinValue ? (DateTime.Now - diagnosticStamp).TotalSeconds : 0; }
        }

        public long MotionDetectedCount { get { return motionCount; } }
        public long MotionDetectedSize { get { return motionSize; } }
        public long MPEG4_pCount { get { return mpeg4pCount; } }
        public long MPEG4_pSize { get { return mpeg4pSize; } }
        public long MPEG4_iCount { get { return mpeg4iCount; } }
        public long MPEG4_iSize { get { return mpeg4iSize; } }
        public long AudioPcmCount { get { return pcmCount; } }
        public long AudioPcmSize { get { return pcmSize; } }
        public long MJpegCount { get { return mjpegCount; } }
        public long MJpegSize { get { return mjpegSize; } }
        public long OtherFrameCount { get { return otherCount; } }
        public long OtherFrameSize { get { return otherSize; } }
        #endregion

        #region open and close
        public bool Open(string path)
        {
            RootFolder = path;
            return Open();
        }

        /// <summary>
        /// Opens the record space: its settings and its time index. Writing begins with the
        /// first frame, after the last block of the last file written.
        /// </summary>
        public bool Open()
        {
            lock (sync)
            {
                if (isOpen) return true;
                if (blockNewConnection || string.IsNullOrEmpty(RootFolder)) return false;
                if (!Directory.Exists(RootFolder))
                {
                    SetDirectoryNotExist(InputOutputState.On);
                    return false;
                }
                SetDirectoryNotExist(InputOutputState.Off);
                changeSizeState = InputOutputState.Off;
                LoadSettings();
                if (dbm == null) dbm = new DataBaseMethod();
                dbm.RootFolder = RootFolder;
                dbm.DeleteAfter = setting.DeleteAfter;
                if (!dbm.Open())
                {
                    Root.LogApplication("Recorder: the time index of " + RootFolder + " does not open.", Priority.Error, LogType.FILE_SYSTEM);
                    return false;
                }
                if (setting.FromRecordFrame == DateTime.MinValue)
                    setting.FromRecordFrame = dbm.GetFirstAddRow().FromRecordFrame;
                openStamp = DateTime.Now;
                writeB = 0;
                isOpen = true;
                return true;
            }
        }

        /// <summary>
        /// Ends the minute being recorded, closes the data file and the time index.
        /// </summary>
        public void Disconnect()
        {
            lock (sync)
            {
                CloseWriteFile();
                if (dbm != null) dbm.Close();
                if (isOpen) SaveSettings();
                isOpen = false;
            }
        }

        public int Release()
        {
            Disconnect();
            return 0;
        }

        public override string CloseInit(ICmd cmd)
        {
            Disconnect();
            return base.CloseInit(cmd);
        }

        public void Start()
        {
            AllowWriter = true;
        }

        public void Stop()
        {
            lock (sync)
            {
                AllowWriter = false;
                CloseMinute();
                if (writeFs != null) writeFs.Flush();
            }
        }

        public void StartDiagnostic()
        {
            diagnosticStamp = DateTime.Now;
        }

        public void StopDiagnostic()
        {
            diagnosticStamp = DateTime.MinValue;
        }
        #endregion

        #region writing
        public ReturnCode ProcessData(ref DataFrame data)
        {
            IDataItem item = data;
            return Rec(ref item) ? ReturnCode.OK : ReturnCode.Error;
        }

        /// <summary>
        /// Writes one frame; false when the recorder is not open, may not write, or the frame is
        /// not a DataFrame.
        /// </summary>
        public bool Rec(ref IDataItem data)
        {
            DataFrame frame = data as DataFrame;
            if (frame == null || frame.head == null) return false;
            lock (sync)
            {
                if (!isOpen || !allowWriter || blockNewConnection) return false;
                try
                {
                    DateTime stamp = frame.DataTimeStamp;
                    if (minInfoFrame != null && Date.ClipToMinute(stamp) != currentMinute)
                        CloseMinute();

                    byte[] bytes = frame.ToArray();
                    if (!PrepareWrite(bytes.Length)) return false;
                    long position = writePos;
                    Header h = NewHeader(stamp, bytes, StreamFrameType.Stream);
                    WriteBlock(h, bytes);

                    if (frame.IsVideoFrame && frame.IsFullFrame)
                    {
                        if (lastKeyAddress >= FILE_HEADER_LENGHT)
                            h.WriteAddressNextFrame(writeFs, lastKeyAddress, position);
                        lastKeyAddress = position;
                        if (writeHeader.AddressFirstFullFrame < FILE_HEADER_LENGHT)
                            writeHeader.AddressFirstFullFrame = position;
                        writeHeader.AddressLastFullFrame = position;
                    }
                    AddToMinute(frame, stamp, position);
                    Count(frame, bytes.Length);

                    if (setting.FromRecordFrame == DateTime.MinValue) setting.FromRecordFrame = stamp;
                    setting.ToRecordFrame = stamp;
                    if (writeHeader.BeginTimeLong == 0) writeHeader.BeginTime = stamp;
                    writeHeader.EndTime = stamp;
                    EndBlocks();
                    return true;
                }
                catch (Exception ex)
                {
                    Root.LogApplication("Recorder: writing to " + RootFolder + " failed. " + ex.Message, Priority.Error, LogType.FILE_SYSTEM);
                    CloseWriteFile();
                    return false;
                }
            }
        }

        public bool IsFileFull(int sizeData)
        {
            lock (sync)
                return writeFs != null && writePos + 2 * Header.HEADER_LENGHT + sizeData > setting.Size;
        }

        private string FilePath(int index)
        {
            return Path.Combine(RootFolder, baseName + index.ToString() + baseExtension);
        }

        private Header NewHeader(DateTime stamp, byte[] bytes, StreamFrameType type)
        {
            Header h = new Header();
            h.SetDateTime(stamp.ToBinary());
            h.SetDataLenght(bytes.Length);
            h.SetBeforeDataLenght(lastFrameSize);
            h.SetFrameType(type);
            h.SetAddressNextFullFrame(0);
            h.SetAddressPrevFullFrame(lastKeyAddress);
            int sum = 0;
            foreach (byte b in bytes) sum += b;
            h.SetBeforeFrameCheckSum(sum);
            return h;
        }

        /// <summary>
        /// Makes room for a block of dataLenght bytes: opens the data file, or goes on to the
        /// next one of the ring when this one is full.
        /// </summary>
        private bool PrepareWrite(int dataLenght)
        {
            if (writeFs == null) OpenWriteFile(setting.LastFileIndex, -1);
            if (writePos + 2 * Header.HEADER_LENGHT + dataLenght > setting.Size)
                NextFile();
            return writeFs != null;
        }

        private void WriteBlock(Header h, byte[] bytes)
        {
            writeFs.Position = writePos;
            writeFs.Write(h.Head, 0, h.Size());
            writeFs.Write(bytes, 0, bytes.Length);
            lastFrameSize = h.Size() + bytes.Length;
            writePos += lastFrameSize;
            writeB += lastFrameSize;
        }

        /// <summary>
        /// Writes the end flag after the last block and the file header.
        /// </summary>
        private void EndBlocks()
        {
            if (writePos + Header.HEADER_LENGHT <= setting.Size)
            {
                Header end = new Header();
                end.SetEndFlag();
                end.SetBeforeDataLenght(lastFrameSize);
                end.SetAddressPrevFullFrame(lastKeyAddress);
                writeFs.Position = writePos;
                writeFs.Write(end.Head, 0, end.Size());
            }
            writeHeader.LastPosition = writePos;
            writeHeader.WriteToFile(writeFs, true);
            writeFs.Flush();
            setting.LastFileIndex = writeIndex;
            setting.LastPosition = writePos;
        }

        /// <summary>
        /// Opens data file index. The file last written goes on after its last block; any other
        /// starts anew, after the file prevIndex.
        /// </summary>
        private void OpenWriteFile(int index, int prevIndex)
        {
            writeFs = new FileStream(FilePath(index), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
            writeIndex = index;
            FileHeader fh = new FileHeader();
            bool resume = prevIndex < 0 && writeFs.Length >= FILE_HEADER_LENGHT && fh.ReadFromFile(writeFs)
                && fh.Flag0 == Header.FLAG_0 && fh.Flag1 == Header.FLAG_1 && fh.LastPosition >= FILE_HEADER_LENGHT;
            if (resume)
            {
                writeHeader = fh;
                writePos = fh.LastPosition;
                lastKeyAddress = fh.AddressLastFullFrame;
            }
            else
            {
                writeHeader = new FileHeader();
                writeHeader.Flag0 = Header.FLAG_0;
                writeHeader.Flag1 = Header.FLAG_1;
                writeHeader.CurrentIndex = index;
                writeHeader.PrevFileIndex = prevIndex;
                writeHeader.NextFileIndex = -1;
                writePos = FILE_HEADER_LENGHT;
                lastKeyAddress = 0;
            }
            lastFrameSize = 0;
            EndBlocks();
        }

        private void CloseWriteFile()
        {
            if (writeFs == null) return;
            try
            {
                CloseMinute();
                EndBlocks();
                writeFs.Close();
            }
            catch (Exception ex)
            {
                Root.LogApplication("Recorder: closing " + FilePath(writeIndex) + " failed. " + ex.Message, Priority.Error, LogType.FILE_SYSTEM);
            }
            writeFs = null;
        }

        /// <summary>
        /// Goes on to the next file of the ring. Its old recordings are overwritten, so their
        /// index goes first.
        /// </summary>
        private void NextFile()
        {
            int prev = writeIndex;
            int next = (prev + 1) % Math.Max(1, setting.Count);
            writeHeader.NextFileIndex = next;
            EndBlocks();
            writeFs.Close();
            writeFs = null;

            setting.FilesWrited++;
            if (next <= prev) setting.Overwriting = true;
            if (dbm != null && dbm.IsOpen()) dbm.DeleteAllFileIndex(next);
            logsCache.RemoveAll(l => l.BeginFileIndex == next || l.EndFileIndex == next);
            OpenWriteFile(next, prev);

            if (setting.Overwriting)
            {
                FileHeader oldest = new FileHeader();
                int oldestIndex = (next + 1) % Math.Max(1, setting.Count);
                if (oldestIndex != next && oldest.ReadFromFile(FilePath(oldestIndex)) && oldest.Flag0 == Header.FLAG_0 && oldest.BeginTimeLong != 0)
                    setting.FromRecordFrame = oldest.BeginTime;
            }
            SaveSettings();
        }

        private void AddToMinute(DataFrame frame, DateTime stamp, long position)
        {
            if (minInfoFrame == null)
            {
                currentMinute = Date.ClipToMinute(stamp);
                minInfoFrame = new MinInfoFrame(currentMinute);
                minInfoFrame.IsRec = true;
                minuteLog = new RecLog();
                minuteLog.BeginTime = stamp;
                minuteLog.BeginFileIndex = writeIndex;
                minuteLog.BeginFilePosition = position;
                minuteLog.LogType = LogInfoType.MinPart;
            }
            SecInfoFrame[] seconds = minInfoFrame.SecondsTable;
            SecInfoFrame sec = seconds[stamp.Second];
            if (sec == null)
            {
                sec = new SecInfoFrame();
                seconds[stamp.Second] = sec;
            }
            if (!sec.IsUsed)
            {
                sec.IsUsed = true;
                sec.FileIndex = writeIndex;
                sec.Position = position;
                sec.Stamp = stamp;
            }

            DefaultStates states = DefaultStates.Record;
            if (frame.IsVideoFrame)
            {
                sec.VideoFrame++;
                minuteLog.VideoCount++;
                minuteLog.IsVideo = true;
            }
            if (frame.IsAudioFrame)
            {
                sec.AudioFrame++;
                minuteLog.AudioCount++;
            }
            if (frame.IsInMotion)
            {
                states |= DefaultStates.MotionDetect;
                sec.MotionDetectionFrame++;
                minuteLog.IsMotionDetected++;
            }
            if (frame.IsInAlarm || frame.IsInPanic)
            {
                states |= frame.IsInAlarm ? DefaultStates.Alarm : DefaultStates.Empty;
                states |= frame.IsInPanic ? DefaultStates.Panic : DefaultStates.Empty;
                sec.AlarmFrame++;
                minuteLog.IsAlarm++;
            }
            if (frame.IsInComunicate)
            {
                states |= DefaultStates.Comunicate;
                minuteLog.IsComunicateDetected++;
            }
            if (frame.IsInThermalDetection) states |= DefaultStates.ThermalDetected;
            if (frame.IsInAnalyticDetection) states |= DefaultStates.AnalyticDetected;
            sec.RecordState |= states;
            minuteLog.EndTime = stamp;
            minuteLog.EndFileIndex = writeIndex;
            minuteLog.EndFilePosition = position;
        }

        /// <summary>
        /// Writes the index of the minute being recorded (its MinInfoFrame) and adds its row to
        /// the time index.
        /// </summary>
        private void CloseMinute()
        {
            if (minInfoFrame == null || writeFs == null) return;
            byte[] bytes;
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, minInfoFrame);
                bytes = ms.ToArray();
            }
            if (PrepareWrite(bytes.Length))
            {
                long position = writePos;
                WriteBlock(NewHeader(minuteLog.EndTime, bytes, StreamFrameType.MinInfoFrame), bytes);
                EndBlocks();

                RecLog log = minuteLog;
                log.BeginFileIndex = writeIndex;
                log.BeginFilePosition = position;
                log.EndFileIndex = writeIndex;
                log.EndFilePosition = position;
                log.LogType = LogInfoType.MinEnd;
                log.RecordState = minInfoFrame.GetStates | DefaultStates.Record;
                logsCache.RemoveAll(l => !Date.EqualsToDays(l.BeginTime, log.BeginTime));
                logsCache.Add(log);
                if (dbm != null && dbm.IsOpen()) dbm.AddLog(ref log, DeviceName);
            }
            minInfoFrame = null;
            minuteLog = null;
        }

        private void Count(DataFrame frame, int size)
        {
            FrameType type = frame.head.FrameType;
            if (frame.IsInMotion)
            {
                motionCount++;
                motionSize += size;
            }
            if (type == FrameType.vMJPEG)
            {
                mjpegCount++;
                mjpegSize += size;
            }
            else if (type == FrameType.aPCM)
            {
                pcmCount++;
                pcmSize += size;
            }
            else if (frame.IsVideoFrame && frame.IsFullFrame)
            {
                mpeg4iCount++;
                mpeg4iSize += size;
            }
            else if (frame.IsVideoFrame)
            {
                mpeg4pCount++;
                mpeg4pSize += size;
            }
            else
            {
                otherCount++;
                otherSize += size;
            }
        }
        #endregion

        #region reading the index
        /// <summary>
        /// The index of the minute of selectDay: its row from the index, and the minute being
        /// recorded (a MinPart, whose seconds are still in MinInfoFrame). Null when nothing of
        /// that minute was recorded.
        /// </summary>
        public DbMinInfo GetMinInfo(DateTime selectDay)
        {
            DateTime minute = Date.ClipToMinute(selectDay);
            List<RecLog> parts = new List<RecLog>();
            lock (sync)
            {
                foreach (RecLog log in logsCache)
                    if (Date.ClipToMinute(log.BeginTime) == minute) parts.Add(log);
                if (parts.Count == 0 && dbm != null && dbm.IsOpen())
                {
                    DbMinInfo fromDb = dbm.GetMinute(minute);
                    if (fromDb != null && fromDb.Parts.Count > 0 && Date.ClipToMinute(fromDb.Parts[0].BeginTime) == minute)
                    {
                        RecLog log = fromDb.Parts[0];
                        log.EndFileIndex = log.BeginFileIndex;
                        log.EndFilePosition = log.BeginFilePosition;
                        log.LogType = LogInfoType.MinEnd;
                        parts.Add(log);
                    }
                }
                if (minuteLog != null && currentMinute == minute) parts.Add(minuteLog);
            }
            if (parts.Count == 0) return null;
            DbMinInfo info = new DbMinInfo();
            info.Parts = parts;
            return info;
        }

        /// <summary>
        /// The index rows of today kept in memory, the minute being recorded included.
        /// </summary>
        public List<RecLog> GetLogsFromCache()
        {
            lock (sync)
            {
                List<RecLog> logs = new List<RecLog>(logsCache);
                if (minuteLog != null) logs.Add(minuteLog);
                return logs;
            }
        }

        public List<DateTimeAndCount> GetRecordedDate()
        {
            List<DateTimeAndCount> list = new List<DateTimeAndCount>();
            lock (sync)
            {
                if (dbm != null && dbm.IsOpen()) list = dbm.GetRecordedDate();
                foreach (RecLog log in GetLogsFromCache())
                {
                    DateTime day = Date.ClipToDay(log.BeginTime);
                    if (!list.Exists(d => Date.EqualsToDays(d.Stamp, day)))
                        list.Add(new DateTimeAndCount(day) { Count = 1 });
                }
            }
            return list;
        }

        public bool IsRecordExist(DateTime time)
        {
            lock (sync)
            {
                if (minInfoFrame != null && currentMinute == Date.ClipToMinute(time))
                {
                    SecInfoFrame sec = minInfoFrame.SecondsTable[time.Second];
                    if (sec != null && sec.IsUsed) return true;
                }
            }
            return new Reader(this).GetTimeNearFrame(time) == Date.ClipToSecond(time);
        }

        public int FileIndex(DateTime date)
        {
            DbMinInfo info = GetMinInfo(date);
            if (info == null) return -1;
            return info.FileIndexMinInfoFrame >= 0 ? info.FileIndexMinInfoFrame : writeIndex;
        }

        public DateTime FirstDataTime()
        {
            return RecordFrom;
        }

        /// <summary>
        /// The first frame recorded at begin or later, as DataFrame.ToArray gives it.
        /// </summary>
        public void GetFrame(ref byte[] frame, DateTime begin)
        {
            Reader reader = new Reader(this);
            reader.Initialize(begin);
            IDataItem item = reader.GetNextFrame(begin);
            if (item != null) frame = item.Buff;
            reader.Release();
        }

        /// <summary>
        /// The file after data file index in the ring, from its header; index itself when there is
        /// none yet.
        /// </summary>
        public int ReadNextFileIndex2(int index)
        {
            FileHeader fh = new FileHeader();
            if (!fh.ReadFromFile(FilePath(index)) || fh.Flag0 != Header.FLAG_0 || fh.NextFileIndex < 0) return index;
            return fh.NextFileIndex;
        }

        public int ReadPrevFileIndex2(int index)
        {
            FileHeader fh = new FileHeader();
            if (!fh.ReadFromFile(FilePath(index)) || fh.Flag0 != Header.FLAG_0 || fh.PrevFileIndex < 0) return index;
            return fh.PrevFileIndex;
        }

        /// <summary>
        /// Drops from the index the recordings older than DeleteAfter days.
        /// </summary>
        public void RemoveOldRecordings()
        {
            if (DeleteAfter <= 0) return;
            DateTime limit = DateTime.Now.AddDays(-DeleteAfter);
            lock (sync)
            {
                if (dbm != null && dbm.IsOpen()) dbm.DeleteAllDataTimeBefore(limit);
                logsCache.RemoveAll(l => l.BeginTime <= limit);
                if (setting.FromRecordFrame < limit) setting.FromRecordFrame = limit;
            }
        }
        #endregion

        #region the record space
        private void LoadSettings()
        {
            string path = Path.Combine(RootFolder, SettingsFileName);
            if (!File.Exists(path)) return;
            using (FileStream fs = File.OpenRead(path))
                setting = (Settings)new XmlSerializer(typeof(Settings)).Deserialize(fs);
        }

        private bool SaveSettings()
        {
            try
            {
                using (FileStream fs = File.Create(Path.Combine(RootFolder, SettingsFileName)))
                    new XmlSerializer(typeof(Settings)).Serialize(fs, setting);
                return true;
            }
            catch (Exception ex)
            {
                Root.LogApplication("Recorder: settings of " + RootFolder + " not saved. " + ex.Message, Priority.Error, LogType.FILE_SYSTEM);
                return false;
            }
        }

        private string DataBasePath
        {
            get { return Path.Combine(RootFolder, new DataBaseMethod().MetaFileName); }
        }

        /// <summary>
        /// Makes a whole record space of size bytes in the folder path.
        /// </summary>
        public bool CreateBoxSpace(string path, double size, IProgress progress)
        {
            Settings set = new Settings();
            set.Count = Settings.GetCount(size);
            return CreateDirectory(path) && CreateSettingsFile(set, CameraChannel) && CreateDataBaseFile()
                && CreateMessageFile() && CreateLockFile() && CreateLoginsFile() && CreateDataFiles(progress, set.Count);
        }

        /// <summary>
        /// Removes the whole record space, after closing it to every writer and reader.
        /// </summary>
        public void RemoveSpace()
        {
            BlockNewConnection();
            DisconnectWithAllFiles();
            RemoveDataBaseFile();
            RemoveMessageFile();
            RemoveLockFile();
            RemoveDataFiles();
            RemoveSettingsFile();
            RemoveLoginsFile();
            RemoveDirectory();
        }

        public bool BlockNewConnection()
        {
            blockNewConnection = true;
            return true;
        }

        public bool DisconnectWithAllFiles()
        {
            Disconnect();
            return true;
        }

        /// <summary>
        /// Creates the time index: the Params table that DataBaseMethod reads and writes, with its
        /// id generator.
        /// </summary>
        public bool CreateDataBaseFile()
        {
            string cs = "ServerType=1;User=SYSDBA;Password=masterkey;Charset=UNICODE_FSS;Database=" + DataBasePath;
            try
            {
                FbConnection.CreateDatabase(cs, 4096, true, false);
                using (FbConnection con = new FbConnection(cs))
                {
                    con.Open();
                    string[] ddl =
                    {
                        "create table Params (Id integer not null primary key, Begin_Time timestamp, Begin_FileName varchar(255)," +
                        " Begin_FileIndex integer, Begin_FilePosition integer, End_Time timestamp, End_FileName varchar(255)," +
                        " End_FileIndex integer, End_FilePosition integer, IsMotionDetected integer, IsComunicateDetected integer," +
                        " IsAlarm integer, Info varchar(1024))",
                        "create generator ID_Prm_Generator",
                        "create trigger Params_BI for Params active before insert position 0 as begin" +
                        " if (new.Id is null or new.Id = 0) then new.Id = gen_id(ID_Prm_Generator, 1); end",
                        "create index Params_Begin_Time on Params (Begin_Time)"
                    };
                    foreach (string sql in ddl)
                        using (FbCommand cmd = new FbCommand(sql, con))
                            cmd.ExecuteNonQuery();
                }
                FbConnection.ClearAllPools();
                return true;
            }
            catch (Exception ex)
            {
                Root.LogApplication("Recorder: time index of " + RootFolder + " not created. " + ex.Message, Priority.Error, LogType.FILE_SYSTEM);
                return false;
            }
        }

        public bool RemoveDataBaseFile()
        {
            if (dbm != null) dbm.Close();
            FbConnection.ClearAllPools();
            return DeleteFile(DataBasePath);
        }

        public bool CreateMessageFile()
        {
            return CreateFile(MessageFileName, "");
        }

        public bool RemoveMessageFile()
        {
            return DeleteFile(Path.Combine(RootFolder, MessageFileName));
        }

        /// <summary>
        /// The lock file marks the folder as the record space of DeviceName.
        /// </summary>
        public bool CreateLockFile()
        {
            return CreateFile(LockFileName, DeviceName);
        }

        public bool RemoveLockFile()
        {
            return DeleteFile(Path.Combine(RootFolder, LockFileName));
        }

        public bool CreateLoginsFile()
        {
            return CreateFile(LoginsFileName, "");
        }

        public bool RemoveLoginsFile()
        {
            return DeleteFile(Path.Combine(RootFolder, LoginsFileName));
        }

        public bool CreateSettingsFile(Settings set, ICamera cam)
        {
            Setting = set;
            if (cam != null) DeviceName = cam.Name;
            return SaveSettings();
        }

        public bool RemoveSettingsFile()
        {
            return DeleteFile(Path.Combine(RootFolder, SettingsFileName));
        }

        /// <summary>
        /// Makes the count data files of the ring at their full size.
        /// </summary>
        public bool CreateDataFiles(IProgress progress, int count)
        {
            createDateFilesProcent = 0;
            for (int i = 0; i < count; i++)
            {
                if (progress != null && progress.Abort) return false;
                if (!CreateDataFile(i)) return false;
                createDateFilesProcent = (i + 1) * 100 / count;
                if (progress != null) progress.ProgressValue = createDateFilesProcent;
            }
            setting.Count = count;
            return SaveSettings();
        }

        private bool CreateDataFile(int index)
        {
            try
            {
                using (FileStream fs = new FileStream(FilePath(index), FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                    fs.SetLength(setting.Size);
                return true;
            }
            catch (Exception ex)
            {
                Root.LogApplication("Recorder: data file " + FilePath(index) + " not created. " + ex.Message, Priority.Error, LogType.FILE_SYSTEM);
                return false;
            }
        }

        public bool RemoveDataFiles()
        {
            bool ok = true;
            if (Directory.Exists(RootFolder))
                foreach (string file in Directory.GetFiles(RootFolder, baseName + "*" + baseExtension))
                    ok &= DeleteFile(file);
            return ok;
        }

        public bool AddFiles(int count, IProgress progress)
        {
            int first = setting.Count;
            for (int i = 0; i < count; i++)
            {
                if (progress != null && progress.Abort) break;
                if (!CreateDataFile(first + i)) return false;
                setting.Count = first + i + 1;
                if (progress != null) progress.ProgressValue = (i + 1) * 100 / count;
            }
            return SaveSettings();
        }

        /// <summary>
        /// Takes the last count files off the ring, with their index.
        /// </summary>
        public bool RemoveFiles(int count, IProgress progress)
        {
            lock (sync)
            {
                int last = setting.Count - 1;
                for (int i = 0; i < count && last - i > 0; i++)
                {
                    int index = last - i;
                    if (index == writeIndex)
                    {
                        CloseWriteFile();
                        setting.LastFileIndex = 0;
                    }
                    if (dbm != null && dbm.IsOpen()) dbm.DeleteAllFileIndex(index);
                    logsCache.RemoveAll(l => l.BeginFileIndex == index);
                    if (!DeleteFile(FilePath(index))) return false;
                    setting.Count = index;
                    if (progress != null) progress.ProgressValue = (i + 1) * 100 / count;
                }
                return SaveSettings();
            }
        }

        /// <summary>
        /// Gives the record space newSpace bytes, adding or removing data files.
        /// </summary>
        public bool SetNewSpace(double newSpace, IProgress progress)
        {
            IsChangingSpace = true;
            try
            {
                int diff = Settings.GetCount(newSpace) - setting.Count;
                bool ok = diff >= 0 ? AddFiles(diff, progress) : RemoveFiles(-diff, progress);
                if (ok)
                {
                    newSize = (long)newSpace;
                    changeSizeState = InputOutputState.On;
                    changeSizeStamp = DateTime.Now;
                }
                return ok;
            }
            finally
            {
                IsChangingSpace = false;
            }
        }

        public bool CreateDirectory(string path)
        {
            if (!CreateFolder(path)) return false;
            RootFolder = path;
            return true;
        }

        public bool CreateFolder(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception ex)
            {
                Root.LogApplication("Recorder: folder " + path + " not created. " + ex.Message, Priority.Error, LogType.FILE_SYSTEM);
                return false;
            }
        }

        public bool RemoveDirectory()
        {
            try
            {
                if (Directory.Exists(RootFolder)) Directory.Delete(RootFolder, true);
                return true;
            }
            catch (Exception ex)
            {
                Root.LogApplication("Recorder: folder " + RootFolder + " not removed. " + ex.Message, Priority.Error, LogType.FILE_SYSTEM);
                return false;
            }
        }

        public bool CompletRemoved()
        {
            return !Directory.Exists(RootFolder);
        }

        public string GetDefaultFolderName()
        {
            string name = !string.IsNullOrEmpty(DeviceName) ? DeviceName : CameraChannel != null ? CameraChannel.Name : "Camera";
            foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
            return name;
        }

        /// <summary>
        /// A folder under path that does not exist yet: manual, or the default name, numbered
        /// when taken.
        /// </summary>
        public string GetFirstFreeFolder(string path, string manual)
        {
            string name = string.IsNullOrEmpty(manual) ? GetDefaultFolderName() : manual;
            string folder = Path.Combine(path, name);
            for (int i = 1; Directory.Exists(folder); i++)
                folder = Path.Combine(path, name + "_" + i.ToString());
            return folder;
        }

        private bool CreateFile(string name, string text)
        {
            try
            {
                File.WriteAllText(Path.Combine(RootFolder, name), text);
                return true;
            }
            catch (Exception ex)
            {
                Root.LogApplication("Recorder: " + name + " not created in " + RootFolder + ". " + ex.Message, Priority.Error, LogType.FILE_SYSTEM);
                return false;
            }
        }

        private bool DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path)) File.Delete(path);
                return true;
            }
            catch (Exception ex)
            {
                Root.LogApplication("Recorder: " + path + " not removed. " + ex.Message, Priority.Error, LogType.FILE_SYSTEM);
                return false;
            }
        }
        #endregion

        #region inputs
        private void SetDirectoryNotExist(InputOutputState state)
        {
            if (state == InputOutputState.On && dirNotExistState != InputOutputState.On) dirNotExistStamp = DateTime.Now;
            dirNotExistState = state;
        }

        public string NameElement
        {
            get { return string.IsNullOrEmpty(DeviceName) ? "Recorder" : DeviceName; }
        }

        public string DescriptionElement
        {
            get { return RootFolder; }
        }

        string IInput_DirectoryNotExist.Path { get { return RootFolder; } }
        InputOutputState IInput_DirectoryNotExist.IsOn { get { return dirNotExistState; } }
        DateTime IInput_DirectoryNotExist.LastOnStamp { get { return dirNotExistStamp; } }

        long IInput_DirectoryChangeSize.NewSize { get { return newSize; } }
        InputOutputState IInput_DirectoryChangeSize.IsOn { get { return changeSizeState; } }
        DateTime IInput_DirectoryChangeSize.LastOnStamp { get { return changeSizeStamp; } }

        InputOutputState IInputBoolElement.IsOn
        {
            get { return dirNotExistState == InputOutputState.On || changeSizeState == InputOutputState.On ? InputOutputState.On : InputOutputState.Off; }
        }

        DateTime IInputBoolElement.LastOnStamp
        {
            get { return dirNotExistStamp > changeSizeStamp ? dirNotExistStamp : changeSizeStamp; }
        }
        #endregion
    }

    /// <summary>
    /// The recorder a camera channel owns, for the camera's own stream.
    /// </summary>
    [Serializable]
    public class SRecorder : Recorder
    {
        public SRecorder() : this(null)
        {
        }

        public SRecorder(QuasarenObject owner) : base(owner)
        {
            CameraChannel = owner as ICamera;
        }
    }
}
