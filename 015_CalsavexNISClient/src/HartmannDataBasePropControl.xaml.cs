/*
 * Edits a Hartmann database object through four titled text inputs: name, IP, password and ID.
 * Setting DataBase copies an existing object into the inputs and locks the connection fields while
 * the object reports IsConnected. Reading DataBase checks that the required fields are filled and
 * that the IP passes validateAddressIP, then either builds a new object or writes the inputs back
 * to the cached one through SetProp. NewDevices is built on that getter, so every read repeats the
 * checks and can show the "Set all fields" message.
 */
using Calsavex.NIS.Client.CustomValidation;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for HartmannDataBasePropControl.xaml
    /// </summary>
    public partial class HartmannDataBasePropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        /// <summary>
        /// Cached edited object. It stays null until the setter or the first successful getter read
        /// fills it; later reads update it in place instead of replacing it.
        /// </summary>
        Common.HartmannDataBase dataBase; public Common.HartmannDataBase DataBase
        {
            get
            {
                if (AllSet)
                {
                    // The IP check runs before the null check, so an invalid address yields null
                    // for both new and existing objects, without the "Set all fields" message.
                    if (!validateAddressIP(nTextBoxComputerName.Value))
                        return null;

                    if (dataBase == null)
                    {
                        // The name goes through the constructor and the other fields are assigned
                        // afterwards; the ID is copied even when empty, since AllSet does not
                        // require it.
                        dataBase = new Common.HartmannDataBase(nTextBoxName.Value);
                        dataBase.computerName = nTextBoxComputerName.Value;
                        dataBase.saDecryptedPassword = nTextBoxPassword.Value;
                        dataBase.id = nTextBoxId.Value;
                    }
                    else SetProp();
                    return dataBase;
                }
                MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK);
                return null;

            }
            set
            {
                // The value must not be null, because its members are read on the following lines.
                DataContext = value;
                dataBase = value;
                nTextBoxName.Value = dataBase.Name;
                nTextBoxComputerName.Value = dataBase.computerName;
                nTextBoxPassword.Value = dataBase.saDecryptedPassword;
                nTextBoxId.Value = dataBase.id;
                // A connected object keeps its IP, password and ID read-only; the name stays
                // editable in both cases.
                if(dataBase.IsConnected)
                {
                    nTextBoxComputerName.textBox_Value.IsEnabled = false;
                    nTextBoxPassword.textBox_Value.IsEnabled = false;
                    nTextBoxId.textBox_Value.IsEnabled = false;
                }
                else
                {
                    nTextBoxComputerName.textBox_Value.IsEnabled = true;
                    nTextBoxPassword.textBox_Value.IsEnabled = true;
                    nTextBoxId.textBox_Value.IsEnabled = true;
                }
            }
        }

        public HartmannDataBasePropControl(List<Common.AppObject> appObjects)
            : this()
        {
            nTextBoxName.Value = "HartmannSystem";
            // -1 is passed where the other constructor passes db.Id, because this object does not
            // exist yet.
            nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        public HartmannDataBasePropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxComputerName.Title = Translation.dictionary.Instance["IP"];
            nTextBoxPassword.Title = Translation.dictionary.Instance["Password"];
            nTextBoxId.Title = Translation.dictionary.Instance["ID"];
            setBinding(nTextBoxName);
        }

        public HartmannDataBasePropControl(Common.HartmannDataBase db, List<Common.AppObject> appObjects) : this()
        {
            DataBase = db;
            nTextBoxName.validation = new AppObjectNameValidation(db.Id, appObjects);
        }

        public bool AllSet
        {
            get
            {
                // The ID input is not part of this check, so it may be left empty.
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value)
                    &&
                !string.IsNullOrWhiteSpace(nTextBoxComputerName.Value)
                    &&
                !string.IsNullOrWhiteSpace(nTextBoxPassword.Value);
            }
        }

        /// <summary>
        /// Assumes dataBase is already set; in this file it is called only from the getter's
        /// existing-object branch.
        /// </summary>
        public void SetProp()
        {
       
            dataBase.Name = nTextBoxName.Value;
            dataBase.computerName = nTextBoxComputerName.Value;
            dataBase.saDecryptedPassword = nTextBoxPassword.Value;
            dataBase.id = nTextBoxId.Value;
        }

        public List<Common.AppObject> NewDevices
        {
            get
            {
                List<Common.AppObject> r = new List<Common.AppObject>();
                // On success the getter runs twice: the first call may create the object, and the
                // second writes the inputs to it again through SetProp. The returned list is never
                // null, holding zero or one item.
                if (DataBase != null)
                {
                    r.Add(DataBase);
                }
                return r;
            }
        }
    }
}
