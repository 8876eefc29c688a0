/*
 * Holds the editable name, address and type of one BellarelDevice for a property form. The
 * constructor loads these values from the device and routes property changes to the base change
 * handler. InitData runs the name rule, and GetNewAppObject writes the edited fields back onto the
 * device it was given and returns it.
 */
using System.Collections.Generic;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Entities;
using Bellarel.Enums;
using Translation;
using EnumHelper = Calsavex.NIS.Common.EnumHelper;
using System.Linq;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Edits one device of a controller. Values stay in the view model until GetNewAppObject copies
    /// them onto the same BellarelDevice passed to the constructor.
    /// </summary>
    internal class BellarelDevicePropViewModel : BasePropControlViewModel
    {
        #region prop

        private int deviceNumber;

        public int DeviceNumber
        {
            get => deviceNumber;
            set => SetProperty(ref deviceNumber, value);
        }

        private BellarelDeviceType deviceType;

        public BellarelDeviceType DeviceType
        {
            get => deviceType;
            set => SetProperty(ref deviceType, value);
        }
        #endregion
        /// <summary>
        /// The handler is attached before any property is set, so the assignments below already
        /// pass through the base change handler.
        /// </summary>
        public BellarelDevicePropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs,
           BellarelDevice sen) : base(navigator, torlaren, objs)
        {
            PropertyChanged += OnPropChanged;

            MainObject = sen;
            Name = sen.Name;

            // The entity stores the type as an int, and it is cast to the enum here;
            // GetNewAppObject casts it back when saving.
            DeviceType = (BellarelDeviceType)sen.DeviceType;
            DeviceNumber = sen.DeviceAddress;
        }

        /// <summary>
        /// This does not build a new object: it changes the device held in MainObject in place, so
        /// other holders of that instance see the edits.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            var dev = (BellarelDevice)MainObject;
            dev.DeviceAddress = DeviceNumber;
            dev.DeviceType = (int)DeviceType;
            dev.Name = Name;
          
            // The as cast gives null when T is not compatible with BellarelDevice, even though the
            // device has already been changed.
            return MainObject as T;
        }

        public override void InitData()
        {
            base.InitData();
            // The base initialisation runs first, then the name rule, so an empty or repeated name
            // shows as an error as soon as the form opens.
            Validate(nameof(Name));
        }
        private void OnPropChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => OnPropertyNameChanged(sender, e);





        #region labels

        public string LabelNumber => Texts.DeviceAddress;
        public string LabelType => Texts.Type;

        #endregion
        #region rules

        /// <summary>
        /// This rule returns the first failure it finds: an empty or blank name first, then a name
        /// clash.
        /// </summary>
        public override RuleResult ValidateDeviceName()
        {
            if (string.IsNullOrEmpty(_name) || string.IsNullOrWhiteSpace(_name))
                return new RuleResult(dictionary.Instance["Name can not be empty"]);
            if (MainObject == null)
            {
                // Without a device to compare against, any object of any kind with the same name
                // counts as a clash.
                if (AppObjects.Where(x => x.Name == Name).FirstOrDefault() != null)
                {
                    return new RuleResult(dictionary.Instance["Name is reapeted"]);
                }
            }
            else
            {
                // A clash counts only with another BellarelDevice whose DeviceAddress differs. An
                // object of another kind with the same name passes, and a device with the same
                // address is taken to be this one.
                if (AppObjects.Where(x =>
                {
                    if (x.Name == Name && x is BellarelDevice v)
                    {
                        return v.DeviceAddress != ((BellarelDevice)MainObject).DeviceAddress;
                    }
                    return false;
                }).FirstOrDefault() != null)
                {
                    return new RuleResult(dictionary.Instance["Name is reapeted"]);
                }
            }
            return RuleResult.Valid;
        }
        #endregion
    }
}
