using Quasaren.Common.Base.Time;
using Quasaren.Common.Base.DIO;
using Quasaren.Common.Base.Net;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.WatchDog;
using Quasaren.Common.Structs;
using System;
using Quasaren.Common.Base.Devices;
using Quasaren.Common.Base.Events.Device;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Net;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// Interfejs urz¹dzenia dzia³aj¹cego w innym QUASAREN-BOX i przekazuj¹cym do QUASAREN-boxa wszystkie ramki
    /// jako tcp/ip komendami ViewerPrototol (Viewer.dll : #beginRTP, #arReadyCommand, #agAudioData, etc) 
    /// we wszytkie sekcje apikacji UserInterface oprócz apliacj Setup (DllAdmin.InterfaceAdmin) wystepuje jako IDeviceIP dla Setup DradeRa
    /// <seealso cref="Quasaren.Common.Structs.QuasarenCommand"/>
    /// <seealso cref="Quasaren.Common.Interfaces.IRemoteQuasarenObject"/>
    /// </summary>
    public interface IDradeRa : IDeviceIP, IDevice, IQuasarenObject, IInit, IDIOControl, Quasaren.Common.Interfaces.WatchDog.IWatchDogElement, IRemoteQuasarenObject
    {
        /// <summary>
        /// Refreshes state from the remote server.
        /// </summary>
        ReturnCode Update();
        /// <summary>
        /// Server version and the ports used for live, playback and RTSP.
        /// </summary>
        Version ServerVersion { get; }
        /// <summary>
        /// Port for live data.
        /// </summary>
        int QuasarenPort { get; set; }
        /// <summary>
        /// Port for playback.
        /// </summary>
        int QuasarenPlaybackPort { get; set; }
        /// <summary>
        /// RTSP port.
        /// </summary>
        int RtspPort { get; set; }
        /// <summary>
        /// Server clock and its last message.
        /// </summary>
        DateTime TimeServer { get; }
        /// <summary>
        /// Last message text.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Wys³anie rz¹dania dodania nowego streamu wystêpuje w WizardNewDevice i ustawieniach urz¹dzenia
        /// </summary>       
        bool AddNewStream(ServerStreamInfo info);
        /// <summary>
        /// With removeRecordSpace true, the stream's recordings are removed too.
        /// </summary>
        bool RemoveStream(string path, bool removeRecordSpace);
        /// <summary>
        /// Removes the stream of this camera.
        /// </summary>
        void RemoveStream(ICamera camera);
        /// <summary>
        /// Asks for the display to be redrawn.
        /// </summary>
        void OrderToRepaint();

        /// <summary>
        /// Wyruguje w addSTream
        /// </summary>
        ServerDeviceList StreamListFromServer { get; }
        /// <summary>
        /// Input and output list received from the server.
        /// </summary>
        ServerIOList RecivedServerIOList { get; set; }

        /// <summary>
        /// Asks the server for its channel list; returns whether the request was sent.
        /// </summary>
        bool SendAskChannellList();

        /// <summary>
        /// Uzywane do nieduplikowania streamow, listê pobiera
        /// wczsneijz po uaktulizowaniu wykonsywanym przez watchdog'a
        /// </summary>
        /// <param name="streamName"></param>
        /// <returns></returns>
        bool IsStreamExist(string streamName);

        /// <summary>
        /// Finds a stream or an input/output by its path.
        /// </summary>
        IChannel GetStreamByPath(string path);
        /// <summary>
        /// Tells whether an input or output with this path exists.
        /// </summary>
        bool IsIOExist(string path);
        /// <summary>
        /// Wyœlij rz¹danie Panic
        /// </summary>
        void PanicRequest();
        /// <summary>
        /// Odzyskaj info o Panic z ostatniego updatu lub stan_current
        /// </summary>
        bool IsPanic { get; }

        /// <summary>
        /// Zwraca obiekt typu IDradeRa zapewniajac
        /// ¿e wszystkie parametry zostan¹ skonwertowane
        /// do <see cref="DeviceType.DradeRaServer">"Server"</see> 
        /// </summary>
        IDradeRa ConvertToServer();

        /// <summary>
        /// Zwraca obiekt typu IDradeRa zapewniajac 
        /// ¿e wszystkie parametry zostan¹ skonwertowane
        /// do <see cref="DeviceType.DradeRaClient">"Client"</see> 
        /// </summary>
        IDradeRa ConvertToClient();

        /// <summary>
        /// Login and password for a remote desktop session to the server.
        /// </summary>
        string RemoteDesktopLogin { get; set; }
        /// <summary>
        /// Password for that session.
        /// </summary>
        string RemoteDesktopPassword { get; set; }        
        
        /// <summary>
        /// Asks whether a recording exists at that time on the given stream path.
        /// </summary>
        bool RecordExists(string path, DateTime time);

        /// <summary>
        /// Sends pos to quasaren-server
        /// </summary>
        /// <param name="pos">pos to send</param>
        /// <returns></returns>
        bool SendPosCommand(object pos);

        /// <summary>
        /// Sends pos request to quasaren-server, waits for answer <see cref="SendPosCommand(object)"/>
        /// </summary>
        /// <param name="pos">request pos</param>
        /// <param name="timeout">how long method should wait for answer</param>
        /// <returns>pos with requested data</returns>
        object SendPosRequest(object pos, int timeout);
    }
}
