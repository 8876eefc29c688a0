/*
 * Groups the five permission editors for one person and checks that locations and functions are
 * given together. Each editor gets its own ObservableCollection copied from the person's list and
 * writes back to the person as that collection changes. The location and function collections are
 * also watched here to recompute MustSetLocation, MustSetFunction and HasError. With a null person
 * no editor is created.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Client.Events;
using Calsavex.NIS.Client.Helpers;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Point = System.Windows.Point;
using Translation;

namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
    class CaltetoPersonPermissionsViewModel : SimpleViewModelWithValidation
    {
        /// <summary>
        /// When true, CanEdit is false whatever the person holds.
        /// </summary>
        private bool _caltetoOffline;

        public CaltetoPersonPermissionsViewModel(CaltetoPerson sp,bool caltetoOffline)
        {
            CaltetoPerson = sp;
            _caltetoOffline = caltetoOffline;

            if (CaltetoPerson != null)
            {
                // Each editor works on a new copy of its list, and the person's lists are replaced
                // only through that editor's write-back.
                DoorPermissions = new CaltetoPermissionsViewModel(sp, new ObservableCollection<Common.CaltetoPermission>(CaltetoPerson.CaltetoDBAccPermListUserDoor), typeof(CaltetoPersonDoor));
                UserLevelPermissions = new CaltetoPermissionsViewModel(sp, new ObservableCollection<Common.CaltetoPermission>(CaltetoPerson.CaltetoDBMembershipListUserGroup), typeof(CaltetoPersonLevel));
                ZonePermissions = new CaltetoPermissionsViewModel(sp, new ObservableCollection<Common.CaltetoPermission>(CaltetoPerson.CaltetoDBAccPermListUserZone), typeof(CaltetoPersonZone));
                LocationPermissions = new CaltetoPermissionsViewModel(sp, new ObservableCollection<Common.CaltetoPermission>(CaltetoPerson.CaltetoDBAccPermListUserLocation), typeof(CaltetoPersonLocation));
                FunctionPermissions = new CaltetoPermissionsViewModel(sp, new ObservableCollection<Common.CaltetoPermission>(CaltetoPerson.CaltetoDBAccPermListUserFunction), typeof(CaltetoPersonFunction));

                // The editors subscribed to these collections in their constructors first, so each
                // has written its list back to the person before the pairing check below runs.
                LocationPermissions.CaltetoPermissions.CollectionChanged += OnCollectionChanged;
                FunctionPermissions.CaltetoPermissions.CollectionChanged += OnCollectionChanged;
            }            
        }

        public Common.CaltetoPerson CaltetoPerson { get; private set; }

        public bool CanEdit
        {
            get
            {
                // Editing needs an online Calteto, a person and a non-empty ExtUserID, the ID that
                // new permissions are built for.
                if (_caltetoOffline)
                    return false;

                if (CaltetoPerson == null)
                    return false;

                if (String.IsNullOrEmpty(CaltetoPerson.ExtUserID))
                    return false;

                return true;
            }
        }

        public CaltetoPermissionsViewModel DoorPermissions { get; private set; }
        public CaltetoPermissionsViewModel UserLevelPermissions { get; private set; }
        public CaltetoPermissionsViewModel ZonePermissions { get; private set; }
        public CaltetoPermissionsViewModel LocationPermissions { get; private set; }
        public CaltetoPermissionsViewModel FunctionPermissions { get; private set; }

        /// <summary>
        /// Needs a non-null person, since the editors exist only then; for example, no locations
        /// but two functions makes this true.
        /// </summary>
        public bool MustSetLocation
        {
            get { return LocationPermissions.CaltetoPermissions.Count == 0 && FunctionPermissions.CaltetoPermissions.Count > 0; }
        }

        public bool MustSetFunction
        {
            get { return LocationPermissions.CaltetoPermissions.Count > 0 && FunctionPermissions.CaltetoPermissions.Count == 0; }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender != null)
            {
                OnPropertyChanged("MustSetLocation");
                OnPropertyChanged("MustSetFunction");
                // Exactly one empty side is an error: 0 locations with 1 function, or 2 with 0,
                // set HasError, while 0 with 0 or 2 with 1 clear it. It starts false and is
                // recomputed only when either collection changes.
                HasError = MustSetLocation || MustSetFunction;
            }
        }

        private bool _hasError;

        public bool HasError
        {
            get { return _hasError; }
            private set { SetProperty(ref _hasError, value); }
        }
    }
}
