/*
 * Edits an AmbientServer's name, IP, port, login and password in plain input fields, without a
 * view model. Reading Central checks the fields, then either builds a new AmbientServer on first
 * use or copies the fields into the existing one through SetProp; assigning Central fills the
 * fields from a server. NewDevices reads Central, so calling it may show an error message, and it
 * returns an empty list when no server results.
 */
using System.Collections.Generic;
using System.Windows;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// Логика взаимодействия для NorroTorPropControl.xaml
	/// </summary>
	public partial class NorroTorPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
	{
		#region ctor

		/// <summary>
		/// Passes -1 to the name validation where the other constructor passes the edited server's
		/// Id.
		/// </summary>
		public NorroTorPropControl(List<AppObject> appObjects)
			: this()
		{
			nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(-1, appObjects);
		}

		public NorroTorPropControl(AmbientServer central, List<AppObject> list)
			: this()
		{
			// Assigning Central here fills every input field from the given server before the name
			// validation is attached.
			Central = central;
			nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(central.Id, list);
		}

		public NorroTorPropControl()
		{

			InitializeComponent();

			nTextBoxName.Title = Translation.dictionary.Instance["Name"];
			nTextBoxIP.Title = Translation.dictionary.Instance["IP"];
			nUpDownPort.Title = Translation.dictionary.Instance["Port"];
			nTextBoxLogin.Title = Translation.dictionary.Instance["Login"];
			nPassword.Title = Translation.dictionary.Instance["Password"];

			setBinding(nTextBoxName);
		}

		#endregion

		#region public

		public bool AllSet
		{
			get
			{
				// Only IP and name are required; port, login and password may stay empty.
				return !string.IsNullOrWhiteSpace(nTextBoxIP.Value)
					&& !string.IsNullOrWhiteSpace(nTextBoxName.Value);
			}
		}

		public AmbientServer Central
		{
			get
			{
				if (AllSet)
				{
					// An IP that fails validateAddressIP makes the getter return null without
					// creating or changing the server.
					if (!validateAddressIP(nTextBoxIP.Value))
						return null;

					if (_central == null)
					{
						_central = new AmbientServer(
							nTextBoxName.Value,
							nTextBoxIP.Value,
							(int)nUpDownPort.Value,
							nTextBoxLogin.Value,
							nPassword.Value,
							"");
					}
					else
					{
						SetProp();
					}
					return _central;
				}
				else
				{
					MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.Error);
				}
				return null;
			}
			set
			{
				// value must be non-null, since its members are read right after it is stored.
				DataContext = value;

				_central = value;

				nTextBoxName.Value = _central.Name;
				nTextBoxIP.Value = _central.IP;
				nUpDownPort.Value = _central.Port;
				nTextBoxLogin.Value = _central.Login;
				nPassword.Value = _central.DecryptedPassword;
			}
		}

		#endregion

		#region set new device

		public void SetProp()
		{
			// Overwrites the fields of the existing server in place, so _central must already be
			// set by the Central setter or an earlier getter call.
			_central.Name = nTextBoxName.Value;
			_central.IP = nTextBoxIP.Value;
			_central.Port = (int)nUpDownPort.Value;
			_central.Login = nTextBoxLogin.Value;
			_central.DecryptedPassword = nPassword.Value;
		}

		public List<AppObject> NewDevices
		{
			get
			{
				var list = new List<AppObject>();
				if (Central != null)
					list.Add(Central);
				return list;
			}
		}

		#endregion

		#region private

		private AmbientServer _central;

		#endregion

	}
}
