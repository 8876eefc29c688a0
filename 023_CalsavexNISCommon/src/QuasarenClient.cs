/*
 * Adapts the DradeRa client to a QUASAREN object. Overrides of the base client's callbacks
 * translate streams, inputs/outputs, events and counters into DevicesInfo, DevState,
 * TransportEvent and Counter values and hand them to the parent given to the constructor.
 * StreamsStates holds the last stream info per QUASARENId, so only changed streams reach the
 * parent, and it is cleared whenever a session starts or ends. Channel additions and removals set
 * listModified while UpdateStreams runs; UpdateStreams then sends the whole list of main streams.
 */
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common;
using DorteZa.Command;
using Quasaren.Common.Structs;
using Logs.Enum;
using Logs;
using Quasaren.Common.Base;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common;
using Quasaren.Common.Net;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Devices.DradeRa;
using Calsavex.NIS.Common.Counters;
using Utilities;
using Utilities.Tools.Logs;
using Utilities.Enums;
using Quasaren.Common.Base.DIO;
using Quasaren.Common.Base.Events.Device;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Client side of the link to the video management server; it forwards the server's streams,
    /// inputs/outputs, events and counters to the owning QUASAREN object.
    /// </summary>
    public class QuasarenClient : DradeRaClient
    {
        /// <summary>
        /// Runs once, before the first client is created or any static member is used, and switches
        /// the shared Quasaren runtime into virtual mode.
        /// </summary>
        static QuasarenClient()
        {
           
            Quasaren.Common.Root.ModeRun = Quasaren.Common.Enums.ApplicationMode.VIRTUAL;

        }

        private QUASAREN nis;

        /// <summary>
        /// The parent must be stored before UpdateStreams runs, since that method logs and reports
        /// through it. StreamsStates already exists here because field initializers run before the
        /// constructor body.
        /// </summary>
        public QuasarenClient(QUASAREN parent)
        {
            nis = parent;

            UpdateStreams();
        }

        /// <summary>
        /// Last stream info seen per QUASARENId; UpdateStream compares against it so the parent only
        /// gets changed streams. It is emptied on every connect and disconnect so a new session
        /// starts with a full resend.
        /// </summary>
        Dictionary<int, Quasaren.Common.Net.ServerStreamInfo> StreamsStates = new Dictionary<int, ServerStreamInfo>();
        /// <summary>
        /// Base handling runs first, so Info holds the received data before it is copied to the
        /// parent.
        /// </summary>
        protected override void ReceiveServerInfo(Command cmd)
        {
            base.ReceiveServerInfo(cmd);
            nis.ServerInfo = Info;
        }
        /// <summary>
        /// Every channel is a QuasarenCamera, which UpdateStream relies on when it casts the
        /// stream.
        /// </summary>
        protected override QuasarenStream CreateChannel(int i)
        {
            return new QuasarenCamera(this, i);
        }

        /// <summary>
        /// Both a lost connection and an ordinary disconnect let the base client handle the event
        /// first, then reset the stream cache and tell the parent.
        /// </summary>
        protected override void OnConnectionLost(DeviceIPEventArgs e)
        {
            base.OnConnectionLost(e);
            StreamsStates.Clear();
            nis.Disconnected();
        }


        protected override void OnDisconnected(DeviceEventArgs e)
        {
            base.OnDisconnected(e);
            StreamsStates.Clear();
            nis.Disconnected();
        }
        protected override void OnConnected(DeviceEventArgs e)
        {
            // The cache is emptied before the base connect logic runs, so nothing stored in an
            // earlier session is left by then.
            StreamsStates.Clear();
            base.OnConnected(e);
        }

        protected override void OnWork()
        {
            base.OnWork();
        }
        /// <summary>
        /// Set by ChannelAdd and ChannelRemove; UpdateStreams resets it before calling the base so
        /// only changes from the current pass count.
        /// </summary>
        bool listModified;
        protected override void UpdateStreams()
        {
            DiagnosticLogTools.Instance.AddLog(LogSectionType.CommonIS, LogsType.DiagnosticTorlaren, "Update Streams - Start" + nis.Name);
            listModified = false;
            base.UpdateStreams();
            // The list is rebuilt and sent only when a channel was added or removed during this
            // pass; otherwise nothing is sent from here.
            if (listModified)
            {
                DevicesInfoList list = new DevicesInfoList();
                list.list = new List<DevicesInfo>();

                foreach (Quasaren.Common.Net.ServerStreamInfo ssi in StreamListFromServer.StreamsInfo)
                {
                    // Only entries whose Path equals PathMain are sent; a stream whose Path
                    // differs from its PathMain is left out of the list.
                    if (ssi.PathMain == ssi.Path) 
                    {
                        DevicesInfo dinf = TranslateStreamInfo(ssi);
                        list.list.Add(dinf);
                    }
                }

                // Application objects are saved before the parent receives the new list.
                AppObjects.Instance.Save();
               
                nis.GotChannelList(list);
            }
            DiagnosticLogTools.Instance.AddLog(LogSectionType.CommonIS, LogsType.DiagnosticTorlaren, "Update Streams - End" + nis.Name);

        }
        protected override void UpdateIOList()
        {
            DiagnosticLogTools.Instance.AddSeparator(LogSectionType.CommonIS, LogsType.DiagnosticTorlaren, 70);
            DiagnosticLogTools.Instance.AddLog(LogSectionType.CommonIS,LogsType.DiagnosticTorlaren,"Input/Output - Update Start " + nis.Name);

            base.UpdateIOList();
            DiagnosticLogTools.Instance.AddLog(LogSectionType.CommonIS, LogsType.DiagnosticTorlaren, "Input/Output - update in QUASAREN Client - updated: " + nis.Name);

            // When no IO list has been received, the parent is not notified. Otherwise every entry
            // is translated and the complete list is sent in one call.
            if (RecivedServerIOList != null)
            {
                DevicesInfoList list = new DevicesInfoList();
                list.list = new List<DevicesInfo>();

                foreach (Quasaren.Common.Net.ServerIOInfo ssi in RecivedServerIOList.ListIOInfo)
                {
                  
                    DevicesInfo dinf = TranslateIOInfo(ssi);
                    list.list.Add(dinf);

                }
                nis.GotIOList(list);
                DiagnosticLogTools.Instance.AddLog(LogSectionType.CommonIS, LogsType.DiagnosticTorlaren, "Input/Output - update in TORLAREN - updated: " + nis.Name);

            }

        }


        /// <summary>
        /// Decides whether the parent needs an update by comparing the incoming info with the last
        /// one stored for the same QUASARENId. For example, a stream stored with State Alive that
        /// now arrives with another state sets needSave, and the parent gets a DevicesInfo with
        /// Connected false. A stream seen for the first time is always sent; Old is then the
        /// incoming info itself, so the comparisons alone would find no change.
        /// </summary>
        protected override void UpdateStream(QuasarenStream stream, ServerStreamInfo info)
        {
            bool needSave = false;

            if (!StreamsStates.ContainsKey(info.QUASARENId))
            {
                StreamsStates[info.QUASARENId] = info;
                needSave = true;
            }

            var Old = StreamsStates[info.QUASARENId];
            // Assumes every stream is an QuasarenCamera, which CreateChannel guarantees; any other type
            // would cause a null reference below.
            QuasarenCamera chn = stream as QuasarenCamera;

            // Only these five fields trigger an update. Changes in other fields, such as
            // VideoEnable or PathDivision, are stored but reach the parent only together with a
            // later change to one of these.
            needSave |= Old.Description != info.Description;
            needSave |= Old.Path != info.Path;
            needSave |= Old.State != info.State;
            needSave |= Old.IsMotion != info.IsMotion;
            needSave |= Old.IsRecording != info.IsRecording;


            // The comparisons are made before the base update, and the stored info is replaced
            // only afterwards, so Old still holds the previous values above.
            base.UpdateStream(stream, info);

            if (info.IsMotion) 
            {
                // The motion timestamp is refreshed on every update that reports motion, whether
                // or not anything else changed.
                chn.Stats.TimeStampLastMotion = DateTime.Now;
            }

            chn.State = info.State;

            StreamsStates[info.QUASARENId] = info;

          

            if (needSave)
            {
                DevicesInfo dinf = TranslateStreamInfo(info);
                nis.UpdateItem(dinf);

                DiagnosticLogTools.Instance.AddLog(LogSectionType.CommonIS, LogsType.DiagnosticTorlaren, "Stream - updated and save" + nis.Name);
            }

        }
        /// <summary>
        /// Connected is true only when the camera state is Alive.
        /// </summary>
        private DevicesInfo TranslateStreamInfo(ServerStreamInfo ssi)
        {
            return new DevicesInfo
            {
                Type = DevType.stream,
                Path = ssi.Path,
                Description = ssi.Description,
                Connected = (ssi.State == ECameraState.Alive),
                QUASARENId = ssi.QUASARENId,
                VideoEnable = ssi.VideoEnable,
                AudioEnable = ssi.AudioEnable,
                OtherEnable = ssi.OtherEnable,
                OwnerQUASARENId = ssi.OwnerQUASARENId,
                IsMotion = ssi.IsMotion,
                IsRecording = ssi.IsRecording,
                IsPTZ = ssi.IsPtzOn,
                PathMain = ssi.PathMain,
                IsFishEye = ssi.IsFisheye,                
                  PathDivision =ssi.PathDivision,              
            };
        }

        /// <summary>
        /// Inputs and outputs are always reported as connected. For an output, AdditionalNb is its
        /// index among this client's outputs, found by path, and OnState carries its value. For an
        /// input, AdditionalNb is the server's Id.
        /// </summary>
        private DevicesInfo TranslateIOInfo(Quasaren.Common.Net.ServerIOInfo io)
        {
            DevicesInfo dinf = new DevicesInfo();

            dinf.Type = io.Type == Quasaren.Common.Base.DIO.DIOType.Input ? DevType.input : DevType.output;
            dinf.Path = io.Path;
            dinf.QUASARENId = io.QUASARENId;
            dinf.OwnerQUASARENId = io.OwnerQUASARENId;
            dinf.Description = io.Description;
            dinf.Connected = true;
            if (io.Type == DIOType.Output)
            {
                dinf.AdditionalNb = GetOutputId(io.Path);
                dinf.OnState = io.Value;
            }
            else
            {
                dinf.AdditionalNb = io.Id;
            }

            return dinf;

        }

        /// <summary>
        /// A linear search by RemotePath that returns -1 when no output matches. Every entry in
        /// DIO.Outputs is cast to RemoteDO, so the list must hold only that type.
        /// </summary>
        private int GetOutputId(string path)
        {
            for (int i = 0; i < DIO.Outputs.Count; i++)
            {
                if (((RemoteDO)DIO.Outputs[i]).RemotePath == path)
                {
                    return i;
                }
            }

            return -1;

        }


        /// <summary>
        /// Copies the log field by field, with Type sent as the text that the enum's ToString
        /// produces rather than as a number.
        /// </summary>
        private TransportEvent TranslateEvent(CurrentLog log)
        {
            return new TransportEvent
            {
                Address=log.Address,
                ChanelNb=log.ChanelNb,
                ChannelId=log.ChannelId,
                ChannelName=log.ChannelName,
                Confirmed=log.Confirmed,
                ConfirmedBy=log.ConfirmedBy,
                ConfirmedDate=log.ConfirmedDate,
                ConfirmedNote=log.ConfirmedNote,
                Date=log.Date,
                DeviceName=log.DeviceName,
                DevId=log.DevId,
                Id=log.Id,
                Name=log.Name,
                Recording=log.Recording,
                SPriority=log.SPriority,
                Type=log.Type.ToString(),
                UserName=log.UserName,
                
            };

           
        }
        public override void ChannelAdd(IChannel chn)
        {
            base.ChannelAdd(chn);
            listModified = true;
        }
        /// <summary>
        /// The flag is set before the base call, so it is set even when the removal returns false.
        /// </summary>
        public override bool ChannelRemove(IChannel chn)
        {
            listModified = true;
            return base.ChannelRemove(chn);
        }

        /// <summary>
        /// Every change is reported with MyState on; the boolean value becomes 1 or 0, and the path
        /// identifies the point for the parent.
        /// </summary>
        protected override void GotRemoteInputStateChange(DIO io)
        {
            base.GotRemoteInputStateChange(io);
          
            DevState ds = new DevState();
            ds.Type = io.IOType == DIOType.Input ? DevType.input : DevType.output;
            ds.MyState = Calsavex.NIS.Common.State.on;
            ds.Value = io.Value == true ? 1 : 0;
            ds.Path = io.Path;

            nis.GotIOStateChange(ds);
        }

        /// <summary>
        /// For log type 2004, the stored info of the channel named by ChannelId, if one is stored,
        /// is flagged in place with IsMotion. Every event of any type is then forwarded to the
        /// parent.
        /// </summary>
        protected override void OnEventReceived(TransportLog tl)
        {
            base.OnEventReceived(tl);

            if ((int)tl.Log.Type == 2004)
            {//MOTION
                if (StreamsStates.ContainsKey(tl.Log.ChannelId))
                {
                    StreamsStates[tl.Log.ChannelId].IsMotion = true;
                }
            }

            TransportEvent te = TranslateEvent(tl.Log);

            nis.GotEvent(te);

        }


        /// <summary>
        /// Sends a COUNTER_LIST question with null as the second argument; replies carrying that
        /// parameter are the ones ReciveActionCountersList accepts.
        /// </summary>
        internal void SendCounterListRequest()
        {
           varDradeRa.session.SendCommand(Command.CreateQuestion(CommandParameters.COUNTER_LIST), null);
        }

        /// <summary>
        /// Commands with any other parameter, or whose value isn't an ActionCountersListPackage,
        /// are ignored. Otherwise each action counter becomes a Counter with its id, name and
        /// value, and the whole list goes to the parent in one call, even when it is empty.
        /// </summary>
        protected override void ReciveActionCountersList(Command cmd)
        {
            if (cmd.Parameter != CommandParameters.COUNTER_LIST) return;
            Quasaren.InputOutputCommon.Counters.ActionCountersListPackage package = cmd.ParameterValue as Quasaren.InputOutputCommon.Counters.ActionCountersListPackage;
            if (package != null)
            {
                List<Quasaren.InputOutputCommon.Counters.ActionCounter> counters = package.ActionCounters.List;
                List<Counter> counteslst = new List<Counter>();
                foreach (Quasaren.InputOutputCommon.Counters.ActionCounter actionCounter in counters)
                {
                    Counter counter = new Counter(actionCounter.QuasarenId, actionCounter.Name, actionCounter.CounterValue);
                    counteslst.Add(counter);
                }
                nis.CounterListUpdate(counteslst);                
            }
        }

        /// <summary>
        /// Handles a single counter value with the same filtering, passing one Counter to the
        /// parent.
        /// </summary>
        protected override void ReciveActionCountersValue(Command cmd)
        {
            if (cmd.Parameter != CommandParameters.COUNTER_VALUE) return;
            Quasaren.InputOutputCommon.Counters.ActionCounterValuePackage package = cmd.ParameterValue as Quasaren.InputOutputCommon.Counters.ActionCounterValuePackage;
            if (package != null)
            {
                Counter counter = new Counter(package.quasarenId, package.name, package.counterValue);
                nis.CounterValueUpdate(counter);
            }
        }
    }

    /// <summary>
    /// The channel type created for every stream of a QuasarenClient.
    /// </summary>
    public class QuasarenCamera : QuasarenStreamOnClient
    {
        public QuasarenCamera(QuasarenClient owner, int id) : base(owner, id)
        {

        }

        /// <summary>
        /// Live playback is reported as successful without starting anything on this side.
        /// </summary>
        protected override ReturnCode DoPlayLive()
        {
            return ReturnCode.Success;
        }
    }

}
