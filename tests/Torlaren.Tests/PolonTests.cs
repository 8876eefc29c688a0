using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Calsavex.NIS.Common;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P4000;
using Torlaren.Integrations.Polon.P6000;
using Xunit;

namespace Torlaren.Tests
{
    public class PolonTests
    {
        const string Export = @"<setup><system>
  <zones>
    <zone><nr>1</nr><variant>A</variant><description>Hall</description></zone>
    <zone><nr>2</nr><variant>B</variant></zone>
  </zones>
  <modules>
    <module><id>m1</id><nr>3</nr><node>1</node><type>65</type>
      <lines><line><nr>1</nr></line></lines>
      <inputs><input><id>7</id><nr>1</nr><zone>1</zone></input></inputs>
      <outputs><output><id>9</id><nr>1</nr><group>2</group></output></outputs>
    </module>
  </modules>
  <lines><line><nr>1</nr><type>0</type><descripton>Ring</descripton></line></lines>
  <line_elements>
    <line_element><id>e1</id><line>1</line><nr>5</nr><serial_nr>S5</serial_nr><zone>1</zone></line_element>
    <line_element><id>e2</id><line>1</line><nr>6</nr><serial_nr>S6</serial_nr><zone>2</zone></line_element>
  </line_elements>
</system></setup>";

        [Fact]
        public void ConfigurationExportLoadsIntoZonesModulesLinesAndElements()
        {
            var doc = new XmlDocument();
            doc.LoadXml(Export);

            var zones = SerializationTool.ConvertNode<List<XmlPolonZone>>(doc.SelectSingleNode("//setup/system/zones"));
            var modules = SerializationTool.ConvertNode<List<XmlPolonModule>>(doc.SelectSingleNode("//setup/system/modules"));
            var lines = SerializationTool.ConvertNode<List<XmlPolonLine>>(doc.SelectSingleNode("//setup/system/lines"));
            var elements = SerializationTool.ConvertNode<List<XmlPolonLineElement>>(doc.SelectSingleNode("//setup/system/line_elements"));
            var missing = SerializationTool.ConvertNode<List<XmlPolonNode>>(doc.SelectSingleNode("//setup/system/nodes"));

            Assert.Equal(new[] { "Hall", "Zone 2" }, zones.Select(z => z.Description));
            var module = Assert.Single(modules);
            Assert.Equal(3, module.ModuleNumber);
            Assert.Equal("65", module.ModuleType);
            Assert.Equal(1, Assert.Single(module.ModuleLineNumbers).Number);
            Assert.Equal(7, Assert.Single(module.ModuleInputs).Id);
            Assert.Equal(9, Assert.Single(module.ModuleOutputs).Id);
            Assert.Equal("Ring", Assert.Single(lines).Description);
            Assert.Equal(new[] { 5, 6 }, elements.Select(e => e.ElementNumber));
            Assert.Equal(new[] { 1, 2 }, elements.Select(e => e.ZoneNumber));
            Assert.Empty(missing);
        }

        [Fact]
        public void ModbusAddressesFollowTheElementKind()
        {
            var zone = Config6000ElemModbus.CreateModbusForZone(24751);
            Assert.Equal(new object[] { (byte)8, (ushort)0, (ushort)32768 },
                new object[] { zone.SlaveUnitId, zone.RegisterAddress, zone.DamageRegisterAddress });

            var module = Config6000ElemModbus.CreateModbusForCentralModule("65", 3);
            Assert.Equal(new object[] { (byte)17, (ushort)16642, (ushort)16642 },
                new object[] { module.SlaveUnitId, module.RegisterAddress, module.DamageRegisterAddress });

            var element = Config6000ElemModbus.CreateModbusForLinearElement(102, 5);
            Assert.Equal(new object[] { (byte)4, (byte)22, (ushort)516, (ushort)772 },
                new object[] { element.SlaveUnitId, element.ExtendSlaveUnitId, element.RegisterAddress, element.DamageRegisterAddress });

            var line = Config6000ElemModbus.CreateModbusForLine(792, 1);
            Assert.Equal((ushort)1816, line.RegisterAddress);
            Assert.Null(Config6000ElemModbus.CreateModbusForLine(1, 2));

            var input = Config6000ElemModbus.CreateModbusForInput(0, 32005);
            Assert.Equal(new object[] { (byte)14, (ushort)5, (ushort)32773 },
                new object[] { input.SlaveUnitId, input.RegisterAddress, input.DamageRegisterAddress });
        }

        [Fact]
        public void Pmc4000FrameCarriesABccThatItsCheckAccepts()
        {
            var frame = PMC_4000.CreateDataFrameWithBBC(Encoding.ASCII.GetBytes("A"));

            Assert.Equal(new byte[] { 2, (byte)'A', 3, (byte)'4', (byte)'2' }, frame);
            Assert.True(PMC_4000.CheckBCC(frame));
            frame[1] = (byte)'B';
            Assert.False(PMC_4000.CheckBCC(frame));
        }

        [Fact]
        public void ElementStateBitsDecode()
        {
            var state = new ElementState(1 | 8 | 32 | 2048);
            Assert.True(state.ElementExist);
            Assert.True(state.Alarm && state.DeviceOn && state.Test && state.Replace);
            Assert.False(state.Damage || state.Bypass || state.Service || state.PreAlarmSmoke);

            Assert.False(new ElementState(65535).ElementExist);
        }

        [Fact]
        public void CentralStateDecodesAShortRegisterBlock()
        {
            var state = new CentralState(new int[] { 0, 1, 0, 0, 4 });
            Assert.True(state.Alarm);
            Assert.False(state.Committing);
        }

        [Fact]
        public void RegisterInputReportsTheWorkingState()
        {
            Assert.True(new RegisterInputInformation(1).CentralState);
        }

        [Fact]
        public void FireDetectorOffersTheSmokePreAlarmLog()
        {
            Assert.Contains(Logs.Enum.LogType.prealarmSmoke, new Polon6000FireDetector().PossibleLogTypes);
        }
    }
}
