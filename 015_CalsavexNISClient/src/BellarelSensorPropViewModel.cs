/*
 * Edits a BellarelSensor. The constructor copies the sensor's name, device address and sensor
 * number into view-model properties. The range and position properties hand the view new
 * collections built from the sensor's lists. Name validation checks for duplicates among
 * AppObjects, and GetNewAppObject writes the edited values back onto that same sensor.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// вм объекта <see cref="BellarelSensor"/>
    /// </summary>
    class BellarelSensorPropViewModel : BasePropControlViewModel
    {
        #region Поля
        /// <summary>
        /// Holds the edited address until GetNewAppObject copies it to the sensor's DeviceAddress;
        /// sensorNumber likewise feeds SensorNumber.
        /// </summary>
        private int deviceNumber;
        private int sensorNumber;

        #endregion
        #region ctor

        public BellarelSensorPropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, BellarelSensor sen)
            : base(navigator, torlaren, objs)
        {
            // Subscribed before the assignments below, so any change notification they raise
            // already reaches OnPropChanged.
            PropertyChanged += OnPropChanged;

            // Set before Name, so ValidateDeviceName takes its editing branch from the start
            // instead of the new-object branch.
            MainObject = sen;

            Name = sen.Name;
            DeviceNumber = sen.DeviceAddress;
            SensorNumber = sen.SensorNumber;
        }
        #endregion

        #region Свойства

        //Собственно диапазоны
        public bool HasRanges
        {
            get
            {
                if (MainObject != null)
                {
                    var sensor = MainObject as BellarelSensor;
                    // False for a null or empty list, and for a MainObject that is not a
                    // BellarelSensor.
                    if (sensor != null && sensor.RangesInfo != null && sensor.RangesInfo.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public ObservableCollection<BellarelSensorRangeInfo> Ranges
        {
            get
            {
                if (HasRanges)
                {
                    // Each read builds a new collection from RangesInfo, so items added to or
                    // removed from the returned collection never change the sensor's own list.
                    return new ObservableCollection<BellarelSensorRangeInfo>((MainObject as BellarelSensor).RangesInfo);
                }
                return new ObservableCollection<BellarelSensorRangeInfo>();
            }
        }

        //Позиции точек
        public ObservableCollection<BellarelSensorPositionInfo> Positions
        {
            get
            {
                if (HasPositions)
                {
                    return new ObservableCollection<BellarelSensorPositionInfo>((MainObject as BellarelSensor).Positions);
                }
                return new ObservableCollection<BellarelSensorPositionInfo>();
            }
        }

        /// <summary>
        /// Same rule as HasRanges: false for a null or empty Positions list and for a MainObject
        /// that is not a BellarelSensor.
        /// </summary>
        public bool HasPositions
        {
            get
            {
                if (MainObject != null)
                {
                    var sensor = MainObject as BellarelSensor;
                    if (sensor != null && sensor.Positions != null && sensor.Positions.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        

        public override void InitData()
        {
            base.InitData();
            // Only Name is validated here; the two number properties have no rule in this class.
            Validate(nameof(Name));
        }
        public int DeviceNumber { get => deviceNumber; set => SetProperty(ref deviceNumber, value); }
        public int SensorNumber { get => sensorNumber; set => SetProperty(ref sensorNumber, value); }

        #endregion

        private void OnPropChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyNameChanged(sender, e);
        }

        public string LabelNumber => Translation.Texts.DeviceAddress;
        public string LabelSensor => Translation.Texts.Sensor;

        public override RuleResult ValidateDeviceName()
        {
            // IsNullOrWhiteSpace alone already covers null and empty, so names like "   " fail
            // too.
            if (string.IsNullOrEmpty(_name) || string.IsNullOrWhiteSpace(_name))
                return new RuleResult(Translation.dictionary.Instance["Name can not be empty"]);

            if (MainObject == null)
            {
                // For a new sensor, any AppObject of any type with exactly the same name
                // (case-sensitive) is a clash.
                if (AppObjects.Where(x => x.Name == Name).FirstOrDefault() != null)
                    return new RuleResult(Translation.dictionary.Instance["Name is reapeted"]);
            }
            else
            {
                // When editing, BellarelSensors that differ in either number clash, compared
                // with the stored numbers rather than the edited ones, so the sensor itself is
                // skipped. With this sensor at device 3, sensor 1: a namesake at device 3,
                // sensor 2 fails; one at device 4, sensor 2 fails.
                if (AppObjects.Where(x => x.Name == Name
                && x is BellarelSensor
          && ((x as BellarelSensor).SensorNumber != (MainObject as BellarelSensor).SensorNumber
          || (x as BellarelSensor).DeviceAddress != (MainObject as BellarelSensor).DeviceAddress))
                    .FirstOrDefault() != null)
                    return new RuleResult(Translation.dictionary.Instance["Name is reapeted"]);
            }

            return RuleResult.Valid;
        }

        public override T GetNewAppObject<T>()
        {
            // Direct cast, so MainObject must be a BellarelSensor.
            var sensor = (BellarelSensor)MainObject;
            // The edited values overwrite the existing sensor rather than a copy, and the same
            // instance is returned; if T is not compatible, the as-cast gives null.
            sensor.DeviceAddress = DeviceNumber; //Номер Исп. код
            sensor.SensorNumber = SensorNumber; // датчик L1D1
            sensor.Name = Name;
            return MainObject as T;
        }
    }
}
