/*
 * Edits the name of an access system object. The first constructor binds the name box, the second
 * gives it name validation against the other objects, and the third loads an existing system.
 * Reading ASystem either builds a new AccessSystem from the typed name or copies the name onto the
 * loaded one. NewDevices hands that object on.
 */
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    public partial class AccessSystemPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        /// <summary>
        /// Set only by the third constructor or the setter. Otherwise it is created on the first
        /// valid read of ASystem and reused on later reads.
        /// </summary>
        private AccessSystem assystem;
        public AccessSystemPropControl()
        {
            InitializeComponent();

            setBinding(nTextBoxName);
        }

        /// <summary>
        /// With the default id of -1, the validator gets no real id, which is the case for a new
        /// system. The edit constructor passes the system's own Id instead.
        /// </summary>
        public AccessSystemPropControl(List<AppObject> appObjects, long id = -1)
            : this()
        {
            nTextBoxName.validation = new AppObjectNameValidation(id, appObjects);
        }

        public AccessSystemPropControl(AccessSystem system, List<AppObject> appObjects)
            : this(appObjects, system.Id)
        {
            ASystem = system;
        }

        public AccessSystem ASystem
        {
            get
            {
                // If the name is blank or whitespace, nothing is created or changed. The user sees
                // a message and gets null.
                if (FieldsAreSet)
                {
                    if (assystem == null)
                        assystem = new AccessSystem(nTextBoxName.Value);
                    else
                        SetProp();

                    return assystem;
                }
                MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.None);
                return null;
            }
            set
            {
                assystem = value;
                DataContext = value;
            }
        }
        public bool FieldsAreSet
        {
            get
            {
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }

        /// <summary>
        /// The ASystem getter runs twice here. The first call creates or updates the system, and
        /// the second only copies the name again onto the same object. So one instance ends up in
        /// the list. If the name is blank, the list is returned empty after one message.
        /// </summary>
        public List<AppObject> NewDevices
        {
            get
            {
                var list = new List<AppObject>();
                if (ASystem != null)
                    list.Add(ASystem);
                return list;
            }
        }
        public void SetProp()
        {
            assystem.Name = nTextBoxName.Value;
        }
    }
}
