/*
 * A view model for editing the name and location name of an AscomNismLocation or one of its
 * subtypes. It registers one validation rule for LocationName and re-runs it from its own
 * PropertyChanged handler each time that property changes. The rule rejects empty, over-long,
 * badly formed or duplicate names. SetType turns the runtime subtype of MainObject into a
 * translated type label. GetNewAppObject writes the edited values back into MainObject and returns
 * that same instance.
 */
using Calsavex.NIS.Client.Helpers;
using Translation;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace Calsavex.NIS.Client
{
    class AscomNISMLocationPropViewModel : BasePropControlViewModel
    {
        private string locationName = "";

        public string LocationName
        {
            get
            {
                return locationName;
            }
            set
            {
                SetProperty<string>(ref locationName, value);
            }
        }

        /// <summary>
        /// The length check uses &gt;=, so the limit of 25 lets names of at most 24 characters
        /// through; a 25-character name is rejected.
        /// </summary>
        private int locationNameLength = 25;

        private bool isNew = false;

        public bool IsNew
        {
            get
            {
                return isNew;
            }
            set
            {
                SetProperty<bool>(ref isNew, value);
            }
        }

        /// <summary>
        /// Backing field for LocationType, filled only through SetType.
        /// </summary>
        private string locationType = "";

        /// <summary>
        /// Constructor for editing an existing location. MainObject is assigned before
        /// LocationName, so any validation that runs from the LocationName assignment already takes
        /// the branch that skips this object's own Id.
        /// </summary>
        public AscomNISMLocationPropViewModel(INavigator navigator, ITorlaren torlaren,
            List<AppObject> objs, AscomNismLocation ob) : base(navigator, torlaren, objs)
        {
            PropertyChanged += AscomNISMLocationPropViewModel_PropertyChanged;

            AddRule("LocationName", () =>
            {
                return ValidateLocationName();
            });

            MainObject = ob;

            Name = ob.Name;
            LocationName = ob.LocationName;

            if (MainObject != null)
            {
                this.SetType();
            }
        }

        /// <summary>
        /// Constructor for a new location: MainObject is never set here, so the duplicate check
        /// compares against every location in AppObjects.
        /// </summary>
        public AscomNISMLocationPropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs)
            : base(navigator, torlaren, objs)
        {
            PropertyChanged += AscomNISMLocationPropViewModel_PropertyChanged;

            AddRule("LocationName", () =>
            {
                return ValidateLocationName();
            });
        }

        /// <summary>
        /// The base notification runs first, then the LocationName rule is re-evaluated so error
        /// state follows each edit.
        /// </summary>
        private void AscomNISMLocationPropViewModel_PropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            OnPropertyNameChanged(sender, e);

            switch (e.PropertyName)
            {
                case "LocationName":
                    this.Validate("LocationName");
                    break;
            }
        }

        public override void InitData()
        {
            base.InitData();

            // Writes the backing field directly instead of the property, so clearing the name
            // raises no PropertyChanged and triggers no validation.
            locationName = "";

            if (MainObject != null)
            {
                this.SetType();
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure is returned. For example "Ward A"
        /// passes the length and character checks, while "A/B" fails on the '/'.
        /// </summary>
        public RuleResult ValidateLocationName()
        {
            if (String.IsNullOrEmpty(locationName)
                || String.IsNullOrWhiteSpace(locationName))
            {
                return new RuleResult(dictionary.Instance["Name can not be empty"]);
            }
            if (LocationName.Length >= locationNameLength)
            {
                return new RuleResult(dictionary.Instance["Field length must be less than"] + " " + locationNameLength.ToString());
            }
            // Matches any run of ']', '[', '@', '\' or '/'.
            if (new Regex("[\\]\\[\\@\\\\\\/]+").IsMatch(LocationName))
            {
                return new RuleResult(dictionary.Instance["InvalidChar"] + " @,[,],/,\\");
            }
            // Duplicates are found with case-sensitive string equality, so "Room" and "room" do
            // not collide. When editing, the entry with MainObject's Id is skipped so an unchanged
            // name does not clash with itself.
            if (MainObject == null)
            {
                if (AppObjects.Where(x => x is AscomNismLocation
                    && ((AscomNismLocation)x).LocationName == LocationName).FirstOrDefault()
                        != null)
                    return new RuleResult(dictionary.Instance["Name is reapeted"]);
            }
            else
            {
                if (AppObjects.Where(x => x is AscomNismLocation
                               && ((AscomNismLocation)x).LocationName == LocationName
                               && x.Id != MainObject.Id).FirstOrDefault() != null)
                    return new RuleResult(dictionary.Instance["Name is reapeted"]);
            }

            return RuleResult.Valid;
        }

        /// <summary>
        /// Sets the label through the property so bindings are notified; any type not listed falls
        /// through to "Other".
        /// </summary>
        private void SetType()
        {
            if (MainObject is AscomNismBuilding)
                LocationType = dictionary.Instance["Building"];
            else if (MainObject is AscomNismFloor)
                LocationType = dictionary.Instance["Floor"];
            else if (MainObject is AscomNismCorridor)
                LocationType = dictionary.Instance["Corridor"];
            else if (MainObject is AscomNismRoom)
                LocationType = dictionary.Instance["Room"];
            else if (MainObject is AscomNismBed)
                LocationType = dictionary.Instance["Bed"];
            else if (MainObject is AscomNismToilet)
                LocationType = dictionary.Instance["Toilet"];
            else
                LocationType = dictionary.Instance["Other"];
        }

        /// <summary>
        /// Updates the existing MainObject in place rather than building a new object; the `as T`
        /// cast returns null when MainObject is not a T.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            if (MainObject is AscomNismBuilding)
            {
                ((AscomNismBuilding)MainObject).Name = Name;
                ((AscomNismBuilding)MainObject).LocationName = LocationName;
            }
            else if (MainObject is AscomNismFloor)
            {
                ((AscomNismFloor)MainObject).Name = Name;
                ((AscomNismFloor)MainObject).LocationName = LocationName;
            }
            else if (MainObject is AscomNismCorridor)
            {
                ((AscomNismCorridor)MainObject).Name = Name;
                ((AscomNismCorridor)MainObject).LocationName = LocationName;
            }
            else if (MainObject is AscomNismRoom)
            {
                ((AscomNismRoom)MainObject).Name = Name;
                ((AscomNismRoom)MainObject).LocationName = LocationName;
            }
            else if (MainObject is AscomNismBed)
            {
                ((AscomNismBed)MainObject).Name = Name;
                ((AscomNismBed)MainObject).LocationName = LocationName;
            }
            else if (MainObject is AscomNismToilet)
            {
                ((AscomNismToilet)MainObject).Name = Name;
                ((AscomNismToilet)MainObject).LocationName = LocationName;
            }
            else
            {
                ((AscomNismLocation)MainObject).Name = Name;
                ((AscomNismLocation)MainObject).LocationName = LocationName;
            }

            return MainObject as T;
        }

        /// <summary>
        /// Both labels are looked up in the translation dictionary on every read.
        /// </summary>
        public string LabelLocationType => dictionary.Instance["Type"];

        public string LabelLocationName => dictionary.Instance["Location name"];

        public string LocationType
        {
            get
            {
                return locationType;
            }
            set
            {
                SetProperty<string>(ref locationType, value);
            }
        }
    }
}
