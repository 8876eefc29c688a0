using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using ValbeBexStaticProtocol = Calsavex.NIS.Common.Essential.Integrations.AccessControl.Devices.ValbeBex.ValbeBexStaticProtocol;
using ZENRIREN.Core.Commands;
using ZENRIREN.Core.Commands.Card;
using ZENRIREN.Core.Commands.Controller;
using ZENRIREN.Core.Commands.Door;
using ZENRIREN.Core.Commands.Group;
using ZENRIREN.Core.Commands.Input;
using ZENRIREN.Core.Commands.Output;
using ZENRIREN.Core.Commands.Reader;
using ZENRIREN.Core.Communication;
using ZENRIREN.Core.Enums;
using ZENRIREN.Core.Internal;
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;

namespace ZENRIREN.Core.Entities
{
    /// <summary>
    /// Talks to one IP controller over TCP. Every command frame gets one reply frame; a frame the
    /// reply check refuses (an E0 E0 payload) means the controller refused the command, and the
    /// call returns false. While connected, a background loop asks for events, alarms and states
    /// every half second and raises them (states only when they changed). A failed exchange closes
    /// the link and raises ConnectionLost once.
    /// </summary>
    public class ValbeBexManager
    {
        private const int ConnectTimeout = 3000;
        private const int ReplyTimeout = 3000;
        private const int PollInterval = 500;

        private readonly IValbeBexSettableController controller;
        private readonly object sync = new object();
        private TcpClient client;
        private NetworkStream stream;
        private int session;
        private byte[] lastStates;

        public event EventHandler<ValbeBexEventEventArgs> EventRaised;
        public event EventHandler<ValbeBexAlarmEventArgs> AlarmRaised;
        public event EventHandler<ValbeBexStateEventArgs> StateRaised;
        public event EventHandler ConnectionLost;

        public ValbeBexManager(IValbeBexSettableController controller)
        {
            this.controller = controller;
        }

        private int Address { get { return controller.Address; } }

        private int Password { get { return controller.Password; } }

        #region Connection

        /// <summary>
        /// Opens the link to IP:PortNb and reads the controller version; a model other than
        /// ControllerType gives CONTROLLER_TYPE_MISMATCH and the link is closed again.
        /// </summary>
        public PP_RESULT Connect()
        {
            var ipController = controller as IValbeBexSettableControllerIP;
            if (ipController == null)
                return PP_RESULT.ERROR;

            Disconnect();
            var tcp = new TcpClient();
            try
            {
                if (!tcp.ConnectAsync(ipController.IP, ipController.PortNb).Wait(ConnectTimeout))
                {
                    tcp.Close();
                    return PP_RESULT.TCP_CLIENT_CONNECT_ERROR;
                }
            }
            catch (AggregateException)
            {
                tcp.Close();
                return PP_RESULT.TCP_CLIENT_CONNECT_ERROR;
            }

            int mySession;
            lock (sync)
            {
                client = tcp;
                stream = tcp.GetStream();
                stream.ReadTimeout = ReplyTimeout;
                lastStates = null;
                mySession = ++session;
            }

            byte[] version = Send(new GET_CONT_VERSION(Address, true));
            if (version == null)
            {
                Disconnect();
                return PP_RESULT.ERROR;
            }
            if ((int)new ValbeBexControllerVersion(version).ContTypePacket != (int)controller.ControllerType)
            {
                Disconnect();
                return PP_RESULT.CONTROLLER_TYPE_MISMATCH;
            }

            new Thread(() => Poll(mySession)) { IsBackground = true, Name = "ValbeBex " + ipController.IP }.Start();
            return PP_RESULT.OK;
        }

        public bool Disconnect()
        {
            lock (sync)
                Close();
            return true;
        }

        private bool IsConnected(int mySession)
        {
            lock (sync)
                return client != null && session == mySession;
        }

        private void Close()
        {
            stream?.Close();
            client?.Close();
            stream = null;
            client = null;
        }

        private void Poll(int mySession)
        {
            while (IsConnected(mySession))
            {
                Thread.Sleep(PollInterval);
                if (!IsConnected(mySession))
                    return;
                Dispatch(Send(new GET_EVENTS(Address, true, Password)));
                Dispatch(Send(new GET_ALARMS(Address, true, Password)));
                Dispatch(Send(new GET_STATES(Address, true)));
            }
        }

        /// <summary>
        /// Raises the records of an event, alarm or state reply; other replies are ignored.
        /// </summary>
        private void Dispatch(byte[] frame)
        {
            if (frame == null)
                return;

            var data = new ValbeBexResponseData(frame);
            // Records lie between the type byte (index 3) and the trailer 45 0D.
            int end = frame.Length - 2;
            switch ((VALBEBEX_RESPONSE_DATA_TYPE)frame[3])
            {
                case VALBEBEX_RESPONSE_DATA_TYPE.RESPONSE_TYPE_EVENT:
                    for (int i = 4; i + ValbeBexResponseFrameEvent.RecordLength <= end; i += ValbeBexResponseFrameEvent.RecordLength)
                        EventRaised?.Invoke(this, new ValbeBexEventEventArgs(new ValbeBexResponseFrameEvent(data, i)));
                    break;

                case VALBEBEX_RESPONSE_DATA_TYPE.RESPONSE_TYPE_ALARM:
                    for (int i = 4; i + ValbeBexResponseFrameAlarm.RecordLength <= end; i += ValbeBexResponseFrameAlarm.RecordLength)
                        AlarmRaised?.Invoke(this, new ValbeBexAlarmEventArgs(new ValbeBexResponseFrameAlarm(data, i)));
                    break;

                case VALBEBEX_RESPONSE_DATA_TYPE.RESPONSE_TYPE_STATE:
                    if (end - 4 < ControllerElementsState.Length)
                        break;
                    var states = frame.Skip(4).Take(ControllerElementsState.Length).ToArray();
                    if (lastStates != null && states.SequenceEqual(lastStates))
                        break;
                    lastStates = states;
                    StateRaised?.Invoke(this, new ValbeBexStateEventArgs(new ValbeBexResponseFrameState(data)));
                    break;
            }
        }

        /// <summary>
        /// Sends the command and returns the checked reply frame, or null when the controller
        /// refused it or the link is down.
        /// </summary>
        private byte[] Send(VALBEBEX_COMMAND_FRAME_BASE command)
        {
            lock (sync)
            {
                if (client == null)
                    return null;
                try
                {
                    return Exchange(command.Frame);
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                    Close();
                }
            }
            ConnectionLost?.Invoke(this, EventArgs.Empty);
            return null;
        }

        private byte[] Exchange(byte[] frame)
        {
            stream.Write(frame, 0, frame.Length);

            // A reply is A6 F0, its payload size, the payload and 45 0D: size + 5 bytes.
            var reply = new List<byte>();
            var buffer = new byte[256];
            while (reply.Count < 3 || reply.Count < reply[2] + 5)
            {
                int read = stream.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                    throw new IOException("The controller closed the connection.");
                reply.AddRange(buffer.Take(read));
            }

            byte[] response = reply.ToArray();
            byte[] next;
            return ValbeBexStaticProtocol.CheckResponseRead(ref response, out next) ? response : null;
        }

        private bool Run(VALBEBEX_COMMAND_FRAME_BASE command)
        {
            return Send(command) != null;
        }

        /// <summary>
        /// Sends the commands in order and stops at the first one that fails.
        /// </summary>
        private bool Run(IEnumerable<VALBEBEX_COMMAND_FRAME_BASE> commands)
        {
            return commands.All(Run);
        }

        #endregion

        #region Controller

        /// <summary>
        /// Initializes the controller and empties its groups, schedules and cards, which are then
        /// sent again.
        /// </summary>
        public bool InitializeController()
        {
            return Run(InitializeCommands());
        }

        private IEnumerable<VALBEBEX_COMMAND_FRAME_BASE> InitializeCommands()
        {
            yield return new SET_INIT_CONTROLLER(Address, false, Password);
            foreach (MEMORY_FORMAT block in Enum.GetValues(typeof(MEMORY_FORMAT)))
                yield return new SET_FORMAT_MEMORY(Address, block, false, Password);
        }

        public bool SET_Time(DateTime time)
        {
            return Run(new SET_ADJUST_TIME(Address, time, false, Password));
        }

        public bool SETUP(IValbeBexSettableController cont, IEnumerable<IValbeBexSettableDoor> doors, IEnumerable<IValbeBexSettableReader> readers)
        {
            return Run(ControllerCommands(cont, doors, readers));
        }

        private IEnumerable<VALBEBEX_COMMAND_FRAME_BASE> ControllerCommands(IValbeBexSettableController cont, IEnumerable<IValbeBexSettableDoor> doors, IEnumerable<IValbeBexSettableReader> readers)
        {
            yield return new SET_TYPE_CONTROLLER(Address, cont, false, Password);
            yield return new SET_PROGRAM_CARD(Address, cont.ValbeBexProgramCardFunction, false, Password);
            yield return new SET_ARMING_PASSWORD(Address, cont.ArmDisarmPassword, false, Password);

            var format = cont.GetCardFormat();
            if (format.TotalBits > 0)
                yield return new SET_CUSTOM_READER_PROTOCOL(Address, format, false, Password);

            var disarming = cont.GetDismissSecurityWeekSchedule();
            if (disarming != null)
                yield return new SET_DISARMING_WEEK_SCHEDULE(Address, disarming, false, Password);

            var arming = cont.GetActivateScurityHolidaySchedule();
            if (arming != null)
                yield return new SET_ARMING_HOLIDAY_SCHEDULE(Address, arming, false, Password);

            yield return new SET_INTERLOCK_GROUPS(Address, doors, false, Password);
            yield return new SET_PREVENT_BACK_GROUPS(Address, readers, false, Password);
        }

        public bool SETUP_Schedule(int index, int[] schedule)
        {
            return Run(new SET_WEEK_SCHEDULE(Address, index, schedule, false, Password));
        }

        public bool SETUP_HolidaySchedule(int index, int[] schedule)
        {
            return Run(new SET_HOLIDAY_SCHEDULE(Address, index, schedule, false, Password));
        }

        public bool SETUP_Group(GroupData group)
        {
            return Run(new SET_GROUP(Address, group, false, Password));
        }

        public bool SETUP_Card(int index, CardData card)
        {
            return Run(new ADD_MODIFY_CARD(Address, index, card, false, Password));
        }

        #endregion

        #region Elements

        public bool SETUP(IValbeBexSettableDoor door)
        {
            return Run(DoorCommands(door));
        }

        private IEnumerable<VALBEBEX_COMMAND_FRAME_BASE> DoorCommands(IValbeBexSettableDoor door)
        {
            yield return new SET_DOOR_LOCK_RELAY(Address, door, false, Password);
            yield return new SET_DOOR_LOCK_DELAY(Address, door, false, Password);
            yield return new SET_DOOR_INPUT(Address, door, false, Password);
            yield return new SET_EXIT_BUTTON(Address, door, false, Password);
            yield return new SET_DOOR_OPEN_MODE(Address, door, false, Password);

            var openModeSchedule = door.GetDoorOpenModeSchedule();
            if (openModeSchedule != null)
                yield return new SET_DOOR_OPEN_MODE_SCHEDULE(Address, door, openModeSchedule, false, Password);

            var exitButtonSchedule = door.GetExitButtonWeekSchedule();
            if (exitButtonSchedule != null)
                yield return new SET_EXIT_BUTTON_SCHEDULE(Address, door, exitButtonSchedule, false, Password);
        }

        public bool SETUP(IValbeBexSettableInput input)
        {
            return Run(InputCommands(input));
        }

        private IEnumerable<VALBEBEX_COMMAND_FRAME_BASE> InputCommands(IValbeBexSettableInput input)
        {
            yield return new SET_INPUT(Address, input, false, Password);

            var weekSchedule = input.GetInputWeekSchedule();
            if (weekSchedule != null)
                yield return new SET_INPUT_SCHEDULE(Address, input, weekSchedule, false, Password);

            var holidaySchedule = input.GetInputHolidaySchedule();
            if (holidaySchedule != null)
                yield return new SET_INPUT_HOLIDAY_SCHEDULE(Address, input, holidaySchedule, false, Password);
        }

        public bool SETUP(IValbeBexSettableExInput input)
        {
            return Run(new SET_EX_INPUT(Address, input, false, Password));
        }

        public bool SETUP(IValbeBexSettableOutput output)
        {
            return Run(new SET_ASSOCIATE_ELEMENTS(Address, output, false, Password));
        }

        public bool SETUP(IValbeBexSettableReader reader)
        {
            return Run(new SET_READER(Address, reader, false, Password));
        }

        #endregion

        #region Commands

        public bool ToggleOnOutput(IValbeBexSettableOutput output)
        {
            return Run(new TOGGLE_ON_OUTPUT(Address, output.Nb, false, Password));
        }

        public bool ToggleOffOutput(IValbeBexSettableOutput output)
        {
            return Run(new TOGGLE_OFF_OUTPUT(Address, output.Nb, false, Password));
        }

        public bool ForceUnlockDoor(IValbeBexSettableDoor door)
        {
            return Run(new FORCE_OPEN_DOOR(Address, door.Nb, false, Password));
        }

        public bool ForceLockDoor(IValbeBexSettableDoor door)
        {
            return Run(new FORCE_CLOSE_DOOR(Address, door.Nb, false, Password));
        }

        /// <summary>
        /// Opens the door for its lock delay, as a granted card would.
        /// </summary>
        public bool UnlockTempDoor(IValbeBexSettableDoor door)
        {
            return Run(new OPEN_DOOR(Address, door.Nb, false, Password));
        }

        public bool ResetToNormalDoor(IValbeBexSettableDoor door)
        {
            return Run(new RESET_DOOR(Address, door.Nb, false, Password));
        }

        #endregion
    }
}
