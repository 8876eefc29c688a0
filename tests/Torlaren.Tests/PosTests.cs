using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Quasaren.Pos;
using Quasaren.Pos.PosDevice;
using Quasaren.Pos.PosDevice.Posnet;
using Xunit;

namespace Torlaren.Tests
{
    public class PosTests
    {
        private static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void PosnetFramesFromAFiscalPrinterOnLoopbackFillTheOpenReceipt()
        {
            var printer = new TcpListener(IPAddress.Loopback, 0);
            printer.Start();
            var lan = new LanPort { _IpAddress = "127.0.0.1", _Port = ((IPEndPoint)printer.LocalEndpoint).Port };
            var pos = new Pos(1, "Kasa 1", lan, new ComPort(true), null, false, false, true, new List<string>(), '\r', "", "POSNET", "");
            pos.Connect();
            try
            {
                using (TcpClient connection = printer.AcceptTcpClient())
                {
                    byte[] frames = Encoding.GetEncoding(1250).GetBytes("30\t1\r\n0\t5900\t0\tMleko łaciate\t2000\t349\t698\r\n0\t5901\t0\tChleb\t1000\t450\t450\r\n");
                    connection.GetStream().Write(frames, 0, frames.Length);
                    WaitFor(() => pos.receipt != null && pos.receipt.Count == 3);
                }
            }
            finally
            {
                pos.Disconnect();
                printer.Stop();
            }

            Assert.Equal(Posnet.PosnetFrameType.SaleBegin, Posnet.GetFrameType(pos.receipt[0].Line));
            string sale = pos.receipt[1].Line.Trim();
            Assert.Equal(Posnet.PosnetFrameType.ReceiptSale, Posnet.GetFrameType(sale));
            Assert.Equal("Mleko łaciate", sale.Split('\t')[3]);
            string shown = Posnet.PosnetFrameParser(sale);
            Assert.Contains("PLU: 5900", shown);
            Assert.Contains("Mleko łaciate", shown);
            Assert.Equal("5901", pos.receipt[2].Line.Split('\t')[1]);
        }

        [Fact]
        public void PosnetFrameTypesComeFromTheFirstFieldOnly()
        {
            Assert.Equal(Posnet.PosnetFrameType.ReceiptCompleted, Posnet.GetFrameType("2\t698\t698\t17\t3"));
            Assert.Equal(Posnet.PosnetFrameType.Unsuported, Posnet.GetFrameType("2"));
            Assert.Equal(Posnet.PosnetFrameType.Unsuported, Posnet.GetFrameType("x\t1"));
            Assert.Equal((Posnet.PosnetFrameType)99, Posnet.GetFrameType("99\t1"));
            Assert.Equal("9\tbad", Posnet.PosnetFrameParser("9\tbad"));
            Assert.Equal("7", Posnet.GetCashier(new List<Receipt_line_and_date> { new Receipt_line_and_date("4\t1250\t7") }));
        }

        [Fact]
        public void PosnetSaleAfterAnEmptyLineKeepsItsDiscount()
        {
            var pos = new Pos(true);
            pos.receipt = new List<Receipt_line_and_date> { new Receipt_line_and_date("30\t1"), new Receipt_line_and_date("\n"),
                new Receipt_line_and_date("0\t5900\t0\tMleko\t1000\t349\t349"), new Receipt_line_and_date("50\t0\t0\t1\tP\t150"), new Receipt_line_and_date("2\t349\t349\t17\t3") };
            PosnetDbManager.WritePosnetToDB(pos.receipt, 4711, pos);
            var sql = (IEnumerable<string>)typeof(Pos_engine).GetField("SQLBuffer").GetValue(Pos_engine.Instance);
            Assert.Contains(sql, s => s.Contains("(4711,5900,'Mleko'") && s.Contains(",1.5,'P',"));
        }

        [Fact]
        public void TextConditionsMatchAnyOfTheirEntriesIgnoringCase()
        {
            Assert.True("Mleko 2%".IsSourcMatchTextCondition("chleb;MLEKO"));
            Assert.False("Woda".IsSourcMatchTextCondition("chleb;mleko"));
            Assert.True("Woda".IsSourcMatchTextCondition(null));
        }

        [Fact]
        public void ANumberOkResponseSplitAcrossSegmentsIsReadWhole()
        {
            var reader = new TcpListener(IPAddress.Loopback, 7700);
            reader.Start();
            try
            {
                Type type = typeof(Pos).Assembly.GetType("Quasaren.Pos.PosDevice.ANPR_NumberOK");
                object anpr = Activator.CreateInstance(type, new LanPort { _IpAddress = "127.0.0.1" });
                using (TcpClient connection = reader.AcceptTcpClient())
                {
                    byte[] text = Encoding.UTF8.GetBytes("ChannelIndex=0\u0005Text=WX12345");
                    byte[] packet = new byte[8 + text.Length];
                    BitConverter.GetBytes(1).CopyTo(packet, 0);
                    BitConverter.GetBytes(text.Length).CopyTo(packet, 4);
                    text.CopyTo(packet, 8);
                    NetworkStream stream = connection.GetStream();
                    stream.Write(packet, 0, 20);
                    var rest = new Thread(() => { Thread.Sleep(300); stream.Write(packet, 20, packet.Length - 20); });
                    rest.Start();
                    Assert.True((bool)type.GetMethod("ReadIsGood").Invoke(anpr, null));
                    rest.Join();
                    Assert.EndsWith("Text=WX12345", (string)type.GetProperty("LastDataResponse").GetValue(anpr));
                }
                type.GetMethod("Close", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(anpr, null);
            }
            finally
            {
                reader.Stop();
            }
        }

        [Fact]
        public void NumberOkMessagesGiveThePlateItsStateListAndDirection()
        {
            char sep = (char)5;
            string message = string.Join(sep.ToString(), "ChannelIndex=0", "State=Detected", "Text=WX12345", "Country=PL",
                "EtalonId=4", "PassMode=1", "uMovementType=2", "ZoneIndex=0", "Owner=Kowalski");
            var anpr = new ANPR_message(message, 0);

            Assert.Equal(NumberOkFrameType.Detected, anpr.FrameType);
            Assert.Equal("WX12345", anpr.plate);
            Assert.Equal("PL", anpr.country);
            Assert.Equal(NumberOkAccessor.White, anpr.Accessor);
            Assert.Equal(NumberOkDirection.In, anpr.nod);
            Assert.Equal("4", anpr.database);
            Assert.Equal("Kowalski", anpr.EtalonDescription);
            Assert.Equal("PL", new ANPR_message(message.Replace("Country=PL", "PlateCountry=PL"), 0).country);

            var other = new ANPR_message(message.Replace("ChannelIndex=0", "ChannelIndex=1"), 0);
            Assert.Equal(NumberOkFrameType.None, other.FrameType);
            Assert.Equal("", other.plate);
        }
    }
}
