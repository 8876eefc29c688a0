using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Calsavex.NIS.Client;
using Calsavex.NIS.Common;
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
    }
}
