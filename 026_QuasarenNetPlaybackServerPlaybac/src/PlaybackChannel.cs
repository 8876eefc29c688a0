/*
 * Plays recorded video from a remote playback server by building a PlaybackClient in the
 * constructor and installing it as the inherited Reader, so base-class playback pulls its frames
 * through that client. The server version sets noGetFullFrame: for servers that report no version
 * or one below 1.18.72, the channel scans the stream for key frames itself and sends a set-time
 * command when the reader is reset. The play, pause, reverse and stop hooks retry the connection
 * at most every three seconds, keep the session alive and refill the buffer. The State and Info
 * getters read the client's connection and limit flags, and State can stop playback as a side
 * effect.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Base;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Net;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Common.Static;
using Quasaren.Common.Enums;
using Quasaren.Devices.VirtualCamera;
using Quasaren.Net.PlaybackServer.PlayBackClient;
using Quasaren.Common.Interfaces.NBuffer;

namespace Quasaren.Net.PlaybackServer.PlaybackCamera
{
    public class PlaybackChannel : VirtualCamera
    {
        /// <summary>
        /// Cached buffer-fill text for Info, refreshed at most once per second using timeGetInfo.
        /// </summary>
        private string tmpBuffInfo;
        private DateTime timeGetInfo;
        /// <summary>
        /// Default only; the constructor overwrites it before the client is built and copies it
        /// into the client.
        /// </summary>
        private int DelayFrame = 100;
        private bool aviExport = false;
        public bool AviExport { get { return aviExport; } set { aviExport = value; } }
        /// <summary>
        /// True when the server cannot be asked for a full frame, so the channel must find key
        /// frames itself.
        /// </summary>
        private bool noGetFullFrame = false;
        public PlaybackChannel(ICamera bCamera, int delayFrame, bool aviExport)
            : base(bCamera)
        {
            // These must be set before CreateReader2, which passes them to the new client.
            DelayFrame = delayFrame;
            AviExport = aviExport;
            CreateReader2();
            if (Device != null)
            {
                // Starts as true whenever a device exists and is cleared only for a known version
                // of at least 1.18.72; for example, 1.18.71 or a null version keeps the
                // self-scanning path. With no device, it stays false.
                noGetFullFrame = true;
                if (Device.ServerVersion != null)
                {
                    if (Device.ServerVersion >= new System.Version(1, 18, 72))
                        noGetFullFrame = false;
                    // Client exists only if CreateReader2 found a connected device, so it can
                    // still be null here.
                    if (Client != null)
                        Client.ServerVersion = Device.ServerVersion;
                }
            }
        }
        public bool AccessDenied
        {
            get
            {
                if (Client == null)
                    return false;
                return Client.AccessDenied;
            }
        }
        private PlaybackClient pClient = null;
        public PlaybackClient Client 
        {
            get { return pClient; }
            private set { pClient = value; }
        }

        public IDradeRa Device
        {
            get { return base.Device as IDradeRa; }
        }

        /// <summary>
        /// Left empty; the reader is built by CreateReader2 from the constructor instead, after
        /// DelayFrame and AviExport are set.
        /// </summary>
        protected override void CreateReader()
        {
        }
        /// <summary>
        /// Builds the client only when the base camera's device is a connected IDradeRa; it expects
        /// that device to also be IDeviceIP and the base camera to be IRtspCamera, because their
        /// address and path are used without checks.
        /// </summary>
        protected void CreateReader2()
        {
            IDeviceIP devIP = this.BaseCamera.Device as IDeviceIP;
            IDradeRa device = this.BaseCamera.Device as IDradeRa;
            if (device != null && device.IsConnected)
            {
                IRtspCamera rtspCamera = this.BaseCamera as IRtspCamera;
                pClient = new PlaybackClient(devIP.Address, device.QuasarenPlaybackPort, rtspCamera.Path, device.Login, device.Password, this, AviExport);

                pClient.DelayFrame = DelayFrame;
                pClient.AviExport = AviExport;                
                // From here on, the inherited playback logic reads frames through the client.
                Reader = pClient;
            }
        }
        public int BufferCount
        {
            get
            {
                if (pClient != null)
                    return pClient.BufferCount;
                return 0;
            }
        }
        /// <summary>
        /// Time of the last reconnect attempt, used by TryConnect to throttle retries.
        /// </summary>
        private DateTime lastAttempConnection = DateTime.MinValue;
        public override bool IsDownloading
        {
            get
            {
                if (pClient == null)
                    return false;
                if (!pClient.IsConnected)
                    return false;
                if (!Reader.IsInitialize)
                    return false;
                return true;
            }
        }
        /// <summary>
        /// At most one attempt per three seconds: if the last attempt was at 10:00:00, calls before
        /// 10:00:03 do nothing.
        /// </summary>
        private void TryConnect()
        {
            if (pClient != null)
            {
                if (!pClient.IsConnected)
                    if (lastAttempConnection.AddSeconds(3) < DateTime.Now)
                    {
                        lastAttempConnection = DateTime.Now;
                        pClient.Connect(false);
                    }
            }
        }

        /// <summary>
        /// Reports 100 with no client, so callers see a full buffer rather than one waiting for
        /// data.
        /// </summary>
        public override int GetBufferFill()
        {
            if (pClient != null)
                return pClient.GetBufferFill();
            return 100;
        }

        public List<DateTimeAndCount> AvailableDatesList
        {
            get
            {
                if (pClient != null)
                    return pClient.AvailableDatesList;
                return null;
            }
        }

        /// <summary>
        /// The getter prefers the client's Day, but the setter writes only the base value, so with
        /// a client a value that is set is not what the getter returns.
        /// </summary>
        public override Day CurrentDay
        {
            get 
            {
                if (pClient != null)
                    return pClient.Day;
                return base.CurrentDay;
            }
            set 
            {
                base.CurrentDay = value;
            }
        }

        protected override string ThreadName()
        {
            string name ="";
            if (BaseCamera!= null)
                name = this.BaseCamera.Name;
            // Yields "Name [R]", or just " [R]" when there is no base camera.
            return name + " [R]";
        }
        public override List<DateTimeAndCount> GetRecordedDate()
        {
            if (Reader == null)
                return null;
            List<DateTimeAndCount> list = Reader.GetDatesAvaiableList();
            // The reader's list is passed through HideCalendarRecordsOnPlayer before it is
            // returned.
            HideCalendarRecordsOnPlayer(ref list);
            return list;
        }
        public override ReturnCode SendO(object o, ref object sender, ref IClient client)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override ReturnCode ReceiveO(object o, ref IClient client)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void Initialize()
        {
        }
        
        /// <summary>
        /// While playing with a connected client at speed 1 or below, returns the cached fill
        /// percentage, e.g. "73%". While playing at higher speed, or with no connection, it returns
        /// an empty string. In other states it shows the limit text or the client's own Info.
        /// </summary>
        public override string Info
        {
            get
            {
                if (State == ECameraState.Play)
                {
                    if (pClient != null && pClient.IsConnected)
                    {
                        if (Speed <= 1)
                        {
                            if (timeGetInfo.AddSeconds(1) < DateTime.Now)
                            {
                                tmpBuffInfo = GetBufferFill().ToString() + "%";
                                timeGetInfo = DateTime.Now;
                            }

                            return tmpBuffInfo;
                        }
                    }
                }
                else
                {
                    if (State == ECameraState.ConnectionsExceeded)
                        return StaticTexts.text_ConnectionsLimitExceeded;
                    if (pClient != null)
                        return pClient.Info;
                }

                return "";
            }
        }

        public override string TextState
        {
            get
            {
                if (State == ECameraState.ConnectionsExceeded)
                   return StaticTexts.text_ConnectionsLimitExceeded;
                // A client that exists but is disconnected overrides the base text.
                if (pClient != null && !pClient.IsConnected)
                    return StaticTexts.text_disconnected;
                return base.TextState;
            }
            set
            {
                base.TextState = value;
            }
        }

        /// <summary>
        /// Fills the current Day from the reader. Exceptions from FillDay are swallowed,
        /// HideDailyRecordsOnPlayer still runs in finally, and the result is -1 only when there is
        /// no reader and 0 otherwise, even after a failure.
        /// </summary>
        public override int PlayableFillDay(DateTime date, bool onlyCache)
        {
            if (Reader == null)
                return -1;
            Day day = this.CurrentDay;
            try
            {
                Reader.FillDay(date, ref day, onlyCache);
            }
            catch { }
            finally
            {
                HideDailyRecordsOnPlayer(ref day);
            }
            return 0;
        }

        public override double Speed
        {
            get
            {
                return base.Speed;
            }
            set
            {
                // The old speed is read before base.Speed changes. The buffer is cleared only when
                // slowing down from above 1: 4 to 2 clears it, 2 to 8 does not, and 1 to 0.5 does
                // not.
                bool needClearBuffer = false;
                if (Speed > 1)
                    needClearBuffer = value < Speed;

                base.Speed = value;

                if (needClearBuffer)
                    if (pClient != null)
                        pClient.ClearNetBuffer();                

            }
        }
        public override ECameraState State
        {
            get
            {
                // The connection limit is checked first so it wins over the disconnected case.
                if (pClient != null && pClient.IsLimitConnectionsExceeded)
                    return ECameraState.ConnectionsExceeded;
                // The getter has a side effect: reading State while the client is disconnected
                // stops playback unless the base is in ReFill.
                if (pClient != null && !pClient.IsConnected)
                    if (base.State != ECameraState.ReFill)
                        PlayableStop();
                return base.State;
            }
            set
            {
                base.State = value;
            }
        }
        protected override void ResetReader()
        {
            // Does nothing with no client or when the client reports no records.
            if (pClient == null || pClient.NoRecords)
                return;

            base.ResetReader();

            // Old servers are told the new position explicitly, after the base reset.
            if (noGetFullFrame)
                pClient.SendCommandSetTime(this.MinMaxDateTime);
        }
        
        protected override void SetNextSharedItem(bool needFullFrame)
        {
            // Old servers never receive a full-frame request; the override methods below find key
            // frames instead.
            if (noGetFullFrame)
                needFullFrame = false;
            base.SetNextSharedItem(needFullFrame);            
            
        }
        protected override void SetNextFullVideoItem()
        {
            // Newer servers take the base path unchanged.
            if (!noGetFullFrame)
            {
                base.SetNextFullVideoItem();
                return;
            }
            if (Reader == null)
                return;
            IDataItem dataItem = null;
            // cnt is decremented before each read and the loop ends at 0, so at most 50 frames are
            // examined. If none is a full video frame, SharedItem becomes null. If the reader runs
            // dry, the method returns early and SharedItem is left unchanged.
            int cnt = 50;
            lock (this)
            {
                do
                {
                    cnt--;
                    dataItem = Reader.GetNextFrame(DateTime.MinValue);
                    if (dataItem == null)
                        return;  // no frame return
                    if (dataItem.IsVideoFrame && dataItem.IsFullFrame)
                    {
                        break;
                    }
                    dataItem = null;
                } while (cnt > 0);

                SharedItem = dataItem;
            }
        }

        protected override void SetNextFullVideo(DateTime stamp)
        {
            if (!noGetFullFrame)
            {
                base.SetNextFullVideo(stamp);
                return;
            }
            if (Reader == null)
                return;
            IDataItem dataItem = null;
            // Search budget of 100 frames, raised to 500 above speed 10, where more frames pass
            // between key frames.
            int cnt = 100;
            if (Speed > 10)
                cnt = 500;
            lock (this)
            {
                // A frame that is already shared is left in place; the search runs only when
                // SharedItem is empty.
                if (SharedItem == null)
                {
                    do
                    {
                        cnt--;
                        dataItem = Reader.GetNextFrame(DateTime.MinValue);
                        if (dataItem == null)
                            return;  // no frame return
                        // Only a full video frame strictly later than stamp ends the search;
                        // earlier frames are discarded.
                        if (dataItem.IsVideoFrame && dataItem.IsFullFrame)
                            if (dataItem.DataTimeStamp > stamp)
                            {
                                break;
                            }
                        dataItem = null;
                    } while (cnt > 0);

                    SharedItem = dataItem;
                }
            }
        }
        public bool IsConnected
        {
            get
            {
                if (pClient != null)
                    return pClient.IsConnected;
                return false;
            }
        }
        public override bool IsMotion
        {
            get
            {
                // True when timeMotion lies strictly within one second of MinMaxDateTime, e.g.
                // motion at 12:00:00.5 and position 12:00:01 gives true; the MinValue and MaxValue
                // sentinels never count.
                if (timeMotion > DateTime.MinValue && timeMotion < DateTime.MaxValue)
                    if (timeMotion.AddSeconds(-1) < this.MinMaxDateTime)
                        if (timeMotion.AddSeconds(1) > this.MinMaxDateTime)
                            return true;
                return false;
            }
        }
        public override DateTime GetTimeBeginRecord()
        {
            if (pClient != null)
                if (pClient.RecordInfo != null)
                    return pClient.RecordInfo.RecordFrom;
            // MinValue and MaxValue are the open-ended defaults when the client has no record
            // info.
            return DateTime.MinValue;
        }
        public override DateTime  GetTimeEndRecord()
        {
            if (pClient != null)
                if (pClient.RecordInfo != null)
                    return pClient.RecordInfo.RecordTo;
            return DateTime.MaxValue;
        }
        protected override void OnDirectionChanged()
        {
            // The net buffer is dropped before the base handles the direction change, so frames
            // fetched for the old direction are discarded.
            if (pClient != null)
                pClient.ClearNetBuffer();
            base.OnDirectionChanged();
        }

        protected override void OnPlayingForward()
        {
            base.OnPlayingForward();
            if (pClient != null)
            {
                TryConnect();
                if (pClient.IsConnected)
                {
                    pClient.KeepAlive();
                    // The buffer is filled forward only at normal or slower speed.
                    if (Speed <= 1)
                        pClient.FillBufferForward();

                }
            }
        }

        protected override void OnPlayingPause()
        {
            base.OnPlayingPause();
            if (pClient != null)
            {
                TryConnect();
                if (pClient.IsConnected)
                    pClient.KeepAlive();
            }
        }

        protected override void OnPlayingReverse()
        {
            base.OnPlayingReverse();
            if (pClient != null)
            {
                TryConnect();
                if (pClient.IsConnected)
                    pClient.KeepAlive();
            }
        }
        protected override void OnPlaybackStopped()
        {
            base.OnPlaybackStopped();
            if (pClient != null)
            {
                TryConnect();
                if (pClient.IsConnected)
                {
                    // After a reconnect, this waits one second on the calling thread. It then
                    // reinitializes the client at the player's current time and puts the channel
                    // back into the player's Play, Pause or PlayBack state. Nothing is restored if
                    // the limit is exceeded or the records have ended.
                    Thread.Sleep(1000);
                    if(Player != null)
                        if (!pClient.IsLimitConnectionsExceeded)
                            if (!IsEndOfRecords)
                            {
                                pClient.Initialize(Player.CurrentTime, 0, 0, 0);

                                switch (Player.State)
                                {
                                    case ECameraState.Play:
                                        this.PlayablePlay();
                                        break;
                                    case ECameraState.Pause:
                                        this.PlayablePause();
                                        break;
                                    case ECameraState.PlayBack:
                                        base.PlayableBack();
                                        break;
                                }
                            }
                }
            }
        }

        protected override bool ThreadStart()
        {
            if (pClient != null)
            {
                // Connects if needed and refuses to start if the connection still fails; a
                // successful start clears the limit flag.
                if (!pClient.IsConnected)
                    pClient.Connect(false);

                if(!pClient.IsConnected)
                    return false;
                
                pClient.IsLimitConnectionsExceeded = false;
            }
            // In AVI export mode the base thread start is skipped and success is returned.
            if (AviExport)
                return true;
            return base.ThreadStart();
        }
        public override void Release()
        {
            // The server is told to close before the base releases, and the client itself is
            // released last.
            if (pClient != null)
                if (pClient.IsConnected)
                    pClient.SendCommandClose();
            base.Release();
            if (pClient != null)
                ((IReader)pClient).Release();
        }
    }
}
