using System.Linq;
using System.Xml;
using Calsavex.NIS.Client.Devices.PolonFactory.P6000;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// The client's Polon 6000 imports beneath their WPF host: the import factories and builders
    /// keep the device configuration screen in fields, which Mono cannot load, so the readings they
    /// start with are run here: an exported file, and a configuration downloaded from the panel.
    /// </summary>
    public class ClientShellTests
    {
        const string Export = @"<setup><crc>AB12</crc><system>
  <zones><zone><nr>1</nr><variant>A</variant><description>Hall</description></zone></zones>
  <nodes><node><id>1</id><description>Main</description></node></nodes>
  <modules><module><id>m1</id><nr>3</nr><node>1</node><type>65</type><lines><line><nr>1</nr></line></lines></module></modules>
  <lines><line><nr>1</nr><type>0</type><descripton>Ring</descripton></line></lines>
  <line_elements>
    <line_element><id>e1</id><line>1</line><nr>5</nr><serial_nr>01A5</serial_nr><zone>1</zone></line_element>
    <line_element><id>e2</id><line>1</line><nr>6</nr><serial_nr>61B0</serial_nr><zone>1</zone><mgl_mask>5</mgl_mask><mpwd_mask>0</mpwd_mask>
      <inputs><input><id>1</id><nr>1</nr></input><input><id>2</id><nr>2</nr></input><input><id>3</id><nr>3</nr></input><input><id>4</id><nr>4</nr></input></inputs>
      <outputs><output><id>5</id><nr>1</nr></output><output><id>6</id><nr>2</nr></output></outputs>
    </line_element>
  </line_elements>
</system></setup>";

        [Fact]
        public void Polon6000ExportIsReadWithTheMaskedInputsAndOutputsDropped()
        {
            var doc = new XmlDocument();
            doc.LoadXml(Export);

            var setup = XMLPolon6000SetupSystem.CreateNew(doc);

            Assert.False(setup.HasSerializationError);
            Assert.Equal("AB12", setup.CRCValue);
            Assert.Equal("Hall", Assert.Single(setup.XMLZoneList).Description);
            Assert.Equal(1, Assert.Single(setup.XMLNodeList).Id);
            Assert.Equal("65", Assert.Single(setup.XMLmodList).ModuleType);
            Assert.Equal(1, Assert.Single(setup.XMLLineList).LogicalLineNumber);
            // A UCS element keeps input 1 and the inputs whose mask bit is set (mask 5: inputs 2
            // and 4), and the outputs whose bit is set (output 1).
            var ucs = setup.XMLLineElementList.Single(e => e.Id == "e2");
            Assert.Equal(new[] { 1, 2, 4 }, ucs.LineElementInputs.Select(i => i.InputNumber));
            Assert.Equal(new[] { 1 }, ucs.LineElementOutputs.Select(o => o.LogicalOutputNumber));

            // An export without its checksum is marked faulty; what was read before it stays.
            var broken = new XmlDocument();
            broken.LoadXml(Export.Replace("<crc>AB12</crc>", ""));
            var faulty = XMLPolon6000SetupSystem.CreateNew(broken);
            Assert.True(faulty.HasSerializationError);
            Assert.Equal(2, faulty.XMLLineElementList.Count);
            Assert.Empty(faulty.XMLZoneList);
        }

        [Fact]
        public void Polon6000ConfigurationDownloadedFromThePanelIsReadFromItsNodes()
        {
            var doc = new XmlDocument();
            doc.LoadXml(@"<setup><system>
  <zones><zone><nr>1</nr><description>Hall</description></zone><zone><nr>3</nr></zone></zones>
  <modules><module><id>7</id><nr>3</nr><type>65</type>
    <inputs><input><id>11</id><nr>1</nr><zone>3</zone></input></inputs></module></modules>
  <line_elements>
    <line_element><id>e1</id><line>1</line><nr>5</nr><serial_nr>01A5</serial_nr><zone>1</zone></line_element>
    <line_element><id>e2</id><line>2</line><nr>1</nr><serial_nr>01A6</serial_nr></line_element>
  </line_elements>
</system></setup>");

            var setup = Polon6000SetupSystem.CreateNew(doc);

            Assert.Equal(new[] { ("e1", 1, 5, 1), ("e2", 2, 1, 0) },
                setup.configElementList.Select(e => (e.BaseParam.Id, e.BaseParam.Line, e.BaseParam.Nr, e.BaseParam.ZoneNb)));
            // A zone without a description is named after its number.
            Assert.Equal(new[] { "Hall", Translation.dictionary.Instance["Zone"] + " 3" }, setup.setupZones.Select(z => z.descripton));
            var module = Assert.Single(setup.modliststs);
            Assert.Equal(((byte)65, (ushort)3, (ushort)3), (module.type, module.nr, Assert.Single(module.inputs).zone));
        }
    }
}
