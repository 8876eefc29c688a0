/*
 * Runs one client connection of the playback server over TCP. The constructor links the session to
 * its IRecivePlayback handler and starts a background thread that reads frames and passes them on.
 * A frame is a start marker, a 4-byte length, a control byte saying whether the payload is raw
 * data or an XML or JSON command, the payload and, when sent from here, an end marker. Incoming
 * commands go to the handler's NewCommand and raw data to NewSourceData, while the handler answers
 * through SendCommand and SendSourceData. The listener pings the client after a second of silence
 * and closes the socket once the work flag is cleared or the client disconnects.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Seldelor.Utilities.Serializers;
using Quasaren.Common;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Net.PlaybackServer.PlaybackServer_Common.Command;
using Quasaren.Net.PlaybackServer.PlaybackServer_Common.Interface;

namespace Quasaren.Net.PlaybackServer.PlaybackServer_Common
{
    public partial class PlaybackSession : IPlaybackSession, IComparable
    {
        TcpClient _client = null;
        NetworkStream networkStream = null;
        IRecivePlayback _reciveElement = null;
        /// <summary>
        /// Updated after every frame the listener reads, whatever its handling returned; the
        /// listener measures silence from it to decide when to ping.
        /// </summary>
        DateTime lastRecivingFrameStamp;
        DateTime lastSendFrameStamp;
        DateTime connectionStamp;
        /// <summary>
        /// Both start as XML; the constructor switches them to its serializationMethod argument,
        /// and incoming command frames can switch them again.
        /// </summary>
        CalviMexSerializer serializer = new CalviMexSerializer(SerializationMethod.Xml);
        CalviMexSerializer deserializer = new CalviMexSerializer(SerializationMethod.Xml);

        BinaryReader br;
        BinaryWriter bw;
        /// <summary>
        /// Stays false until an incoming command deserializes; until then each command frame's
        /// control byte resets the format.
        /// </summary>
        bool firstCommand;
        [NonSerialized]
        Thread thrListen;
        [NonSerialized]
        bool work = false;
        /// <summary>
        /// Set when the object is built; IsDead measures from it the 5 seconds a client has to log
        /// in.
        /// </summary>
        private DateTime timeCreate = DateTime.Now;
        private long sendTotal = 0;
        private long recieveTotal = 0;
        private int headerPos = 0;

        public PlaybackSession(TcpClient client, IRecivePlayback reciveElement, SerializationMethod serializationMethod = SerializationMethod.JsonNew)
        {
            _client = client;
            _reciveElement = reciveElement;
            // SetSession runs before networkStream is assigned, so a send made from inside it
            // returns false.
            _reciveElement.SetSession(this);


            lastRecivingFrameStamp = DateTime.Now;
            connectionStamp = DateTime.Now;
            networkStream = _client.GetStream();
            // Once a header is found, the blocking reads of length, control byte and payload give
            // up after 5 s with an exception that the listener loop swallows.
            networkStream.WriteTimeout = 5000;
            networkStream.ReadTimeout = 5000;
            SetSerializationType(serializationMethod);

            RunListen();
        }

        public string ClientType => "QUASAREN";

        public SerializationMethod SerializationType => serializer.Method;

        /// <summary>
        /// Обрубание прослушки канала
        /// </summary>
        void CleanListen()
        {
            try
            {
                if (thrListen != null)
                {
                    // Clearing work first lets the loop leave on its own; Join waits up to 500 ms
                    // before Abort is tried, and any exception is ignored.
                    work = false;
                    if (!thrListen.Join(500))
                        thrListen.Abort();
                    thrListen = null;
                }
            }
            catch
            {
            }
        }

        void CloseConnection()
        {
            try
            {
                // The null-conditional calls let this run again after an earlier close, since both
                // the end of Listen and CloseSession call it.
                _client?.Close();
                _client = null;
                networkStream?.Close();
                networkStream = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Запуск слушателя
        /// </summary>
        void RunListen()
        {
            // обрубаем тред прослушки Id, если есть
            CleanListen();

            // новый экземпляр тред прослушки
            ThreadStart threadStart = new System.Threading.ThreadStart(this.Listen);
            thrListen = new System.Threading.Thread(threadStart);
            // A background thread does not keep the process alive when it exits.
            thrListen.IsBackground = true;
            thrListen.Name = "QuasarenPlaybackSession: ->Listen()";
            thrListen.Start();
        }

        /// <summary>
        /// Consumes bytes only while data is already buffered; returns false without blocking when
        /// the buffer empties before the full header, and a partial match is kept for the next call.
        /// </summary>
        public bool GoToCalsavexHeader()
        {
            // Example: with 4 header bytes matched by the previous call, posHeader starts at 4 and
            // the next byte is compared with NOVUSHEADER[4].
            int posHeader = headerPos;
            byte[] headerByte = new byte[1];

            while (networkStream.CanRead && networkStream.DataAvailable)
            {
                byte b = br.ReadByte();
                recieveTotal++;
                if (ConstInfo.NOVUSHEADER[posHeader] == b)
                {
                    posHeader++;
                    if (posHeader == ConstInfo.NOVUSHEADER.Length)
                    {//заголовок найден
                        headerPos = 0;
                        return true;
                    }
                }
                else
                {
                    posHeader = 0;
                }
            }
            headerPos = posHeader;
            return false; //заголовок не найден
        }
  

        public int ReadLenght()
        {
            int lenght = -1;
            byte[] lastByte = br.ReadBytes(4);
            recieveTotal += 4;

            object oLenght = null;

            // The 4 bytes are converted by Common.Serialize.BytesToType; the result stays -1
            // unless the conversion yields an int, and ReadFrame rejects -1.
            oLenght = Common.Serialize.BytesToType(lastByte, lenght.GetType());
            if (oLenght is int)
            {
                lenght = (Int32)oLenght;
            }

            return lenght;
        }

        public byte ReadControlByte()
        {
            recieveTotal++;
            return br.ReadByte();
        }


        public byte[] ReadDataBytes(int lenght)
        {
            // Blocks until lenght bytes arrive, returns a shorter array if the stream ends, or
            // throws when the 5 s read timeout passes.
            byte[] frame = br.ReadBytes(lenght);
            recieveTotal += lenght;
            return frame;
        }


        PlaybackData ReadFrame()
        {
            if (networkStream.CanRead & _client.Connected)
            {
                if (!GoToCalsavexHeader())
                {
                    return null;
                }

                // Lengths outside 0..1048576 (1 MiB) return null; the header is already consumed,
                // so the bytes that follow are searched for the next header like any others.
                int lenghtFrame = ReadLenght(); if (lenghtFrame < 0 || lenghtFrame > 1048576) return null;
                byte cb = ReadControlByte();

                // No end marker is read here; any bytes left after the payload are skipped by the
                // next header search.
                byte[] frame = ReadDataBytes(lenghtFrame);

                PlaybackData data = new PlaybackData();
                data.ControlByte = cb;
                data.Data = frame;

                return data;
            }
            else return null;
        }

        public bool NewPlayBackData(PlaybackData data)
        {
            // Returns true only for raw data and for a command the handler accepted; null, unknown
            // and unreadable frames return false, and Listen ignores the result.
            switch (data.ControlByte)
            {
                case PlaybackData.PlaybackHeaderControlBytes.Null://null code
                    return false;
                case PlaybackData.PlaybackHeaderControlBytes.Data://video data
                    _reciveElement.NewSourceData(data.Data);
                    return true;
                case PlaybackData.PlaybackHeaderControlBytes.Xml:
                case PlaybackData.PlaybackHeaderControlBytes.Json:
                    try
                    {
                        // The client's first command picks the format: an Xml control byte sets
                        // both serializers to Xml and a Json one to JsonNew, and this repeats for
                        // every command frame until one deserializes.
                        if (!firstCommand)
                            SerializationCode = data.ControlByte;
                        if (data.Data != null)
                        {
                            using (MemoryStream ms = new MemoryStream(data.Data))
                            {
                                // Once firstCommand is set the control byte no longer changes the
                                // format, so a frame in the other format fails here and returns
                                // false.
                                Command.Command cmd = deserializer.Deserialize<Command.Command>(ms, false);
                                if (cmd != null)
                                {
                                    firstCommand = true;
                                    return _reciveElement.NewCommand(cmd);
                                }
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (Exception) { }//всегда возможна потеря первого пакета
                    return false;
                default://неизвесный handler, default
                    {
                        return false;
                    }
            }
        }

        public void SendCommandPing()
        {
            // Sent as a Question with no value; Listen calls it after a second without incoming
            // frames.
            Command.Command cmd = new Command.Command();
            cmd.Parameter = CommandParameters.Ping;
            cmd.CommandType = CommandType.Question;
            cmd.ParameterValue = null;

            SendCommand(cmd);
        }

        private void Listen()
        {
            work = true;
            br = new BinaryReader(networkStream);
            // If the connection is already gone, the thread ends here without calling
            // NewConnection or CloseConnection.
            if (networkStream.CanRead & _client.Connected)
            {
                _reciveElement.NewConnection();
            }
            else
                return;

            DateTime sendPing = DateTime.Now;

            while (work)
            {
                try
                {
                    if (!(networkStream.CanRead & _client.Connected))
                        break;

                    PlaybackData data = ReadFrame();

                    if (data != null)
                    {
                        NewPlayBackData(data);
                        lastRecivingFrameStamp = DateTime.Now;
                    }
                    else
                    {
                        // Ping pacing: with the last frame at 10.0 s, nothing is sent before 11.0
                        // s; then a ping goes out at most once per second until a frame arrives.
                        if (lastRecivingFrameStamp.AddSeconds(1) < DateTime.Now)
                        {
                            if (sendPing.AddSeconds(1) < DateTime.Now)
                            {
                                sendPing = DateTime.Now;
                                SendCommandPing();
                            }
                        }
                        // The 5 ms sleep keeps the non-blocking header search from spinning.
                        Thread.Sleep(5);
                    }
                }
                catch (Exception)
                {
                    // Any read or dispatch exception, a read timeout included, is swallowed and
                    // the loop retries after 100 ms; the loop ends only when work is cleared or
                    // the client disconnects.
                    Thread.Sleep(100);
                }
            }

            // Runs whether the loop ended by Stop, by a failed SendCommand clearing work, or by
            // disconnection.
            Task.Run(() => CloseConnection()); //network close exception fix
        }

        #region IServerSession Members
        public DateTime LastRecivingFrame
        {
            get { return lastRecivingFrameStamp; }
        }
        public DateTime LastSendFrameStamp
        {
            get { return lastSendFrameStamp; }
        }

        public bool IsDead
        {
            get
            {
                if (_client == null) return true;
                if (!_client.Connected) return true;
                // A client that has not logged in within 5 s of creation counts as dead, and
                // SendCommand then refuses to send to it.
                if (timeCreate.AddSeconds(5) < DateTime.Now && !IsLogged)
                    return true;
                return false;
            }
        }

        public DateTime ConnectionStamp
        {
            get { return connectionStamp; }
        }

        public void CloseSession()
        {
            // The listener is stopped before the socket and stream are closed, then the handler is
            // disposed and dropped; after that Login, IsLogged and the other delegating properties
            // return their defaults.
            work = false;
            CleanListen();
            CloseConnection();
            try
            {
                _reciveElement?.Dispose();
            }
            catch
            {
            }
            _reciveElement = null;
        }

        public void AsyncCloseSession()
        {
            // BeginInvoke runs CloseSession on another thread so the caller does not wait up to
            // 500 ms for the listener join.
            new Action(this.CloseSession).BeginInvoke(null, null);
        }

        public TcpClient TcpClient
        {
            get { return _client; }
        }

        public long SendTotal
        {
            get
            {
                return sendTotal;
            }
        }

        public long ReciveTotal
        {
            get
            {
                return recieveTotal;
            }
        }

        byte SerializationCode
        {
            get
            {
                // Maps the current format to the control byte written in each command frame; any
                // method other than JsonNew maps to Xml.
                if (SerializationType == SerializationMethod.JsonNew)
                    return PlaybackData.PlaybackHeaderControlBytes.Json;
                return PlaybackData.PlaybackHeaderControlBytes.Xml;
            }
            set
            {
                // Control bytes other than Xml and Json leave the format unchanged.
                if (value == PlaybackData.PlaybackHeaderControlBytes.Xml)
                    SetSerializationType(SerializationMethod.Xml);
                else if (value == PlaybackData.PlaybackHeaderControlBytes.Json)
                    SetSerializationType(SerializationMethod.JsonNew);
            }
        }

        public void Stop()
        {
            // The listener then closes the connection at the end of Listen; the handler is not
            // disposed.
            work = false;//let it close the channel
        }

        public bool Start()
        {
            return false;// already connected
        }

        public bool SendCommand(Command.Command cmd)
        {
            if (networkStream == null) return false;
            // Locking the stream makes writers wait for each other, so frames from SendCommand and
            // SendSourceData do not interleave.
            lock (networkStream) //многопоточность
            {
                if (!networkStream.CanWrite)
                    return false;
                if (IsDead)
                    return false;
                if (cmd == null)
                    return false;

                try
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        ms.Write(ConstInfo.NOVUSHEADER, 0, ConstInfo.NOVUSHEADER.Length);
                        // A zero length is reserved here and overwritten once the payload size is
                        // known, so the whole frame goes out in one WriteTo.
                        ms.Write(Common.Serialize.RawSerialize(0), 0, 4);
                        ms.WriteByte(SerializationCode);

                        long positionBeforeSerialization = ms.Length;
                        serializer.Serialize(ms, cmd);
                        ms.Write(ConstInfo.NOVUSEND, 0, ConstInfo.NOVUSEND.Length);
                        // dLen counts the serialized command plus the 8-byte end marker, since
                        // both are written before it is measured; e.g. a 200-byte command gives
                        // dLen 208 and a frame of 10+4+1+200+8 = 223 bytes.
                        int dLen = (int)(ms.Length - positionBeforeSerialization);

                        //writing length
                        ms.Position = ConstInfo.NOVUSHEADER.Length;
                        ms.Write(Common.Serialize.RawSerialize(dLen), 0, 4);

                        ms.WriteTo(networkStream);
                        networkStream.Flush();

                        sendTotal += ms.Length;
                        lastSendFrameStamp = DateTime.Now;
                        return true;
                    }
                }
                catch
                {
                    // A failed send clears work, so the listener leaves its loop and closes the
                    // connection.
                    work = false;
                    return false;
                }
            }
        }

        public bool SendSourceData(byte[] data)
        {
            if (networkStream == null) return false;

            lock (networkStream) //многопоточность
            {
                if (!networkStream.CanWrite)
                    return false;

                // Null data goes out as a frame with length 0.
                if (data == null)
                    data = new byte[0];

                // Unlike SendCommand, this length excludes the end marker, IsDead is not checked,
                // and a write exception reaches the caller.
                int lenght = data.Length;
                byte[] lenghtByte = Common.Serialize.RawSerialize(lenght); //4 byte

                networkStream.Write(ConstInfo.NOVUSHEADER, 0, ConstInfo.NOVUSHEADER.Length);
                sendTotal += ConstInfo.NOVUSHEADER.Length;
                networkStream.Write(lenghtByte, 0, lenghtByte.Length);
                sendTotal += lenghtByte.Length;
                networkStream.WriteByte(PlaybackData.PlaybackHeaderControlBytes.Data);
                sendTotal++;
                // offset, lenght
                networkStream.Write(data, 0, data.Length);
                sendTotal += data.Length;
                networkStream.Write(ConstInfo.NOVUSEND, 0, ConstInfo.NOVUSEND.Length);
                sendTotal += ConstInfo.NOVUSEND.Length;

                networkStream.Flush();
                lastSendFrameStamp = DateTime.Now;

                // Counts raw data frames only; commands are not included.
                FramesSent++;
                
                return true;
            }
        }

        // The playback link carries commands and recorded frames only: the live updates that a
        // server pushes to its other sessions have no place in it.
        public void SendEvent(Quasaren.Common.Structs.CurrentLog log) { }
        public void SendPosUpdate() { }
        public void SendActionCountersListUpdate(object o) { }
        public void SendPosTextUpdate(object o) { }
        public void SendAnalyticsUpdate(object o) { }
        public void SendThermalUpdate(object o) { }
        public void SendActionCountersValueUpdate(object o) { }
        public void SendIOStateChange(Quasaren.Common.Base.DIO.DIO io) { }

        #endregion

        #region IPlaybackSession Members

        public string Login
        {
            get
            {
                if (_reciveElement != null)
                {
                    return _reciveElement.Login;
                }
                return "";
            }
        }

        public bool IsLogged
        {
            get
            {
                if (_reciveElement != null)
                {
                    return _reciveElement.IsLogged;
                }
                return false;
            }
        }

        public DateTime LastSetStartStamp
        {
            get
            {
                if (_reciveElement != null)
                {
                    return _reciveElement.LastSetStartStamp;
                }
                return DateTime.MinValue;
            }
        }

        public string Path
        {
            get
            {
                if (_reciveElement != null)
                {
                    return _reciveElement.SelectPath;
                }
                return "";
            }
        }
        #endregion

        public User User
        {
            get
            {
                if (_reciveElement != null)
                    return _reciveElement.User;
                return null;
            }
        }

        public ICamera Camera=>_reciveElement?.LiveStream;

        public int FramesSent { get; private set; }

        /// <summary>
        /// Higher group priority sorts first, because the other user's priority is compared with
        /// this one's; e.g. priorities 5 and 2 put the 5 session first. Equal priorities, or a
        /// missing user on either side, fall back to connection time, earliest first, and anything
        /// that is not a PlaybackSession compares as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as PlaybackSession;
            if (other != null)
            {
                if (other.User != null)
                    if (User != null)
                        if (User.OwnerGroup.Priority != other.User.OwnerGroup.Priority)
                            return other.User.OwnerGroup.Priority.CompareTo(User.OwnerGroup.Priority);
                return ConnectionStamp.CompareTo(other.ConnectionStamp);
            }
            return 0;
        }

        /// <summary>
        /// обрабатывает исключения
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string res;
            try
            {
                // RemoteEndPoint can throw once the socket is closed; any exception yields the
                // fixed text instead.
                res = $"PlaybackSession ip={TcpClient?.Client?.RemoteEndPoint}, {User}, {ConnectionStamp}, {IsDead}";
            }
            catch (Exception)
            {
                res = "null ref excep";
            }
            return res;
        }

        private void SetSerializationType(SerializationMethod method)
        {
            // The reader and writer are always given the same method.
            serializer.Method = method;
            deserializer.Method = method;
        }
    }
}
