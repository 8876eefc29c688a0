/*
 * Edits the settings of a DSC alarm central: name, COM port, baud rate, central type, module and
 * user code. The type combo drives the other fields. Choosing a type refills the module and
 * baud-rate lists and shows or hides the user code. Assigning Central loads an existing object
 * into the fields and locks type, module and baud rate. Reading Central checks AllSet, then
 * SetProp writes the fields back, building a new DSC4401, DSC5401 or DSCIT100 from the module
 * choice when no object was loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Calsavex.NIS.Common;
using NUpDown = CustomControls.NUpDown;
using Calsavex.NIS.Client.Controls;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// Interaction logic for DSCPropControl.xaml
	/// </summary>
	public partial class DSCPropControl : UserControlWithValidationInfo, ISetProp
	{
		/// <summary>
		/// Stays null until Central is assigned; SetProp then either creates it from the selected
		/// module or updates it in place.
		/// </summary>
		private DSC central;
		/// <summary>
		/// Module labels shown in the module combo; SetProp compares the selected value against
		/// them to decide which subclass to build.
		/// </summary>
		private string pc4401 = "PC4401";
		private string pc5401 = "PC5401";
		private string it100 = "IT100";

		public DSCPropControl()
		{
			this.InitializeComponent();

			this.nTextBoxName.Title = Translation.dictionary.Instance["Name"];
			this.nUpDownCom.Title = Translation.dictionary.Instance["COM"];
			this.nUpDownCom.Min = 1;
			this.nUpDownCom.Max = 1000;
			this.nComboBoxBoundRate.Title = Translation.dictionary.Instance["Baud rate"];
			// An empty type fills the full lists: both 4800 and 9600 baud here, and all three
			// modules below.
			this.FillBoundRateCombo(string.Empty);
			this.nComboBoxCentType.Title = Translation.dictionary.Instance["Central type"];
			this.FillCentralTypeCombo();
			this.nComboBoxCentType.IsReadOnly = true;
			this.nComboBoxModule.Title = Translation.dictionary.Instance["Module"];
			this.FillModuleCombo(string.Empty);
			this.nTextBoxPasswordUserCode.Title = Translation.dictionary.Instance["User code"];

			this.setBinding(this.nTextBoxName);
		}

		public DSCPropControl(DSC central) : this()
		{
			this.Central = central;
		}

		public DSCPropControl(DSC central, List<AppObject> appObjects) : this(central)
		{
			// Replaces the name field's validator with one built from the central's Id and the
			// list of application objects.
			this.nTextBoxName.validation = new Calsavex.NIS.Client.CustomValidation.AppObjectNameValidation(central.Id, appObjects);
		}

		private void FillModuleCombo(string centralType)
		{
			// Skips the rebuild when the item count already equals what the requested type yields,
			// so the current selection survives. The expected counts are 3 for an empty type, 1
			// for PC4401 and 2 otherwise, and only the counts are compared, not the items.
			if ((centralType == string.Empty && this.nComboBoxModule.Items.Count == 3) ||
				(centralType == DSCCentralType.PC4401.ToString() && this.nComboBoxModule.Items.Count == 1) ||
				(centralType != DSCCentralType.PC4401.ToString() && this.nComboBoxModule.Items.Count == 2))
			{
				return;
			}

			this.nComboBoxModule.Items.Clear();

			// PC4401 gets only its own module, and every other type gets PC5401 and IT100.
			if (centralType == string.Empty || centralType == DSCCentralType.PC4401.ToString())
			{
				this.nComboBoxModule.Items.Add(this.pc4401);
			}

			if (centralType == string.Empty || centralType != DSCCentralType.PC4401.ToString())
			{
				this.nComboBoxModule.Items.Add(this.pc5401);
				this.nComboBoxModule.Items.Add(this.it100);
			}
		}

		private void FillCentralTypeCombo()
		{
			this.nComboBoxCentType.Items.Clear();
			foreach (string type in Enum.GetNames(typeof(DSCCentralType)))
			{
				this.nComboBoxCentType.Items.Add(type);
			}
		}

		private void FillBoundRateCombo(string centralType)
		{
			// Clearing drops the selection, so the type handler reselects index 0 afterwards. The
			// result is 4800 for PC4401 and 9600 for other types.
			this.nComboBoxBoundRate.Items.Clear();

			if (centralType == string.Empty || centralType == DSCCentralType.PC4401.ToString())
			{
				this.nComboBoxBoundRate.Items.Add("4800");
			}

			if (centralType == string.Empty || centralType != DSCCentralType.PC4401.ToString())
			{
				this.nComboBoxBoundRate.Items.Add("9600");
			}
		}

		public DSC Central
		{
			get
			{
				// Reading has side effects. Once every required field is set, SetProp creates or
				// updates the stored object before it is returned; otherwise the user is told and
				// null comes back.
				if (this.AllSet)
				{
					this.SetProp();
					return this.central;
				}
				else
				{
					MessageWindow.Show(Translation.dictionary.Instance["Set all fields"]);
					return null;
				}
			}
			set
			{
				// The value must be non-null, because its fields are read right away. The module
				// is picked from the runtime subclass, and anything other than DSC4401 or DSC5401
				// is shown as IT100.
				this.central = value;
				this.DataContext = value;
				this.nTextBoxName.Value = central.Name;
				this.nUpDownCom.Value = central.Com;
				NComboBox.SelectItem(this.nComboBoxBoundRate, central.BaudRate.ToString());
				NComboBox.SelectItem(this.nComboBoxCentType, central.CentralType.ToString());

				if (central is DSC4401)
				{
					NComboBox.SelectItem(this.nComboBoxModule, this.pc4401);
				}
				else
				if (central is DSC5401)
				{
					NComboBox.SelectItem(this.nComboBoxModule, this.pc5401);
				}
				else
				{
					NComboBox.SelectItem(this.nComboBoxModule, this.it100);
				}

				// PC4401 has no user code, so the field is hidden and left unfilled; SetProp later
				// skips it because it is not visible.
				if (central.CentralType.ToString() == DSCCentralType.PC4401.ToString())
				{
					this.nTextBoxPasswordUserCode.Visibility = Visibility.Collapsed;
				}
				else
				{
					this.nTextBoxPasswordUserCode.Visibility = Visibility.Visible;
					this.nTextBoxPasswordUserCode.Value = central.DecryptedUserCode;
				}

				// An existing central keeps its type, module and baud rate; only name, COM and
				// user code stay editable.
				this.nComboBoxCentType.IsEnabled = false;
				this.nComboBoxModule.IsEnabled = false;
				this.nComboBoxBoundRate.IsEnabled = false;
			}
		}

		public bool AllSet
		{
			// COM and user code are not checked here; the COM spinner is instead bounded to 1–1000
			// in the constructor.
			get { return (!string.IsNullOrWhiteSpace(this.nTextBoxName.Value) && this.nComboBoxBoundRate.SelectedIndex != -1 && this.nComboBoxCentType.SelectedIndex != -1 && this.nComboBoxModule.SelectedIndex != -1); }
		}

		public void SetProp()
		{
			// With no loaded object, one is built whose subclass matches the module label, and the
			// baud rate is parsed from the selected combo string.
			if (this.central == null)
			{
				if ((string)this.nComboBoxModule.SelectedValue == this.pc4401)
				{
					this.central = new DSC4401(this.nTextBoxName.Value, (int)this.nUpDownCom.Value, (int.Parse((string)this.nComboBoxBoundRate.SelectedValue)));
				}
				else if ((string)this.nComboBoxModule.SelectedValue == this.pc5401)
				{
					this.central = new DSC5401(this.nTextBoxName.Value, (int)this.nUpDownCom.Value, (int.Parse((string)this.nComboBoxBoundRate.SelectedValue)), this.nTextBoxPasswordUserCode.Value);
				}
				else
				{
					this.central = new DSCIT100(this.nTextBoxName.Value, (int)this.nUpDownCom.Value, (int.Parse((string)this.nComboBoxBoundRate.SelectedValue)), this.nTextBoxPasswordUserCode.Value);
				}
			}
			else
			{
				central.Name = this.nTextBoxName.Value;
				central.BaudRate = int.Parse((string)this.nComboBoxBoundRate.SelectedValue);
				central.Com = (int)this.nUpDownCom.Value;
				if (this.nTextBoxPasswordUserCode.Visibility == Visibility.Visible)
				{
					central.DecryptedUserCode = this.nTextBoxPasswordUserCode.Value;
				}
			}

			// The central type is written last in both branches, parsed from the type combo's
			// selected name.
			this.central.CentralType = DSC.CentTypeFromString((string)this.nComboBoxCentType.SelectedValue);
		}

		private void nComboBoxCentType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.nComboBoxCentType.SelectedValue != null)
			{
				string centType = this.nComboBoxCentType.SelectedValue.ToString();
				this.Photo.Source = DorsaTor.CachedBitmapImages.CachedBitmapImages.FromUri("Client", centType);

				if (centType == DSCCentralType.PC4401.ToString())
				{
					this.nTextBoxPasswordUserCode.Visibility = Visibility.Collapsed;
				}
				else
				{
					this.nTextBoxPasswordUserCode.Visibility = Visibility.Visible;
				}

				this.FillModuleCombo(centType);
				// After a refill the module falls back to the last item. That is PC4401 for type
				// PC4401, and IT100 (index 1 of two) for other types.
				if (this.nComboBoxModule.SelectedIndex == -1)
				{
					this.nComboBoxModule.SelectedIndex = this.nComboBoxModule.Items.Count - 1;
				}

				this.FillBoundRateCombo(centType);
				// The baud rate falls back to the first entry, which is the only one once a type
				// is chosen.
				if (nComboBoxBoundRate.SelectedIndex == -1)
					nComboBoxBoundRate.SelectedIndex = 0;
			}
		}
	}
}
