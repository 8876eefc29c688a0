/*
 * Lets a device act as a server whose channels can be added at runtime up to a fixed cap, and
 * turns detection log entries into event frames. Both constructors start the device in
 * server-dynamic mode, and the list constructor also registers each given channel. AddStream wraps
 * the requested name in a ServerStreamInfo path and passes it to AddNewStream while the camera
 * count stays under the cap. When a hardware or communication detection log arrives,
 * OnEventToStream appends a matching frame to that stream's data buffer.
 */
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Net;
using Quasaren.Common.Static;
using Quasaren.Common.Structs;
using System;
using System.Collections.Generic;

namespace Quasaren.Devices.DradeRa
{
    [Serializable]
    public class DradeRaServer : DradeRa, IDynamicStreams 
    {

        public DradeRaServer()
            : base(null, DeviceType.DradeRaBase)
        {
            // Set after the base constructor runs, so every instance starts in server-dynamic
            // mode, including one built through the list constructor, which chains to this one.
            StreamMode = DeviceStreamMode.ServerDynamic;
        }

        public DradeRaServer(List<IChannel> streams)
            : this()
        {
            // Each element is cast to QuasarenStream; an IChannel of any other type throws
            // InvalidCastException.
            foreach (QuasarenStream s in streams)
            {
                ChannelAdd(s);
            }
        }

        public override IDradeRa ConvertToServer()
        {
            // The instance is already a server, so it returns itself rather than building a new
            // one.
            return this;
        }

        protected override void OnEventToStream(QuasarenStream stream, TransportLog tl)
        {
            // Only the two detection log types produce frames, and only when the log name contains
            // the expected text; anything else adds nothing to the buffer.
            switch (tl.Log.Type)
            {
                case LogType.HardwareDetection:
                    if (tl.Log.Name.Contains(StaticTexts.text_motionDetection))
                    {
                        // it's a motion detection event
                        DataEventMotion eventMotion = new DataEventMotion();
                        // The header is stamped with local time when the log is handled, and the
                        // payload is the serialized form of a new motion event.
                        HeadFrameEvent headPreRecord = new HeadFrameEvent();
                        headPreRecord.FrameType = FrameType.Motion;
                        headPreRecord.TimeStamp = DateTime.Now;
                        DataEventMotion eventMotionToAdd = new DataEventMotion();
                        DataFrame toAdd = new DataFrame(headPreRecord, eventMotionToAdd.ToArray());
                        stream.DataBuffer.AddFrame(toAdd);
                    }
                    break;

                case LogType.CommunicationDetection:
                    if (tl.Log.Name.Contains(StaticTexts.text_communicateDetection))
                    {
                        HeadFrameEvent headPreRecord2 = new HeadFrameEvent();
                        headPreRecord2.FrameType = FrameType.Audioin;
                        headPreRecord2.TimeStamp = DateTime.Now;
                        // Communication events carry only an Audioin header; the payload is an
                        // empty byte array.
                        DataFrame preRecordingframeToAdd2 = new DataFrame(headPreRecord2, new byte[0]);
                        stream.DataBuffer.AddFrame(preRecordingframeToAdd2);
                    }
                    break;
            }
        }

        #region IDynamicStreams

        public int Count
        {
            get { return Cameras.Count; }
        }

        public int MaxCount
        {
            get { return 1000; }
        }

        public bool AddStream(string name)
        {
            // The cap is checked against Cameras.Count: at 999 cameras one more stream is
            // accepted, and at 1000 the call returns false and adds nothing.
            if (Count < MaxCount)
            {
                ServerStreamInfo info = new ServerStreamInfo();
                info.Path = name;
                AddNewStream(info);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// The explicit interface member forwards to the inherited RemoveStream.
        /// </summary>
        void IDynamicStreams.RemoveStream(ICamera camera)
        {
            RemoveStream(camera);
        }
        #endregion

        public override void InitConfiguration()
        {
            // Type is reassigned before the base configuration runs, so the base sees DradeRaBase.
            Type = DeviceType.DradeRaBase;
            base.InitConfiguration();
        }
    }
}
