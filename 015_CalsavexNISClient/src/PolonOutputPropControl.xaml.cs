/*
 * Edits one Polon central output: the name can be changed, while the type and loop number are
 * shown but disabled. The type combo is selected from the output's runtime class. Switching the
 * type replaces the output with a new object of the other class that copies the name, number,
 * parent and loop. NewDevices writes the fields back and returns the output as a one-item list. It
 * returns null when another output with the same parent, number, loop and IO type already exists.
 */
namespace Calsavex.NIS.Client
{
	using Calsavex.NIS.Client.Controls;
	using Calsavex.NIS.Common;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using Translation;

	public partial class PolonOutputPropControl : UserControl, INewDevice
	{
		#region Fields
		/// <summary>
		/// These translated labels are both the combo items and the values the handlers compare
		/// against, so both sides use the same text.
		/// </summary>
		private string sRelayOutput = dictionary.Instance[PolonIOType.POTENTIAL_RELAY_OUTPUT.ToString()];
		private string sPotentialOutput = dictionary.Instance[PolonIOType.POTENTIAL_OUTPUT.ToString()];

		private PolonOutput polonOutput;
		private List<AppObject> appObjects;
		#endregion Fields

		#region Constructors
		public PolonOutputPropControl()
		{
			InitializeComponent();
			nTextBoxName.Title = dictionary.Instance["Name"];
			nTextBoxName.IsEnabled = true;
			nComboType.Title = dictionary.Instance["Type"];
			nComboType.IsEnabled = false;
			nUpDownLoop.Title = dictionary.Instance["Loop number"];
			nUpDownLoop.IsEnabled = false; 

			nComboType.Items.Add(sRelayOutput);
			nComboType.Items.Add(sPotentialOutput);
		}
		public PolonOutputPropControl(PolonOutput polonOutput, List<AppObject> appObjects) : this()
		{
            DataContext = polonOutput;
			this.polonOutput = polonOutput;
			this.appObjects = appObjects;
			OnSetType();
		}

		private void OnSetType()
		{
			if (polonOutput is PolonCentralOutputPotential)
				NComboBox.SelectItem(nComboType, sPotentialOutput);
			else
				NComboBox.SelectItem(nComboType, sRelayOutput);
		}

		public List<AppObject> NewDevices
		{
			get
			{
				polonOutput.Name = nTextBoxName.Value;
				polonOutput.LoopNb = (int)nUpDownLoop.Value;
				if (appObjects.Cast<AppObject>().Where(ob => ob is PolonOutput && (ob as PolonOutput).ParentId == polonOutput.ParentId
					&& (ob as PolonOutput).Nb == polonOutput.Nb && (ob as PolonOutput).LoopNb == polonOutput.LoopNb
					&& (ob as PolonOutput).IOType == polonOutput.IOType).Any())
				{
					MessageWindow.Show(dictionary.Instance["Output already exists"]);
					return null;
				}
				return new List<AppObject>() { this.polonOutput };
			}
		}

		private void nComboType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Returns when the selection already matches the object's class, for example relay
			// selected on a relay output. This also keeps the OnSetType call below from rebuilding
			// the object a second time.
			if ((nComboType.SelectedValue.ToString() == sRelayOutput) != (polonOutput is PolonCentralOutputPotential))
				return;
			if (nComboType.SelectedValue.ToString() == sRelayOutput)
				polonOutput = new PolonCentralOutputRelay(polonOutput.Name, polonOutput.Nb, polonOutput.ParentId, polonOutput.LoopNb, PolonIOType.POTENTIAL_RELAY_OUTPUT);
			else
				polonOutput = new PolonCentralOutputPotential(polonOutput.Name, polonOutput.Nb, polonOutput.ParentId, polonOutput.LoopNb, PolonIOType.POTENTIAL_OUTPUT);
			OnSetType();
		}

		private void nTextBoxName_LostFocus(object sender, RoutedEventArgs e)
		{
			// Replaces a blank name with the default and tells the user.
			if (string.IsNullOrWhiteSpace(nTextBoxName.Value))
			{
				nTextBoxName.Value = dictionary.Instance["Output"];
				MessageWindow.Show(dictionary.Instance["Name of the output is empty. Default name will be set."]);
			}
		}

		#endregion Constructors
	}
}
