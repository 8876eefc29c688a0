/*
 * Edits a Galaxy output's name and number, and shows its address derived from the parent Galaxy.
 * The constructor looks up the parent in the device list, and each number change writes to the
 * output and refreshes the address. NewDevices returns the output in a one-item list unless
 * another output under the same parent has the same number, in which case it shows a message and
 * returns null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using NUpDown = CustomControls.NUpDown;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Controls;

namespace Calsavex.NIS.Client
{
	public partial class GalaxyOutputPropControl : UserControl, INewDevice
	{
		private GalaxyOutput galaxyOutput;
		private List<AppObject> devices;

		private GalaxyOutput _galaxyOutput
		{
			set
			{
				this.galaxyOutput = value;
				this.nTextBoxName.Value = this.galaxyOutput.Name;
				this.nUpDownNb.Value = this.galaxyOutput.Nb;
			}
		}

		public GalaxyOutputPropControl()
		{
			this.InitializeComponent();
			this.nTextBoxName.Title = Translation.dictionary.Instance["Name"];
			this.nUpDownNb.Title = Translation.dictionary.Instance["Number"];
			this.GalaxyNumber.Title = Translation.dictionary.Instance["Address"];

		}
		Galaxy parent;
		public GalaxyOutputPropControl(GalaxyOutput co, List<AppObject> devices) : this()
		{
			this._galaxyOutput = co;
			this.DataContext = galaxyOutput;
			this.devices = devices;
			// First throws if no device has the output's ParentId.
			this.parent = devices.First(x => x.Id == galaxyOutput.ParentId) as Galaxy;
		}

		private void nUpDownNb_ValueChanged(object sender, TextChangedEventArgs e)
		{
			int value = (int)this.nUpDownNb.Value;
			this.galaxyOutput.Nb = value;

			if (value >= 1)
			{
				// Unlike the detector control, the one-based number is passed to the address
				// helper unchanged; values below 1 update Nb only.
				this.GalaxyNumber.Value = GalaxyProtocol.getGalaxyOutputAdress(value, this.parent);
			}
		}

		public List<AppObject> NewDevices
		{
			get
			{
				if (this.devices.Cast<AppObject>().Where(ob => ob is GalaxyOutput && ((GalaxyOutput)ob).ParentId == galaxyOutput.ParentId && ((GalaxyOutput)ob).Nb == galaxyOutput.Nb).Any())
				{
					MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"]);
					return null;
				}
				else
				{
					return new List<AppObject>() { galaxyOutput };
				}
			}
		}
	}
}
