using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Calsavex.NIS.Client;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Essential.Integrations;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using Calsavex.NIS.Common.Listec;
using Xunit;

namespace Torlaren.Tests
{
    /// <summary>
    /// C3 device configuration in the client (015 device editors, parts D1 and D2).
    /// </summary>
    public class ClientDevicesTests
    {
        /// <summary>
        /// The uniqueness rules of the editors, through the Ascom messaging server's view model
        /// (AscomNISMPropViewModel) as AscomNISMPropControl builds it for a new server over the
        /// device tree's objects: another object's name, or its IP and port, are refused; a
        /// distinct name and address are accepted. The view models are internal to the client,
        /// and Mono cannot read a WPF assembly's friend list, so the test sets the form's
        /// properties by reflection and reads the errors through INotifyDataErrorInfo.
        /// </summary>
        [Fact]
        public void AnEditorRefusesAnotherObjectsNameOrAddressAndAcceptsDistinctOnes()
        {
            var existing = new SystemIP("NISM A", "10.0.0.5", 2022) { Id = 1 };
            var objects = new List<AppObject> { existing };
            Type viewModelType = typeof(ISetProp).Assembly.GetType("Calsavex.NIS.Client.AscomNISMPropViewModel", true);
            var added = (INotifyDataErrorInfo)Activator.CreateInstance(viewModelType, null, null, objects);

            string[] fields = { "Name", "IpAddress", "Port" };
            Fill(added, "NISM A", "10.0.0.5", "2022");
            Assert.All(fields, field => Assert.NotEmpty(added.GetErrors(field).Cast<string>()));

            Fill(added, "NISM B", "10.0.0.6", "2023");
            Assert.All(fields, field => Assert.Empty(added.GetErrors(field).Cast<string>()));
            Assert.False(added.HasErrors);

            // A cleared keep-alive is refused by its rule, not thrown at.
            viewModelType.GetProperty("KeepAliveConnection").SetValue(added, "");
            Assert.NotEmpty(added.GetErrors("KeepAliveConnection").Cast<string>());
        }

        /// <summary>
        /// Types the name, IP and port into the form, each raising its change as the view does.
        /// </summary>
        private static void Fill(object viewModel, string name, string ip, string port)
        {
            viewModel.GetType().GetProperty("Name").SetValue(viewModel, name);
            viewModel.GetType().GetProperty("IpAddress").SetValue(viewModel, ip);
            viewModel.GetType().GetProperty("Port").SetValue(viewModel, port);
        }

        /// <summary>
        /// The Listec CSV import as ConfigDevices runs it for a selected central: the wiring file
        /// gives line A and line B with their sensors, the zones under a zones group, and the
        /// board's fixed relays, inputs and main-board outputs, each group under the central.
        /// </summary>
        [Fact]
        public void TheListecCsvImportBuildsLinesSensorsZonesAndBoardElementsUnderTheCentral()
        {
            string file = Path.Combine(Path.GetTempPath(), "listec-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(file, new[]
            {
                ListecDeviceFileConfiguration.Header,
                "1;1;S-01;C1;Hall;Smoke;A/I;0001",
                "2;1;S-02;C1;Hall;Heat;A/I;0002",
                "3;2;S-03;C2;Store;Smoke;B/II;0003",
            });
            var central = new ListecCentral { Id = 1, Name = "Listec" };
            DeviceFileConfiguration fileConfiguration = new ListecDeviceFileConfiguration();

            Assert.True(fileConfiguration.LoadConfigurationFromFile(file));
            Assert.True(fileConfiguration.updateConfiguration(new List<AppObject> { central }, central, (text, percent) => { }));
            File.Delete(file);

            List<AppObject> objects = fileConfiguration.AppObjects;
            var lines = objects.OfType<ListecLine>().OrderBy(x => x.Nb).ToList();
            Assert.Equal(new[] { 1, 2 }, lines.Select(x => x.Nb));
            Assert.All(lines, x => Assert.Equal(central.Id, x.ParentId));
            var sensors = objects.OfType<ListecSensor>().OrderBy(x => x.Nb).ToList();
            Assert.Equal(new[] { 1, 2, 3 }, sensors.Select(x => x.Nb));
            Assert.Equal(new[] { lines[0].Id, lines[0].Id, lines[1].Id }, sensors.Select(x => x.ParentId));
            Assert.Equal(new[] { 1, 1, 2 }, sensors.Select(x => x.ZoneNb));
            Assert.Equal(lines[1].Name + "-S-03 3", sensors[2].Name);
            Assert.Equal("0003", sensors[2].Address);

            var groups = objects.OfType<ListecGroup>().ToDictionary(x => x.GroupType);
            Assert.All(groups.Values, x => Assert.Equal(central.Id, x.ParentId));
            var zones = objects.OfType<ListecZone>().OrderBy(x => x.Nb).ToList();
            Assert.Equal(new[] { 1, 2 }, zones.Select(x => x.Nb));
            Assert.Equal(new[] { "Hall", "Store" }, zones.Select(x => x.DeviceElementInformation));
            Assert.All(zones, x => Assert.Equal(groups[ListecElementType.Zone].Id, x.ParentId));
            Assert.Equal(16, objects.OfType<ListecRelay>().Count(x => x.ParentId == groups[ListecElementType.Relay].Id));
            Assert.Equal(4, objects.OfType<ListecInput>().Count(x => x.ParentId == groups[ListecElementType.Input].Id));
            Assert.Equal(new[] { 9, 10, 13, 14, 15, 16 }, objects.OfType<ListecMainBoardOutput>()
                .Where(x => x.ParentId == groups[ListecElementType.Output].Id).Select(x => x.Nb));
        }

        /// <summary>
        /// The Ascom messaging server's location import as ConfigDevices runs it: two rooms that
        /// each hold a bed of the same name keep a bed each. The server is made as the client
        /// receives it, deserialized without its constructor, whose state manager needs the
        /// server's logger.
        /// </summary>
        [Fact]
        public void TheAscomLocationImportKeepsSameNamedBedsUnderTheirOwnRooms()
        {
            string file = Path.Combine(Path.GetTempPath(), "ascom-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<Locations name=\"Ward\"><room name=\"R1\"><bed name=\"1\"/></room><room name=\"R2\"><bed name=\"1\"/></room></Locations>");
            var server = (AscomNismServer)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(AscomNismServer));
            server.Id = 1;
            var configuration = new Calsavex.NIS.Common.Essential.Integrations.ASCOM.NISM.AscomNismConfiguration();

            Assert.True(configuration.LoadConfigurationFromFile(file));
            Assert.True(configuration.updateConfiguration(new List<AppObject> { server }, server, (text, percent) => { }));
            File.Delete(file);

            var rooms = configuration.AppObjects.OfType<AscomNismRoom>().Select(x => x.Id);
            Assert.Equal(rooms, configuration.AppObjects.OfType<AscomNismBed>().Select(x => x.ParentId));
        }

        /// <summary>
        /// The Galaxy import from an exported folder as ConfigDevices runs it for a selected panel
        /// whose groups its editor made: group names are taken over, and detectors, outputs,
        /// keypads, door modules and readers are created under the panel from the rows of the
        /// flagged RIO modules, while a panel element that the export no longer lists is dropped.
        /// Importing the same folder again keeps every element, with its Id.
        /// </summary>
        [Fact]
        public void TheGalaxyFolderImportCreatesTheExportedElementsUnderThePanelAndKeepsThemOnReimport()
        {
            string folder = Path.Combine(Path.GetTempPath(), "galaxy-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            void Write(string name, params string[] rows) => File.WriteAllLines(Path.Combine(folder, name), new[] { "header" }.Concat(rows));
            Write("V6_Group.txt", "1,1,Ground floor");
            Write("V6_RIO.txt", "1,101,RIO,1", "2,102,RIO,0");
            Write("V6_Zone.txt", "1,1011,0,0,1,Front door,0,0,0,0,2", "2,1012,0,0,44,Key switch,0,0,0,0,2", "3,1021,0,0,1,Back door,0,0,0,0,2");
            Write("V6_RIOOutput.txt", "1,1011,Siren", "2,1021,Strobe");
            Write("V6_Keypad.txt", "1,10,Entrance keypad", "2,11,NULL");
            Write("V6_DCM.txt", "1,100,Door module,0,3");
            Write("V6_DCMReader.txt", "1,1001,Door reader,0,0,3");
            var galaxy = new Galaxy { Id = 1, Name = "Galaxy", Model = GalaxyModelType.C520 };
            var objects = new List<AppObject> { galaxy, new GalaxyOutput("Old output", 20, galaxy.Id) };
            objects.AddRange(GalaxyConfiguration.createGroups(galaxy));
            var configuration = new GalaxyConfiguration();

            Assert.True(configuration.updateConfiguration(objects, galaxy, folder, (text, percent) => { }));
            List<AppObject> result = configuration.appObjects;
            var ids = result.Select(x => x.Id).ToList();
            Assert.True(new GalaxyConfiguration().updateConfiguration(result, galaxy, folder, (text, percent) => { }));
            Directory.Delete(folder, true);

            Assert.Equal(ids, result.Select(x => x.Id));
            Assert.All(result.OfType<SystemElem>(), x => Assert.Equal(galaxy.Id, x.ParentId));
            Assert.Equal(32, result.OfType<GalaxyGroup>().Count());
            Assert.Equal("Ground floor", result.OfType<GalaxyGroup>().Single(x => x.PartitionNb == 1).Name);
            GalaxyDetector detector = result.OfType<GalaxyDetector>().Single();
            Assert.Equal(("Front door", 9, 2), (detector.Name, detector.DetectorNb, detector.PartitionNb));
            GalaxyOutput output = result.OfType<GalaxyOutput>().Single();
            Assert.Equal(("Siren", 13), (output.Name, output.Nb));
            GalaxyKeypad keypad = result.OfType<GalaxyKeypad>().Single();
            Assert.Equal(("Entrance keypad", 10), (keypad.Name, keypad.GalaxyKeypadNb));
            GalaxyDCMModule module = result.OfType<GalaxyDCMModule>().Single();
            Assert.Equal(("Door module", 1, 3), (module.Name, module.ModuleNb, module.PartitionNb));
            GalaxyDCMReader reader = result.OfType<GalaxyDCMReader>().Single();
            Assert.Equal(("Door reader", 1, 1, 3), (reader.Name, reader.ReaderNb, reader.DcmModuleNb, reader.PartitionNb));
        }
    }
}
