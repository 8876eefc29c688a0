/*
 * Provides the form for a Texecom central reached over a COM port with a UDL password. The Central
 * getter requires a non-blank name and password, and a password of at least four characters. It
 * then creates a Texecom or updates the loaded one through SetProp. One constructor edits an
 * existing central and attaches a name validator keyed by its Id. Another sets up a new central
 * with validator Id -1 and preselects the COM number given by the caller. NewDevices returns the
 * central in a list, or an empty list when the getter rejects the input.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.CustomValidation;
using CustomControls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Logika interakcji dla klasy TexecomPropControl.xaml
    /// </summary>
    public partial class TexecomPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        #region Variables

        /// <summary>
        /// Null for a new central until the getter creates it.
        /// </summary>
        private Texecom central;


        #endregion
        #region Constructors

        public TexecomPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownCom.Title = Translation.dictionary.Instance["COM"];
            nTextBoxUDLPassword.Title = Translation.dictionary.Instance["UDLPassword"];
            panelTypeNLabel.Title = Translation.dictionary.Instance["Central type"];
            // Limits the COM selector to values from 1 to 1000.
            nUpDownCom.Min = 1;
            nUpDownCom.Max = 1000;
            setBinding(nTextBoxName);
        }

        public TexecomPropControl(Texecom central) : this()
        {
            Central = central;
        }

        public TexecomPropControl(Texecom central, List<AppObject> appObjects) : this(central)
        {
            nTextBoxName.validation = new AppObjectNameValidation(central.Id, appObjects);
        }
        public TexecomPropControl(int firstFreeCom, List<AppObject> appObjects): this()
        {
            nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
            // Preselects the COM number supplied by the caller for a new central.
            nUpDownCom.Value = firstFreeCom;
        }
        #endregion

        #region Properties
        public Texecom Central
        {
            get
            {
                if (FieldsAreSet)
                {
                    // FieldsAreSet has already ruled out a blank password, so the length check
                    // only rejects short passwords; for example, "123" is rejected and "1234" is
                    // accepted.
                    if (nTextBoxUDLPassword.Value.Length < 4)
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["WrongPasswordLength"], MessageBoxButton.OK, MessageBoxImage.None);
                    }
                    else
                    {
                        if (central == null)
                        { 
                            central = new Texecom(nTextBoxName.Value, (int)nUpDownCom.Value, nTextBoxUDLPassword.Value); 
                        }
                        else
                        {
                            // Refreshes the existing instance, so repeated reads return the same
                            // object.
                            SetProp();
                        }
                        return central;
                    }
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.None);
                }
                return null;
            }
            set
            {
                central = value;
                // Only the COM and password fields are assigned directly here; the name field is
                // not set by this setter.
                DataContext = value;
                nUpDownCom.Value = central.COMPortNumber;
                nTextBoxUDLPassword.Value = central.DecryptedUdlPassword;
            }
        }

        /// <summary>
        /// Czy wszystkie pola ustawione
        /// </summary>
        public bool FieldsAreSet
        {
            get
            {
                // The COM value is not part of this check.
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value) && !string.IsNullOrWhiteSpace(nTextBoxUDLPassword.Value) ;
            }
        }
        #endregion


        #region INewDevice members

        public List<AppObject> NewDevices
        {
            get
            {
                var list = new List<AppObject>();
                if (Central != null)
                {
                    list.Add(Central);
                }
                return list;
            }
        }
        #endregion


        #region Public methods

        /// <summary>
        /// Ustawienie danych dla ISetProp
        /// </summary>
        public void SetProp()
        {
            // Requires central to be non-null; it overwrites the name, COM number and password
            // with the form values.
            central.Name = nTextBoxName.Value;
            central.COMPortNumber = (int)nUpDownCom.Value;
            central.DecryptedUdlPassword = nTextBoxUDLPassword.Value;
        }
        #endregion
    }
}
