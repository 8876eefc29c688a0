/*
 * Declares a recorder contract. It receives frames as an IDataReceiver and writes them through Rec
 * or ProcessData. It also manages its storage through bool create-and-remove pairs for database,
 * message, lock, settings, logins and data files and for directories. Counters report a frame
 * count and a byte size for each frame kind, and RecordFrom and RecordTo give the recorded time
 * range.
 */
using System;
using System.Collections.Generic;

using Quasaren.Common.Enums;
using Quasaren.Common.Base.Recorder;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Decoder;

namespace Quasaren.Common.Interfaces
{
    public interface IRecorder : IDataReceiver, IInit
    {
        bool AllowWriter { get; set; }
        ICamera CameraChannel { get; set; }
        void Disconnect();
        string DeviceName { get; set; }
        int FileIndex(DateTime date);
        DateTime FirstDataTime();
        void GetFrame(ref byte[] frame, DateTime begin);
        bool IsFileFull(int sizeData);
        DbMinInfo GetMinInfo(DateTime selectDay);
        bool IsOpen { get; }
        bool Open(string path);
        bool Open();
        double ProcentToS { get; } //predkosc nagryawnia w MB co sekunde
        /// <summary>
        /// Takes a DataFrame by ref, while Rec takes an IDataItem by ref; either call may replace
        /// the caller's reference.
        /// </summary>
        ReturnCode ProcessData(ref Quasaren.Common.Base.DataStream.DataFrame data);
        double PropabilityTimeOfRecord { get; } //szansa na zapisanie pliku i jego kompletne nagranie w trybie day
        bool Rec(ref IDataItem  data);
        Settings Setting { get; set; }
        void Start();
        void StartDiagnostic(); //na razie tylko do omiata
        void Stop();
        void StopDiagnostic(); //na razie tylko do omiata
        double TimeDiagnostic { get; }  //jesli w³acznoy omiat to ile od rozpoczecia
        long WriteB { get; }    //ilevejsc bajto rejestrator zapisal danych
        double WriteBToS { get; }//pozycja bajto rejestraotr zapisal
        double WriteKBToS { get; }
        double WriteMBToS { get; }
        string RootFolder { get; set; }
        int DeleteAfter { get; set; }
        long MotionDetectedCount { get;  }
        long MotionDetectedSize { get; }
        long MPEG4_pCount { get; }
        long MPEG4_pSize { get; }
        long MPEG4_iCount { get; }
        long MPEG4_iSize { get; }
        long AudioPcmCount { get; }
        long AudioPcmSize { get; }
        long MJpegCount { get; }
        long MJpegSize { get; }
        long OtherFrameCount { get; }
        long OtherFrameSize { get; }

        /// <summary>
        /// Returns an int, unlike Disconnect and Stop, which return nothing.
        /// </summary>
        int Release();

        DateTime RecordFrom { get; }

        DateTime RecordTo { get; }

        string GetFirstFreeFolder(string path, string manual);

        void RemoveSpace();
        bool BlockNewConnection();
        bool DisconnectWithAllFiles();
        bool CreateDataBaseFile();
        bool RemoveDataBaseFile();
        bool CreateMessageFile();
        bool RemoveMessageFile();
        bool CreateLockFile();
        bool RemoveLockFile();
        /// <summary>
        /// count gives how many data files to create, with progress reported through the IProgress
        /// record; CreateDateFilesProcent is a separate integer progress value.
        /// </summary>
        bool CreateDataFiles(IProgress progress, int count);
        int CreateDateFilesProcent { get; }
        bool RemoveDataFiles();
        bool CreateSettingsFile(Settings set, ICamera cam);
        bool RemoveSettingsFile();
        bool CreateLoginsFile();
        bool RemoveLoginsFile();
        bool CreateDirectory(string path);
        bool RemoveDirectory();
        bool CompletRemoved();
        /// <summary>
        /// Grows or shrinks storage by count files, reporting through the given IProgress, whose
        /// Abort flag is settable.
        /// </summary>
        bool AddFiles(int count, IProgress progress);
        bool RemoveFiles(int count, IProgress progress);
        bool CreateFolder(string path);
        /// <summary>
        /// The new space is given as a double, with progress reported through IProgress;
        /// IsChangingSpace is a settable flag beside it.
        /// </summary>
        bool SetNewSpace(double newSpace, IProgress progress);
        string GetDefaultFolderName();
        bool IsChangingSpace { get; set; }

        bool IsRecordExist(DateTime time);
        List<Quasaren.Common.Base.DateTimeAndCount> GetRecordedDate();
        bool CreateBoxSpace(string path, double size, IProgress progress);
        void RemoveOldRecordings();
    }
}
