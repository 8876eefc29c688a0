/*
 * Edits a Galaxy detector's name, group and number, and shows the derived address and group name.
 * The constructor finds the parent Galaxy in the device list and uses it to bound the spinners.
 * Each spinner change writes straight back to the detector and recomputes the address or group
 * name. NewDevices rejects a detector whose number is already taken under the same parent, or that
 * fails the parent's range check, returning null after a message. Otherwise it returns the
 * detector alone in a list.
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
	public partial class GalaxyDetectorPropControl : UserControl, INewDevice
	{
		private GalaxyDetector detector;
		private List<AppObject> devices;

		/// <summary>
		/// Copies the detector's fields into the inputs; the group name starts as fixed text until
		/// the group spinner changes.
		/// </summary>
		private GalaxyDetector _Detector
		{
			set
			{
				this.detector = value;
				this.nTextBoxName.Value = this.detector.Name;
				this.nUpDownPartitionNb.Value = this.detector.PartitionNb;
				this.nUpDownNb.Value = this.detector.DetectorNb;
				this.nTextBoxGroupName.Value = "Grupa A1";
			}
		}

		public GalaxyDetectorPropControl()
		{
			this.InitializeComponent();

			this.nTextBoxName.Title = Translation.dictionary.Instance["Name"];
			this.nUpDownPartitionNb.Title = Translation.dictionary.Instance["Group"];
			this.nUpDownNb.Title = Translation.dictionary.Instance["Number"];
			this.GalaxyNumber.Title = Translation.dictionary.Instance["Address"];
			this.nTextBoxGroupName.Title = Translation.dictionary.Instance["Group"] + " " + Translation.dictionary.Instance["Name"];
		}
		Galaxy parent;

		public GalaxyDetectorPropControl(GalaxyDetector detector, List<AppObject> devices, bool isEditingAvaible) : this()
		{
			this._Detector = detector;
			this.DataContext = detector;
			this.devices = devices;
			// First throws if no device carries the detector's ParentId; the match serves as the
			// Galaxy parent for limits and addressing.
			this.parent = devices.First(x => x.Id == detector.ParentId) as Galaxy;
			this.nUpDownPartitionNb.Max = (int)parent.GalaxyInfoSystem.MaxGroup;
			// The number limit is 520 when the parent's Sw3_8IsOn flag is set, and 512 otherwise.
			this.nUpDownNb.Max = parent.Sw3_8IsOn ? 520 : 512;
			this.nUpDownNb.IsEnabled = isEditingAvaible;
			this.nUpDownPartitionNb.IsEnabled = true;
		}

		private void nUpDownPartitionNb_ValueChanged(object sender, TextChangedEventArgs e)
		{
			this.detector.PartitionNb = (int)this.nUpDownPartitionNb.Value;
			// A default group name is built from the number, then replaced by the name of a
			// GalaxyGroup in the list with the same PartitionNb, if one exists.
			this.nTextBoxGroupName.Value = Translation.dictionary.Instance["Group"] + " " + GalaxyConfiguration.getGroupName((int)this.nUpDownPartitionNb.Value);
			GalaxyGroup galaxyGroup = devices.Where(ob => ob is GalaxyGroup && (ob as GalaxyGroup).PartitionNb == this.detector.PartitionNb).Select(ob => ob as GalaxyGroup).FirstOrDefault();
			if (galaxyGroup != null)
				nTextBoxGroupName.Value = galaxyGroup.Name;
		}

		private void nUpDownNb_ValueChanged(object sender, TextChangedEventArgs e)
		{
			int value = (int)this.nUpDownNb.Value;
			this.detector.DetectorNb = value;

			if (value >= 1)
			{
				// The protocol helper takes a zero-based index, so number 1 is passed as 0.
				// Numbers below 1 still update DetectorNb but leave the address and range note
				// untouched.
				this.GalaxyNumber.Value = GalaxyProtocol.GetDetectorNumber(value - 1, this.parent);
				this.info.Content = parent.GalaxyInfoSystem.InputValidation(detector.DetectorNb, parent) ? "" : Translation.dictionary.Instance["Element out of range"];
			}
		}

		public List<AppObject> NewDevices
		{
			get
			{
				// Duplicates are matched on ParentId and DetectorNb only; the group plays no part.
				if (this.devices.Cast<AppObject>().Where(ob => ob is GalaxyDetector && ((GalaxyDetector)ob).ParentId == detector.ParentId && ((GalaxyDetector)ob).DetectorNb == detector.DetectorNb).Any())
				{
					MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"]);
					return null;
				}
				if (!parent.GalaxyInfoSystem.InputValidation(detector.DetectorNb, parent))
				{
					MessageWindow.Show(Translation.dictionary.Instance["Element out of range"]);
					return null;
				}
				return new List<AppObject>() { detector };
			}
		}
	}
}
