/*
 * Edits the properties of a PolonInput in a WPF panel. The parameterless constructor titles the
 * name, type and loop fields, disables them and adds one type entry. The data constructor binds
 * the panel to the input and unlocks the name field. NewDevices hands back the input for creation
 * only if no equal input exists. The name handlers keep the " - " separator out of typed names and
 * fill in a default when the name is left blank.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// Логика взаимодействия для PolonInputPropControl.xaml
	/// </summary>
	public partial class PolonInputPropControl : UserControl, INewDevice
	{
		private PolonInput polonInput;
		private List<AppObject> appObjects;
		/// <summary>
		/// Translated label of the only type entry; OnSetType selects it by this same text.
		/// </summary>
		private readonly string sControlInput = Translation.dictionary.Instance[PolonIOType.RELE_INPUT.ToString()];

		public PolonInputPropControl()
		{
			InitializeComponent();

			nTextBoxName.Title = Translation.dictionary.Instance["Name"];
			nTextBoxName.IsEnabled = false;

			nComboType.Title = Translation.dictionary.Instance["Type"];
			nComboType.IsEnabled = false;

			nUpDownLoop.Title = Translation.dictionary.Instance["Loop number"];
			nUpDownLoop.IsEnabled = false;

			nComboType.Items.Add(sControlInput);
		}

		public PolonInputPropControl(PolonInput polonInput, List<AppObject> appObjects) : this()
		{
			DataContext = polonInput;
			this.polonInput = polonInput;
			this.appObjects = appObjects;

			// Names already containing " - " stay read-only, since the text handler would rewrite
			// them.
			if (!polonInput.Name.Contains(" - "))
			{
				nTextBoxName.IsEnabled = true;
			}

			OnSetType();
		}

		private void OnSetType()
		{
			if (polonInput.IOType == PolonIOType.RELE_INPUT)
			{
				NComboBox.SelectItem(nComboType, sControlInput);
			}

			// SPDet is hidden whatever the type is.
			SPDet.Visibility = Visibility.Collapsed;
		}

		#region INewDevice Members

		public List<AppObject> NewDevices
		{
			get
			{
				// An input counts as a duplicate when ParentId, LoopNb and IOType all match; any
				// such match blocks creation.
				if (appObjects.Cast<AppObject>().Where(ob => ob is PolonInput &&
					((PolonInput)ob).ParentId == polonInput.ParentId &&
					((PolonInput)ob).LoopNb == polonInput.LoopNb &&
					((PolonInput)ob).IOType == polonInput.IOType).Any())
				{
					MessageWindow.Show(Translation.dictionary.Instance["Input already exists"]);
					// Returns null instead of a list after warning the user.
					return null;
				}
				return new List<AppObject> { polonInput };
			}
		}

		#endregion INewDevice Members

		private void nComboType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			OnSetType();
		}

		private void nTextBoxName_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (nTextBoxName.Value.Contains(" - "))
			{
				// For example, "A - B" becomes "A  B" (two spaces).
				string result = nTextBoxName.Value.Replace(" - ", "  ");
				nTextBoxName.Value = result;
			}
		}

		private void nTextBoxName_LostFocus(object sender, RoutedEventArgs e)
		{
			// Whitespace-only names are also replaced by the translated default.
			if (string.IsNullOrWhiteSpace(nTextBoxName.Value))
			{
				nTextBoxName.Value = Translation.dictionary.Instance["Input"];
				MessageWindow.Show(Translation.dictionary.Instance["Name of the input is empty. Default name will be set."]);
			}
		}
	}
}
