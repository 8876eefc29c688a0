// Stand-in for a ValbeBex access controller on TCP, for tests and tries of the ZENRIREN driver; not
// the maker's device. It keeps doors, relays, inputs, readers, cards, groups, week and holiday
// schedules, a clock and lists of pending events and alarms, and answers every command frame
// (53 0D, address << 1 | read, size, command, data, checksum, 45 0D) from them: a changing command
// is applied and acknowledged with a reply carrying its command byte, a read command gets its data,
// and a bad checksum, another address, a wrong password or an unknown command gets the refusal
// A6 F0 02 E0 E0 45 0D. Events and alarms are handed out once, oldest first, ten per reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ValbeBexController
{
    public enum DoorMode { Normal, ForcedOpen, ForcedClosed }

    public class StandInDoor
    {
        public DoorMode Mode { get; set; }
        public DateTime OpenUntil { get; set; }
        /// <summary>0 normal, 1 open too long, 2 broken into: the state code while the door is shut.</summary>
        public int AlarmCode { get; set; }
        public int LockRelay { get; set; }
        public int LockDelay { get; set; }
        public int MagnetType { get; set; }
        public int OpenTimeout { get; set; }
        public int ExitButton { get; set; }
        public int OpenMode { get; set; }
        public bool IsOpen => Mode == DoorMode.ForcedOpen || (Mode == DoorMode.Normal && DateTime.Now < OpenUntil);
    }

    public class StandInCard
    {
        public long Number { get; set; }
        public int Group { get; set; }
        public int FirstCard { get; set; }
        public int CanExpire { get; set; }
        public int EndDate { get; set; }
        public int Pin { get; set; }
    }

    public class StandInGroup
    {
        public int Readers { get; set; }
        public short[] Schedules { get; set; }
    }

    public class StandInReader
    {
        public int ControlledMode { get; set; }
        public int UncontrolledMode { get; set; }
        public string ThreatenCode { get; set; }
        public int CardCount { get; set; }
        public int Flags { get; set; }
    }

    public class ValbeBexControllerStandIn : IDisposable
    {
        static readonly byte[] Refusal = { 0xA6, 0xF0, 0x02, 0xE0, 0xE0, 0x45, 0x0D };
        static readonly byte[] NoPassword = { 0xD0, 0xD1, 0xD7, 0xD8, 0xD9, 0xE2, 0x01 };

        readonly TcpListener listener;
        readonly object sync = new object();
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly Queue<byte[]> events = new Queue<byte[]>();
        readonly Queue<byte[]> alarms = new Queue<byte[]>();
        volatile bool running = true;

        /// <param name="model">Model code of the version reply, e.g. 140 for the two-door IP model.</param>
        public ValbeBexControllerStandIn(byte model, int address = 0, int password = 0xFFFF)
        {
            Model = model;
            Address = address;
            Password = password;
            Reset();
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
        public byte Model { get; }
        public int Address { get; }
        public int Password { get; set; }
        public int MaxDoors => Model == 141 ? 4 : Model == 140 ? 2 : 1;

        /// <summary>Command bytes in the order they arrived (refused ones included).</summary>
        public List<byte> Commands { get; } = new List<byte>();

        public int DoorCount { get; private set; }
        public Dictionary<int, StandInDoor> Doors { get; private set; }
        public bool[] Relays { get; private set; }
        public bool[] ExRelays { get; private set; }
        public bool[] Inputs { get; private set; }
        public bool[] InputsArmed { get; private set; }
        public bool ArmDisabled { get; set; }
        public Dictionary<int, int> InputTypes { get; private set; }
        public Dictionary<int, int> ExInputTypes { get; private set; }
        public Dictionary<int, byte[]> Associations { get; private set; }
        public Dictionary<int, StandInReader> Readers { get; private set; }
        public Dictionary<int, StandInCard> Cards { get; private set; }
        public Dictionary<int, StandInGroup> Groups { get; private set; }
        public Dictionary<int, int[]> WeekSchedules { get; private set; }
        public Dictionary<int, int[]> HolidaySchedules { get; private set; }
        public DateTime Clock { get; private set; }
        public string ArmPassword { get; private set; }
        public bool ProgramCard { get; private set; }
        public byte[] Interlock { get; private set; }
        public byte[] AntiPassback { get; private set; }
        public byte[] CardFormat { get; private set; }

        public void AddEvent(int type, int position, bool state, bool remoteRequest, long cardNumber, DateTime time)
        {
            var record = new List<byte> { (byte)type, (byte)position, (byte)((state ? 1 : 0) | (remoteRequest ? 2 : 0)) };
            for (int shift = 32; shift >= 0; shift -= 8)
                record.Add((byte)(cardNumber >> shift));
            record.AddRange(Time(time));
            lock (sync)
                events.Enqueue(record.ToArray());
        }

        public void AddAlarm(int type, int position, bool state, DateTime time)
        {
            lock (sync)
                alarms.Enqueue(new byte[] { (byte)type, (byte)position, (byte)(state ? 1 : 0) }.Concat(Time(time)).ToArray());
        }

        public void SetInput(int nb, bool active)
        {
            lock (sync)
                Inputs[nb - 1] = active;
        }

        /// <summary>Closes every open connection, as a controller that loses power would.</summary>
        public void DropConnections()
        {
            lock (clients)
            {
                foreach (var c in clients)
                    c.Close();
                clients.Clear();
            }
        }

        public void Dispose()
        {
            running = false;
            listener.Stop();
            DropConnections();
        }

        void Reset()
        {
            DoorCount = MaxDoors;
            Doors = Enumerable.Range(1, 4).ToDictionary(n => n, n => new StandInDoor { LockRelay = n, LockDelay = 3 });
            Relays = new bool[16];
            ExRelays = new bool[32];
            Inputs = new bool[16];
            InputsArmed = new bool[16];
            InputTypes = new Dictionary<int, int>();
            ExInputTypes = new Dictionary<int, int>();
            Associations = new Dictionary<int, byte[]>();
            Readers = new Dictionary<int, StandInReader>();
            Cards = new Dictionary<int, StandInCard>();
            Groups = new Dictionary<int, StandInGroup>();
            WeekSchedules = new Dictionary<int, int[]>();
            HolidaySchedules = new Dictionary<int, int[]>();
            ArmPassword = "";
            Interlock = new byte[3];
            AntiPassback = new byte[3];
        }

        void AcceptLoop()
        {
            while (running)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                lock (clients)
                    clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                while (running)
                {
                    byte[] head = ReadExactly(stream, 4);
                    if (head == null)
                        return;
                    byte[] rest = ReadExactly(stream, head[3] + 2);
                    if (rest == null)
                        return;
                    byte[] reply;
                    lock (sync)
                    {
                        try { reply = Answer(head.Concat(rest).ToArray()); }
                        catch (Exception e) when (!(e is IOException)) { reply = Refusal; }
                    }
                    stream.Write(reply, 0, reply.Length);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally { client.Close(); }
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return null;
                read += n;
            }
            return buffer;
        }

        static byte[] Reply(params byte[] payload)
        {
            return new byte[] { 0xA6, 0xF0, (byte)payload.Length }.Concat(payload).Concat(new byte[] { 0x45, 0x0D }).ToArray();
        }

        static IEnumerable<byte> Time(DateTime t)
        {
            return new[] { t.Second, t.Minute, t.Hour, t.Day, t.Month, t.Year - 2000 }.Select(v => (byte)((v / 10 << 4) | v % 10));
        }

        static int Bcd(byte b) => (b >> 4) * 10 + (b & 0x0F);

        /// <summary>BCD bytes, highest digits first, e.g. 24 03 07 01 gives 24030701.</summary>
        static int Bcd(byte[] data, int index, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
                value = value * 100 + Bcd(data[index + i]);
            return value;
        }

        /// <summary>Door bits: door 1 is 0x80, door 2 0x20, door 3 0x08, door 4 0x02; 0 for none.</summary>
        static int DoorOf(int mask)
        {
            for (int n = 1; n <= 4; n++)
                if ((mask & 0xFF) == 0x80 >> 2 * (n - 1))
                    return n;
            return 0;
        }

        static void SetBits(bool[] target, int mask, bool value)
        {
            for (int bit = 0; bit < 8; bit++)
                if ((mask & 1 << bit) != 0)
                    target[bit] = value;
        }

        static void PutMask(List<byte> block, bool[] states)
        {
            for (int i = 0; i < states.Length; i += 8)
                block.Add((byte)Enumerable.Range(0, 8).Where(b => states[i + b]).Sum(b => 1 << b));
        }

        byte[] States()
        {
            var relays = (bool[])Relays.Clone();
            var block = new List<byte> { 0xB2 };
            for (int n = 1; n <= 8; n++)
            {
                StandInDoor door;
                if (!Doors.TryGetValue(n, out door) || n > DoorCount)
                    block.Add(0);
                else if (door.IsOpen)
                {
                    block.Add(3);
                    relays[door.LockRelay - 1] = true;
                }
                else
                    block.Add((byte)door.AlarmCode);
            }
            PutMask(block, Inputs);
            PutMask(block, InputsArmed);
            PutMask(block, relays);
            PutMask(block, new bool[16]);
            PutMask(block, new bool[16]);
            PutMask(block, ExRelays);
            block.Add((byte)(ArmDisabled ? 1 : 0));
            return Reply(block.ToArray());
        }

        byte[] Records(byte type, Queue<byte[]> pending)
        {
            var payload = new List<byte> { type };
            for (int i = 0; i < 10 && pending.Count > 0; i++)
                payload.AddRange(pending.Dequeue());
            return Reply(payload.ToArray());
        }

        byte[] Answer(byte[] frame)
        {
            int size = frame[3];
            byte command = frame[4];
            byte[] data = frame.Skip(5).Take(size - 2).ToArray();
            Commands.Add(command);

            byte sum = 0;
            foreach (var b in frame.Skip(4).Take(size - 1))
                sum += b;
            if (frame[0] != 0x53 || frame[1] != 0x0D || frame[frame.Length - 2] != 0x45 || frame[frame.Length - 1] != 0x0D
                || frame[4 + size - 1] != sum || frame[2] >> 1 != Address)
                return Refusal;
            if (!NoPassword.Contains(command) && (data.Length < 2 || (data[0] | data[1] << 8) != Password))
                return Refusal;

            return Apply(command, data) ? Reply(command) : Read(command) ?? Refusal;
        }

        /// <summary>Answers a read command, or null for a command that is not one.</summary>
        byte[] Read(byte command)
        {
            switch (command)
            {
                case 0xD1:
                    byte type = (byte)(DoorCount << 4 | (DoorCount == MaxDoors ? 0x0A : 0x0B));
                    return Reply(Model, 0x23, 0, 0, type);
                case 0xE2:
                    return States();
                case 0xD3:
                    return Records(0xCA, events);
                case 0xD4:
                    return Records(0xB1, alarms);
                default:
                    return null;
            }
        }

        /// <summary>Applies a changing command; false when the command is not one of them.</summary>
        bool Apply(byte command, byte[] d)
        {
            switch (command)
            {
                case 0xB0:
                    Reset();
                    return true;
                case 0xC6:
                    switch (d[2])
                    {
                        case 1: Groups.Clear(); break;
                        case 2: WeekSchedules.Clear(); break;
                        case 3: HolidaySchedules.Clear(); break;
                        case 4: Cards.Clear(); break;
                        default: return false;
                    }
                    return true;
                case 0xBE:
                    if (d.Length != 9)
                        return false;
                    Clock = new DateTime(2000 + Bcd(d[8]), Bcd(d[6]), Bcd(d[5]), Bcd(d[4]), Bcd(d[3]), Bcd(d[2]));
                    return true;
                case 0xC7:
                    int doors = d[2] >> 4;
                    if (doors < 1 || doors > MaxDoors || (d[2] & 0x0F) != (doors == MaxDoors ? 0x0A : 0x0B))
                        return false;
                    DoorCount = doors;
                    return true;
                case 0x01:
                    ProgramCard = d[9] == 1;
                    return d[0] == 2;
                case 0xEB:
                    ArmPassword = d.Skip(2).All(b => b == 0xFF) ? "" : string.Concat(d.Skip(2).Select(b => Bcd(b).ToString("00")));
                    return true;
                case 0xB5:
                    Interlock = d.Skip(2).ToArray();
                    return true;
                case 0xB4:
                    AntiPassback = d.Skip(2).ToArray();
                    return true;
                case 0xC8:
                    CardFormat = d.Skip(2).ToArray();
                    return true;
                case 0xB8:
                case 0xB9:
                    (command == 0xB8 ? WeekSchedules : HolidaySchedules)[d[2] | d[3] << 8] = d.Skip(4).Select(Bcd).ToArray();
                    return true;
                case 0xBA:
                    Groups[d[2] | d[3] << 8] = new StandInGroup
                    {
                        Readers = d[4] >> 4,
                        Schedules = Enumerable.Range(0, 8).Select(i => (short)(d[5 + 2 * i] | d[6 + 2 * i] << 8)).ToArray()
                    };
                    return true;
                case 0xBC:
                    int index = d[3] | d[4] << 8 | d[5] << 16;
                    if (d.Skip(6).Take(5).All(b => b == 0xFF))
                        return Cards.Remove(index);
                    Cards[index] = new StandInCard
                    {
                        Number = d.Skip(6).Take(5).Aggregate(0L, (n, b) => n << 8 | b),
                        Group = d[11], FirstCard = d[12], CanExpire = d[13],
                        EndDate = Bcd(d, 14, 4), Pin = Bcd(d, 19, 3)
                    };
                    return true;
                case 0xBF:
                    return Door(d[2], door => { if (door.Mode == DoorMode.Normal) door.OpenUntil = DateTime.Now.AddSeconds(Math.Max(1, door.LockDelay)); });
                case 0xC0:
                    var mode = d[2] == 1 ? DoorMode.ForcedOpen : DoorMode.ForcedClosed;
                    return d[3] == d[4] && Door(d[2] == 1 ? d[3] : ~d[3], door => door.Mode = mode);
                case 0xC2:
                    return (byte)~d[2] == d[3] && Door(d[3], door => { door.Mode = DoorMode.Normal; door.OpenUntil = DateTime.MinValue; });
                case 0xCA:
                    int relay = Enumerable.Range(1, 8).FirstOrDefault(r => d[3] == 1 << r - 1);
                    return relay > 0 && DoorNb(d[2], door => door.LockRelay = relay);
                case 0xB2:
                    return DoorNb(d[2], door => door.LockDelay = d[3]);
                case 0xB3:
                    return DoorNb(d[2], door => { door.MagnetType = d[3]; door.OpenTimeout = d[4]; });
                case 0xB6:
                    return DoorNb(d[2], door => door.ExitButton = d[3]);
                case 0xBD:
                    return DoorNb(d[2] >> 4, door => door.OpenMode = d[2] & 0x0F);
                case 0xB1:
                    Readers[d[2]] = new StandInReader
                    {
                        ControlledMode = d[3], UncontrolledMode = d[4],
                        ThreatenCode = d[5] == 0x03 && d[6] == 0x03 && d[7] == 0x03 ? "" : string.Concat(d.Skip(5).Take(3).Select(b => Bcd(b).ToString("00"))),
                        CardCount = d[8], Flags = d[9]
                    };
                    return true;
                case 0xB7:
                    InputTypes[d[2]] = d[3];
                    return true;
                case 0xE5:
                    ExInputTypes[d[2]] = d[3];
                    return true;
                case 0xC5:
                    Associations[d[2]] = d.Skip(3).ToArray();
                    return true;
                case 0xE7:
                case 0xE9:
                    SetBits(command == 0xE7 ? Relays : ExRelays, d[3], true);
                    return d[2] == 1;
                case 0xE8:
                case 0xEA:
                    SetBits(command == 0xE8 ? Relays : ExRelays, d[2], false);
                    return d[3] == 0;
                default:
                    return false;
            }
        }

        bool Door(int mask, Action<StandInDoor> change)
        {
            return DoorNb(DoorOf(mask), change);
        }

        bool DoorNb(int nb, Action<StandInDoor> change)
        {
            if (nb < 1 || nb > DoorCount)
                return false;
            change(Doors[nb]);
            return true;
        }
    }
}
