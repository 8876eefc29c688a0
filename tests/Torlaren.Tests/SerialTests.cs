using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using IntegrationsCommunication.Modbus;
using IntegrationsCommunication.Modbus.Commonn;
using IntegrationsCommunication.Texecom;
using ModbusDevice;
using TexecomPanel;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// The serial stacks of 020 over a pty pair made by socat: the driver opens one end with SerialPort
    /// (off Windows the test host runs with ptyshim.so preloaded, see the project file), a stand-in device
    /// or the test serves the other end.
    /// </summary>
    public class SerialTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "torlaren-pty-" + Guid.NewGuid().ToString("N"));
        private readonly Process socat;

        public SerialTests()
        {
            Directory.CreateDirectory(dir);
            socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={dir}/a pty,raw,echo=0,link={dir}/b") { UseShellExecute = false });
            for (int i = 0; i < 50 && !(File.Exists(dir + "/a") && File.Exists(dir + "/b")); i++)
                Thread.Sleep(100);
        }

        public void Dispose()
        {
            if (!socat.HasExited) socat.Kill();
            socat.WaitForExit(5000);
            Directory.Delete(dir, true);
        }

        private SerialPort DriverPort() => new SerialPort(dir + "/a", 19200) { ReadTimeout = 3000, WriteTimeout = 3000 };

        private Stream DeviceEnd() => new PtyStream(dir + "/b");

        /// <summary>
        /// The device end of the pair: reads and writes go through two FileStreams, because Mono's FileStream
        /// writes back unread bytes of its read buffer when one stream that cannot seek does both.
        /// </summary>
        private sealed class PtyStream : Stream
        {
            private readonly FileStream reader, writer;

            public PtyStream(string path)
            {
                reader = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
                writer = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override int Read(byte[] buffer, int offset, int count) => reader.Read(buffer, offset, count);
            public override void Write(byte[] buffer, int offset, int count) { writer.Write(buffer, offset, count); writer.Flush(); }
            public override void Flush() => writer.Flush();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();

            protected override void Dispose(bool disposing)
            {
                reader.Dispose();
                writer.Dispose();
            }
        }

        [Fact]
        public void Modbus_RtuReadsAndWritesTheSlave_AndReadsItsExceptionFrame()
        {
            using (var slave = new ModbusSlave(7))
            {
                slave.StartSerial(DeviceEnd(), false);
                var master = ModbusSerialMaster.CreateRTU(DriverPort(), null);
                Assert.True(master.CheckIfConnected());
                var code = CommunicationModbusExceptionCode.NoResponse;

                master.WriteSingleRegister(7, 10, 1234, ref code);
                master.WriteMultipleRegister(7, 20, new ushort[] { 7, 0x8001, 9 }, ref code);
                Assert.Equal(1234, slave.HoldingRegisters[10]);
                Assert.Equal(new ushort[] { 1234 }, master.ReadDataFromHoldingInputRegisters(7, 10, 1, ref code));
                Assert.Equal(new ushort[] { 7, 0x8001, 9 }, master.ReadDataFromHoldingInputRegisters(7, 20, 3, ref code));
                slave.InputRegisters[3] = 42;
                Assert.Equal(new ushort[] { 42 }, master.ReadDataFromInputRegisters(7, 3, 1, ref code));
                Assert.Equal(CommunicationModbusExceptionCode.NoError, code);

                var error = Assert.Throws<ModbusSlaveException>(() => master.ReadHoldingInputRegisters(7, 98, 5, ref code));
                Assert.Equal((byte)ModbusExceptionCode.IllegalDataAddress, error.SlaveExceptionCode);
                master.Close();
            }
        }

        [Fact]
        public void ATModem_AnErrorReplyToTheSendCommandIsReturned()
        {
            // The modem opens "COM" + number, which off Windows is a path from the current folder.
            int number = 90000 + new Random().Next(10000);
            Process.Start("ln", $"-s {dir}/a COM{number}").WaitForExit();
            try
            {
                var sent = System.Threading.Tasks.Task.Run(() => Calsavex.NIS.Common.ATModem.SendSMS("600 100 200", "Test", number, Calsavex.NIS.Common.Baudrate.BR_19200, ""));
                using (var modem = DeviceEnd())
                {
                    // Waits for the Ctrl-Z that ends the message.
                    for (int b = 0; b != 26 && b != -1; b = modem.ReadByte()) { }
                    var reply = Encoding.ASCII.GetBytes("\r\n+CMS ERROR: 500\r\n");
                    modem.Write(reply, 0, reply.Length);
                    Assert.Equal("+CMS ERROR: 500", sent.Result);
                }
            }
            finally
            {
                File.Delete("COM" + number);
            }
        }

        [Fact]
        public void Modbus_AsciiReadsAndWritesTheSlave()
        {
            using (var slave = new ModbusSlave(7))
            {
                slave.StartSerial(DeviceEnd(), true);
                var master = ModbusSerialMaster.CreateAscii(DriverPort(), null);
                var code = CommunicationModbusExceptionCode.NoResponse;

                master.WriteSingleRegister(7, 4, 0xBEEF, ref code);
                Assert.Equal(0xBEEF, slave.HoldingRegisters[4]);
                slave.HoldingRegisters[5] = 300;
                Assert.Equal(new ushort[] { 0xBEEF, 300 }, master.ReadDataFromHoldingInputRegisters(7, 4, 2, ref code));
                Assert.Equal(CommunicationModbusExceptionCode.NoError, code);
                master.Close();
            }
        }

        [Fact]
        public void Modbus_AReplyWithAWrongCrcOrLrcIsRefused()
        {
            // The test answers a read of one register with the value 5 and a checksum of zero.
            var port = DriverPort();
            using (var peer = DeviceEnd())
            {
                var code = CommunicationModbusExceptionCode.NoError;
                var rtu = ModbusSerialMaster.CreateRTU(port, null);
                var answer = AnswerOnce(peer, 8, new byte[] { 1, 3, 2, 0, 5, 0, 0 });
                Assert.Throws<IOException>(() => rtu.ReadHoldingInputRegisters(1, 0, 1, ref code));
                answer.Join();

                var ascii = ModbusSerialMaster.CreateAscii(port, null);
                answer = AnswerOnce(peer, 17, Encoding.ASCII.GetBytes(":01030200050A\r\n"));
                Assert.Throws<IOException>(() => ascii.ReadHoldingInputRegisters(1, 0, 1, ref code));
                answer.Join();
                Assert.Equal(CommunicationModbusExceptionCode.NoResponse, code);
                rtu.Close();
            }
        }

        /// <summary>Reads a request of the given length from the device end, then writes the reply.</summary>
        private static Thread AnswerOnce(Stream peer, int requestLength, byte[] reply)
        {
            var thread = new Thread(() =>
            {
                var request = new byte[requestLength];
                for (int read = 0; read < requestLength;)
                    read += peer.Read(request, read, requestLength - read);
                peer.Write(reply, 0, reply.Length);
                peer.Flush();
            }) { IsBackground = true };
            thread.Start();
            return thread;
        }

        private sealed class Link : IntegrationsCommunication.SerialPortBase.SerialPortConnectionBase
        {
            public Link() : base("SerialLink", StopBits.One) { }
        }

        [Fact]
        public void SerialLink_MovesToAnotherPortWhileOpen()
        {
            var link = new Link();
            Assert.True(link.SetConnection(dir + "/a", 19200));
            Assert.True(link.SetConnection(dir + "/b", 19200));
            Assert.Equal(dir + "/b", link.PortName);
            link.CloseConnection();
        }

        [Fact]
        public void Texecom_LoginThenZoneQueryAndZoneStatus()
        {
            using (var panel = new SerialPanel("1234", 24, 2, 4))
            {
                panel.Zones[0].Type = 1;
                panel.Zones[0].AreaMask = 1;
                panel.Zones[0].State = 1;
                panel.Zones[1].Type = 3;
                panel.Zones[1].AreaMask = 3;
                panel.Zones[1].Bypassed = true;
                panel.Zones[2].State = 2;
                panel.Start(DeviceEnd());

                var connection = new TexecomConnection();
                string refused = null;
                connection.ErrorOrNotReadyReplyStatus += (s, e) => refused = e;
                Assert.Equal(TexecomOpenConnectionStatus.RequestAccessControlPanelFailed, connection.OpenConnection(dir + "/a", "9999"));
                Assert.Equal("RequestAccessControlPanel (****) : ERROR", refused);
                Assert.Equal(TexecomOpenConnectionStatus.Succeed, connection.OpenConnection(dir + "/a", "1234"));
                Assert.Equal(TexecomPanelType.Elite24, connection.ControlPanel.PanelType);
                Assert.Equal("Premier Elite 24", connection.PanelTypeFullName);

                var zones = connection.Commands.QueryZone(1, 3);
                Assert.Equal(new[] { TexecomZoneType.DelayA, TexecomZoneType.Instant, TexecomZoneType.notUsed }, zones.Select(z => z.ZoneType).ToArray());
                Assert.Equal(new[] { 1, 2 }, zones[1].Partitions);

                var status = connection.Commands.ReadZoneStatus(1, 3);
                Assert.Equal(new[] { 1, 2, 3 }, status.Select(z => z.ZoneNumber).ToArray());
                Assert.Contains(TexecomZoneStatus.Alarm, status[0].Statuses);
                Assert.False(status[0].IsBypassed);
                Assert.True(status[1].IsBypassed);
                Assert.True(status[2].IsTamper);
                connection.CloseConnection();
            }
        }
    }
}
