using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Utilities.Lists;
using ValbeBexController;
using Xunit;
using ZENRIREN.Core.Communication;
using ZENRIREN.Core.Entities;
using ZENRIREN.Core.Enums;
using ZENRIREN.Core.Public.Entities;
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;

namespace Torlaren.Tests
{
    public class ZenrirenTests : IDisposable
    {
        abstract class Element : IValbeBexSettableElement
        {
            public long ContID { get; set; }
            public long Id { get; set; }
            public string Name { get; set; }
            public int Nb { get; set; }
            public bool IsDirty { get; set; }
            public void SetConnected() { }
            public void SetDisconnected() { }
            public void SendSettings() { }
            public void SendSettings(IValbeBexSettableElement elem) { }
        }

        class Controller : Element, IValbeBexSettableControllerIP
        {
            public int Address { get; set; }
            public int Password { get; set; } = 0xFFFF;
            public int MaxDoorCount { get; set; } = 2;
            public int InputCount { get; set; } = 2;
            public int OutputCount { get; set; } = 3;
            public int ReaderCount { get; set; } = 2;
            public int DoorCount { get; set; } = 2;
            public int DoorMagnetInputCount { get; set; } = 2;
            public List<int> PossibleDoorCount { get; set; }
            public long DismissSecurityWeekScheduleId { get; set; }
            public long ActivateSecurityHolidayScheduleId { get; set; }
            public long ReaderProtocolId { get; set; }
            public string ArmDisarmPassword { get; set; } = "";
            public ValbeBexManager ControllerManager { get; set; }
            public CONTROLLER_TYPE ControllerType { get; set; } = CONTROLLER_TYPE.ETHSB02;
            public YES_NO ValbeBexProgramCardFunction { get; set; } = YES_NO.NO;
            public IEnumerable<IValbeBexSettableElement> Elements => new IValbeBexSettableElement[0];
            public int[] DisarmingSchedule { get; set; }
            public CardFormat Format { get; set; }
            public int[] GetDismissSecurityWeekSchedule() => DisarmingSchedule;
            public int[] GetActivateScurityHolidaySchedule() => null;
            public CardFormat GetCardFormat() => Format;
            public string IP { get; set; } = "127.0.0.1";
            public int PortNb { get; set; }
        }

        class Door : Element, IValbeBexSettableDoor
        {
            public int DoorLockRelayNb { get; set; }
            public int DoorLockDelay { get; set; }
            public int DoorOpenTimeout { get; set; }
            public long NormalOpenAccessScheduleId { get; set; }
            public int DoorNb { get; set; }
            public long ExitButtonAccessScheduleId { get; set; }
            public bool InterlockGroup1 { get; set; }
            public bool InterlockGroup2 { get; set; }
            public DOOR_OPEN_MODE OpenMode { get; set; }
            public NO_NC ButtonType { get; set; }
            public NO_NC MagnetType { get; set; }
            public int[] GetExitButtonWeekSchedule() => null;
            public int[] GetDoorOpenModeSchedule() => null;
        }

        class Input : Element, IValbeBexSettableInput
        {
            public NO_NC NO_NC { get; set; }
            public long ArmWeekScheduleId { get; set; }
            public long ArmHolidayScheduleId { get; set; }
            public int[] WeekSchedule { get; set; }
            public int[] GetInputWeekSchedule() => WeekSchedule;
            public int[] GetInputHolidaySchedule() => null;
        }

        class Output : Element, IValbeBexSettableOutput
        {
            public int Delay { get; set; }
            public OUTPUT_ASSOCIATE_MODE AssociateMode { get; set; }
            public List<CheckedListItem<AssociatedInput>> AssociatedInputs { get; } = new List<CheckedListItem<AssociatedInput>>();
            public List<CheckedListItem<AssociatedDoorMagnet>> AssocietedDoorMagnetInputs { get; } = new List<CheckedListItem<AssociatedDoorMagnet>>();
            public List<CheckedListItem<AssociatedExitButton>> AssocietedExitButtons { get; } = new List<CheckedListItem<AssociatedExitButton>>();
            public List<CheckedListItem<AssociatedReader>> AssociatedReadersValid { get; } = new List<CheckedListItem<AssociatedReader>>();
            public List<CheckedListItem<AssociatedReader>> AssociatedReadersInvalid { get; } = new List<CheckedListItem<AssociatedReader>>();
            public List<CheckedListItem<AssociatedReader>> AssociatedReadersThreatenCode { get; } = new List<CheckedListItem<AssociatedReader>>();
        }

        class Reader : Element, IValbeBexSettableReader
        {
            public AUTHENTICATION_MODE_OF_CONTROLLED_TIME AutModeControlTime { get; set; }
            public AUTHENTICATION_MODE_OF_UNCONTROLLED_TIME AutModeUnControltime { get; set; }
            public FIRST_CARD_AUTHENTICATION FirstCardAut { get; set; }
            public MULTI_CARD_AUTHENTICATION MultiCardAut { get; set; }
            public bool RemoteAut { get; set; }
            public bool AntiPassbackGroup1 { get; set; }
            public bool AntiPassbackGroup2 { get; set; }
            public string ThreatenCode { get; set; } = "";
        }

        readonly ValbeBexControllerStandIn device = new ValbeBexControllerStandIn(140);
        readonly Controller controller;
        readonly ValbeBexManager manager;

        public ZenrirenTests()
        {
            controller = new Controller { PortNb = device.Port };
            manager = new ValbeBexManager(controller);
        }

        public void Dispose()
        {
            manager.Disconnect();
            device.Dispose();
        }

        static T Next<T>(BlockingCollection<T> queue, Func<T, bool> wanted)
        {
            var until = DateTime.Now.AddSeconds(8);
            T item;
            while (queue.TryTake(out item, Math.Max(0, (int)(until - DateTime.Now).TotalMilliseconds)))
                if (wanted(item))
                    return item;
            throw new TimeoutException("the controller did not report it");
        }

        BlockingCollection<ControllerElementsState> CollectStates()
        {
            var states = new BlockingCollection<ControllerElementsState>();
            manager.StateRaised += (s, e) => states.Add(e.State.ControllerElementStates);
            return states;
        }

        [Fact]
        public void ConnectChecksTheModelAndReportsALostLink()
        {
            var lost = new BlockingCollection<bool>();
            manager.ConnectionLost += (s, e) => lost.Add(true);

            Assert.Equal(PP_RESULT.OK, manager.Connect());
            Assert.Contains((byte)0xD1, device.Commands);
            device.DropConnections();
            Assert.True(lost.TryTake(out _, 5000));
            Assert.False(manager.SET_Time(DateTime.Now));

            controller.ControllerType = CONTROLLER_TYPE.ETHSB04;
            Assert.Equal(PP_RESULT.CONTROLLER_TYPE_MISMATCH, manager.Connect());

            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            controller.PortNb = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Assert.Equal(PP_RESULT.TCP_CLIENT_CONNECT_ERROR, manager.Connect());
        }

        [Fact]
        public void DoorCommandsChangeTheDoorAndComeBackInTheStates()
        {
            var states = CollectStates();
            var door1 = new Door { Nb = 1, DoorNb = 1 };
            var door2 = new Door { Nb = 2, DoorNb = 2 };
            Assert.Equal(PP_RESULT.OK, manager.Connect());

            Assert.True(manager.ForceUnlockDoor(door2));
            Assert.Equal(DoorMode.ForcedOpen, device.Doors[2].Mode);
            var state = Next(states, s => s.DoorStates[1] == VALBEBEX_DOOR_STATE.doorOpen);
            Assert.Equal(1, state.RelayStates[1]);
            Assert.Equal(VALBEBEX_DOOR_STATE.doorNormal, state.DoorStates[0]);

            Assert.True(manager.ForceLockDoor(door2));
            Assert.Equal(DoorMode.ForcedClosed, device.Doors[2].Mode);
            Next(states, s => s.DoorStates[1] == VALBEBEX_DOOR_STATE.doorNormal && s.RelayStates[1] == 0);
            Assert.True(manager.ResetToNormalDoor(door2));
            Assert.Equal(DoorMode.Normal, device.Doors[2].Mode);

            Assert.True(manager.UnlockTempDoor(door1));
            Assert.True(device.Doors[1].IsOpen);

            controller.Password = 0x1234;
            Assert.False(manager.ForceUnlockDoor(door2));
            Assert.Equal(DoorMode.Normal, device.Doors[2].Mode);
        }

        [Fact]
        public void OutputToggleSwitchesTheRelay()
        {
            var states = CollectStates();
            var output = new Output { Nb = 3 };
            Assert.Equal(PP_RESULT.OK, manager.Connect());

            Assert.True(manager.ToggleOnOutput(output));
            Assert.Equal(new[] { false, false, true }, device.Relays.Take(3));
            Next(states, s => s.RelayStates[2] == 1);

            Assert.True(manager.ToggleOffOutput(output));
            Assert.False(device.Relays[2]);
            Next(states, s => s.RelayStates[2] == 0);
        }

        [Fact]
        public void CardsAreAddedModifiedAndDeleted()
        {
            Assert.Equal(PP_RESULT.OK, manager.Connect());

            Assert.True(manager.SETUP_Card(5, new CardData { CardNumber = 0x123456789A, AccessGroupIndex = 2, CanExpire = 1, DateTimeEnd = 24030701, PinCode = 1234 }));
            var card = device.Cards[5];
            Assert.Equal(0x123456789AL, card.Number);
            Assert.Equal(2, card.Group);
            Assert.Equal(1, card.CanExpire);
            Assert.Equal(24030701, card.EndDate);
            Assert.Equal(1234, card.Pin);

            Assert.True(manager.SETUP_Card(5, new CardData { CardNumber = 77, AccessGroupIndex = 3, PinCode = 99 }));
            Assert.Equal(77, device.Cards[5].Number);
            Assert.Equal(3, device.Cards[5].Group);

            Assert.True(manager.SETUP_Card(5, new CardData { CardNumber = 0xFFFFFFFFFF }));
            Assert.Empty(device.Cards);
        }

        [Fact]
        public void WeekHolidayAndGroupSchedulesAreWritten()
        {
            Assert.Equal(PP_RESULT.OK, manager.Connect());
            var week = Enumerable.Range(0, 84).Select(i => i % 24).ToArray();
            var holiday = Enumerable.Range(0, 64).Select(i => i % 12).ToArray();

            Assert.True(manager.SETUP_Schedule(3, week));
            Assert.True(manager.SETUP_HolidaySchedule(2, holiday));
            Assert.True(manager.SETUP_Group(new GroupData(7, new List<ReaderData> { new ReaderData { Nb = 1, WeekScheduleIndex = 3, HolidayScheduleIndex = 2 } })));
            Assert.True(manager.SETUP(new Input { Nb = 2, NO_NC = NO_NC.NO, WeekSchedule = week }));

            Assert.Equal(week, device.WeekSchedules[3]);
            Assert.Equal(holiday, device.HolidaySchedules[2]);
            var group = device.Groups[7];
            Assert.Equal(0x02, group.Readers);
            Assert.Equal(new short[] { -1, 3, -1, -1, -1, 2, -1, -1 }, group.Schedules);
            Assert.Equal(week, device.WeekSchedules[65505]);
            Assert.Equal((int)NO_NC.NO, device.InputTypes[2]);
        }

        [Fact]
        public void EventsAlarmsAndStatesAreReadBackAndDecoded()
        {
            var time = new DateTime(2024, 3, 7, 10, 15, 42);
            var events = new BlockingCollection<IValbeBexResponseFrameEvent>();
            var alarms = new BlockingCollection<IValbeBexResponseFrameAlarm>();
            var states = CollectStates();
            manager.EventRaised += (s, e) => events.Add(e.Event);
            manager.AlarmRaised += (s, e) => alarms.Add(e.Alarm);
            device.AddEvent((int)VALBEBEX_RESPONSE_EVENT_TYPE.CARD_LEGAL, 2, false, true, 0x0012345678, time);
            device.AddEvent((int)VALBEBEX_RESPONSE_EVENT_TYPE.RELAY, 1, true, false, 0, time.AddSeconds(1));
            device.AddAlarm((int)VALBEBEX_RESPONSE_ALARM_TYPE.ALARM_DOOR_OPEN_TOO_LONG, 1, true, time);
            device.SetInput(2, true);
            device.ArmDisabled = true;
            Assert.Equal(PP_RESULT.OK, manager.Connect());

            var card = Next(events, e => true);
            Assert.Equal(VALBEBEX_RESPONSE_EVENT_TYPE.RREF_ACCESS_YES, card.EVENT_TYPE);
            Assert.Equal(2, card.POSITION);
            Assert.False(card.STATE);
            Assert.True(card.REMOTE_REQUEST);
            Assert.Equal(0x0012345678L, card.CARD_NB);
            Assert.Equal(time, card.DATE_TIME);
            Assert.Equal((byte)0xCA, card.FrameData.Frame[3]);
            var relay = Next(events, e => true);
            Assert.Equal(VALBEBEX_RESPONSE_EVENT_TYPE.RELAY, relay.EVENT_TYPE);
            Assert.True(relay.STATE);
            Assert.False(relay.REMOTE_REQUEST);

            var alarm = Next(alarms, a => true);
            Assert.Equal(VALBEBEX_RESPONSE_ALARM_TYPE.ALARM_OUTPUT_OPEN_TO_LONG, alarm.ALARM_TYPE);
            Assert.Equal(1, alarm.POSITION);
            Assert.True(alarm.STATE);
            Assert.Equal(time, alarm.DATE_TIME);

            var state = Next(states, s => true);
            Assert.Equal(new byte[] { 0, 1, 0 }, state.InputPinStates.Take(3));
            Assert.True(state.IsArmDisabled);

            device.AddEvent((int)VALBEBEX_RESPONSE_EVENT_TYPE.OPEN_BY_EXIT_BUTTON, 1, true, false, 0, time);
            Assert.Equal(VALBEBEX_RESPONSE_EVENT_TYPE.EXIT_BUTTON_OPEN, Next(events, e => true).EVENT_TYPE);
            Assert.Empty(events);
        }

        [Fact]
        public void ControllerAndElementSettingsAreWritten()
        {
            controller.DoorCount = 1;
            controller.ArmDisarmPassword = "123456";
            controller.ValbeBexProgramCardFunction = YES_NO.YES;
            controller.DisarmingSchedule = Enumerable.Repeat(8, 84).ToArray();
            controller.Format = new CardFormat { TotalBits = 26, ValidBits = 24, ParityBit1 = 1, ParityBit2 = 26 };
            var doors = new[] { new Door { Nb = 1, InterlockGroup1 = true, DoorLockRelayNb = 2, DoorLockDelay = 5, DoorOpenTimeout = 30, OpenMode = DOOR_OPEN_MODE.LATCH_MDOE, ButtonType = NO_NC.NO } };
            var readers = new[] { new Reader { Nb = 2, AntiPassbackGroup2 = true, AutModeControlTime = AUTHENTICATION_MODE_OF_CONTROLLED_TIME.BY_ALL,
                AutModeUnControltime = AUTHENTICATION_MODE_OF_UNCONTROLLED_TIME.FORBID_TO_OPEN, MultiCardAut = MULTI_CARD_AUTHENTICATION.DOUBLE_CARD,
                FirstCardAut = FIRST_CARD_AUTHENTICATION.FirstWithoutTimeout, RemoteAut = true, ThreatenCode = "654321" } };
            var output = new Output { Nb = 1, Delay = 9, AssociateMode = OUTPUT_ASSOCIATE_MODE.DELAY };
            output.AssociatedInputs.Add(new CheckedListItem<AssociatedInput>(new AssociatedInput { Nb = 2 }, true));
            output.AssociatedReadersValid.Add(new CheckedListItem<AssociatedReader>(new AssociatedReader { Nb = 1 }, true));
            var time = new DateTime(2025, 11, 30, 23, 59, 58);
            Assert.Equal(PP_RESULT.OK, manager.Connect());
            device.Cards[1] = new StandInCard();

            Assert.True(manager.SETUP(controller, doors, readers));
            Assert.True(manager.SETUP(doors[0]));
            Assert.True(manager.SETUP(readers[0]));
            Assert.True(manager.SETUP(output));
            Assert.True(manager.SET_Time(time));

            Assert.Equal(1, device.DoorCount);
            Assert.Equal("123456", device.ArmPassword);
            Assert.True(device.ProgramCard);
            Assert.Equal(controller.DisarmingSchedule, device.WeekSchedules[65527]);
            Assert.Equal(new byte[] { 26, 26, 1, 0, 24, 0 }, device.CardFormat);
            Assert.Equal(new byte[] { 1, 0x01, 0 }, device.Interlock);
            Assert.Equal(new byte[] { 1, 0, 0x02 }, device.AntiPassback);
            var door = device.Doors[1];
            Assert.Equal(new[] { 2, 5, (int)NO_NC.NC, 30, 0x10, 0x03 }, new[] { door.LockRelay, door.LockDelay, door.MagnetType, door.OpenTimeout, door.ExitButton, door.OpenMode });
            var reader = device.Readers[2];
            Assert.Equal(new[] { 3, 5, 2, 0xCC }, new[] { reader.ControlledMode, reader.UncontrolledMode, reader.CardCount, reader.Flags });
            Assert.Equal("654321", reader.ThreatenCode);
            Assert.Equal(new byte[] { 0x01, 0x20, 0x00, 0, 1, 9 }, device.Associations[1]);
            Assert.Equal(time, device.Clock);

            Assert.True(manager.InitializeController());
            Assert.Empty(device.Cards);
            Assert.Empty(device.WeekSchedules);
        }

        [Fact]
        public void TheProgramCardFunctionCommandIsSentWithItsOwnCommandByte()
        {
            // Both commands are internal: they are made as ValbeBexManager makes them, with address 1.
            byte[] Frame(string name)
            {
                var type = typeof(ValbeBexManager).Assembly.GetType("ZENRIREN.Core.Commands.Controller." + name);
                var command = Activator.CreateInstance(type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public,
                    null, new object[] { 1, YES_NO.YES, false, 0xFFFF }, null);
                return (byte[])type.GetProperty("Frame").GetValue(command);
            }

            Assert.Equal(Frame("SET_PROGRAM_CARD"), Frame("SET_ENABLE_PROGR_CARD_FUNC"));
        }
    }
}
