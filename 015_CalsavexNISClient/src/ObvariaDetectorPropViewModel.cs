/*
 * Keeps editable copies of an ObvariaDetector's values for WPF binding. The constructor registers
 * the DetectorNb uniqueness rule, hooks its own PropertyChanged, stores the detector as MainObject
 * and copies each field. InitData repeats that copy when the control loads. OnPropChanged forwards
 * every change to the base handler and re-runs the DetectorNb rule when that number changes.
 * GetNewAppObject pushes every value back into the same detector. The Label properties read
 * translated text from dictionary.Instance on each access.
 */
using Common;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Holds editable copies of an ObvariaDetector's fields. The detector itself changes only in
    /// GetNewAppObject.
    /// </summary>
    internal class ObvariaDetectorPropViewModel : BasePropControlViewModel
    {

        /// <summary>
        /// Starts as an empty string until the constructor copies the detector's ParentDeviceType.
        /// </summary>
        private string _parentDeviceType = "";
        private string bypassText = "";

        /// <summary>
        /// These backing fields mirror ObvariaDetector properties. _areaNb maps to PartitionNb, and
        /// _monitoringUnitId backs MonitoringUnitNumber.
        /// </summary>
        private int _detectorNb;
        private int _detectorType;
        private int _monitoringUnitId;
        private int _sectorId;
        private int _areaNb;
        private int _parentDeviceNumber;
        private int _bypass;

        //для анарии
        public string ParentDeviceType
        {
            get { return _parentDeviceType; }
            set
            {
                SetProperty(ref _parentDeviceType, value, "ParentDeviceType");
            }
        }

        public int ParentDeviceNumber
        {
            get { return _parentDeviceNumber; }
            set
            {
                SetProperty(ref _parentDeviceNumber, value, "ParentDeviceNumber");
            }
        }

        public int DetectorNb
        {
            get { return _detectorNb; }
            set
            {
                // OnPropChanged compares against this exact name, so a different string here would
                // stop the uniqueness rule from re-running when the number changes.
                SetProperty(ref _detectorNb, value, "DetectorNb");
            }
        }

        public string LabelParentDeviceType
        {
            // The key is looked up on every read, so the label follows whatever
            // dictionary.Instance currently returns.
            get { return dictionary.Instance["Parent device type"]; }
        }

        /// <summary>
        /// Mirrors the detector's levelAlarm.
        /// </summary>
        private int _alarmBlockLevel;

        public string LabelAlarmBlockLevel
        {
            get { return dictionary.Instance["LabelIgnoreLevelAlarm"]; }
        }

        private bool _isIgnoreFromAlarm;

        public string LabelIgnoreAlarm
        {
            get { return dictionary.Instance["IgnoreAlarm"]; }
        }

        public string LabelParentDeviceNumber
        {
            get { return dictionary.Instance["Parent device number"]; }
        }

        public string LabelDetectorNb
        {
            get { return dictionary.Instance["Number"]; }
        }public string BypassText
        {
            get
            {
                // Bypass acts as an int flag. Only 1 shows "Yes", and 0, 2 or any other value
                // shows "No".
                if (Bypass == 1)
                {
                    return dictionary.Instance["Yes"];
                }
                return dictionary.Instance["No"];
            }
        }

        public string LabelDetectorType
        {
            get { return dictionary.Instance["Type"]; }
        }

        public string LabelMonitoringUnitId
        {
            get { return dictionary.Instance["Monitoring unit number"]; }
        }

        public string LabelSectorNb
        {
            get { return dictionary.Instance["Sector number"]; }
        }

        public string LabelAreaNb
        {
            get { return dictionary.Instance["Area"]; }
        }

        public string LabelBypass
        {
            get { return dictionary.Instance["Bypass"]; }
        }

        /// <summary>
        /// Derived from DetectorType through ObvariaHelper and not stored here.
        /// </summary>
        public string DetectorTypeText
        {
            get
            {
                // Computed again on every read, so it always reflects the current DetectorType.
                return ObvariaHelper.GetDetectorTypeText(DetectorType);
            }
        }

        public int DetectorType
        {
            get { return _detectorType; }
            set
            {
                SetProperty(ref _detectorType, value, "DetectorType");
            }
        }

        public int MonitoringUnitNumber
        {
            get { return _monitoringUnitId; }
            set
            {
                SetProperty(ref _monitoringUnitId, value, "MonitoringUnitNumber");
            }
        }

        public int SectorId
        {
            get { return _sectorId; }
            set
            {
                SetProperty(ref _sectorId, value, "SectorId");
            }
        }

        public int MaxNumber
        {
            // Used as the upper bound for the numeric editors, the same limit the controls set on
            // their Max.
            get { return System.Int32.MaxValue; }
        }

        public int AreaNb
        {
            get { return _areaNb; }
            set
            {
                SetProperty(ref _areaNb, value, "AreaNb");
            }
        }

        public int Bypass
        {
            get { return _bypass; }
            set
            {
                SetProperty(ref _bypass, value, "Bypass");
            }
        }

        public int AlarmBlockLevel
        {
            get { return _alarmBlockLevel; }
            set
            {
                SetProperty(ref _alarmBlockLevel, value, "AlarmBlockLevel");
            }
        }

        /// <summary>
        /// Mirrors the detector's IsIgnoreAlarm.
        /// </summary>
        public bool isIgnoreFromAlarm
        {
            get { return _isIgnoreFromAlarm; }
            set
            {
                SetProperty(ref _isIgnoreFromAlarm, value, "isIgnoreFromAlarm");
            }
        }
        

        public ObvariaDetectorPropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, ObvariaDetector det)
            : base(navigator, torlaren, objs)
        {
            // The rule and the change handler are attached before any field is copied, so the
            // copies below already go through OnPropChanged.
            AddRule("DetectorNb", () => ValidateDetectorNumber());
            PropertyChanged += OnPropChanged;

            // MainObject must be set before DetectorNb is assigned, because ValidateDetectorNumber
            // needs MainObject.Id to skip the edited detector itself.
            MainObject = det;

            DetectorNb = det.DetectorNb;
            DetectorType = det.DetectorType;
            MonitoringUnitNumber = det.MonitoringUnitNumber;
            SectorId = det.SectorId;
            // The view model's AreaNb holds the detector's PartitionNb. GetNewAppObject maps it
            // back the same way.
            AreaNb = det.PartitionNb;
            Bypass = det.Bypass;
            Name = det.Name;

            ParentDeviceNumber = det.ParentDeviceNumber;
            ParentDeviceType = det.ParentDeviceType;
            isIgnoreFromAlarm = det.IsIgnoreAlarm;
            AlarmBlockLevel = det.levelAlarm;
        }

        /// <summary>
        /// Fails when another ObvariaDetector in AppObjects has the same DetectorNb. The edited
        /// object is skipped by Id, so keeping its own number passes. Example: with detectors
        /// numbered 1 and 2, editing the second and entering 1 fails, while entering 2 passes. With
        /// no MainObject or no AppObjects, the result is always valid.
        /// </summary>
        private RuleResult ValidateDetectorNumber()
        {
            // The Where and FirstOrDefault chain is an existence test. The first other detector
            // sharing the number makes the result non-null.
            if (MainObject != null
                && AppObjects != null
                && AppObjects.Where(x => x is ObvariaDetector
                                    && ((ObvariaDetector)x).DetectorNb == DetectorNb
                                    && x.Id != MainObject.Id).FirstOrDefault() != null)
            {
                return new RuleResult(dictionary.Instance["Area with this ordinal number already exists"]);
            }
            return RuleResult.Valid;
        }

        /// <summary>
        /// Copies the fields into the MainObject instance itself and returns it, without creating a
        /// new object. The cast throws if MainObject is not an ObvariaDetector. If T cannot hold
        /// that object, "as" yields null.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            // The cast throws if MainObject is not an ObvariaDetector. Callers that hold the
            // detector see the new values at once.
            ObvariaDetector detector = (ObvariaDetector)MainObject;

            detector.DetectorNb = DetectorNb;
            detector.DetectorType = DetectorType;
            detector.MonitoringUnitNumber = MonitoringUnitNumber;
            detector.SectorId = SectorId;
            // AreaNb maps back to PartitionNb, the reverse of the constructor's mapping.
            detector.PartitionNb = AreaNb;
            detector.Bypass = Bypass;
            detector.Name = Name;
            detector.ParentDeviceNumber = ParentDeviceNumber;
            detector.ParentDeviceType = ParentDeviceType;
            detector.ParentDeviceType = ParentDeviceType;
            detector.IsIgnoreAlarm = isIgnoreFromAlarm;
            detector.levelAlarm = AlarmBlockLevel;

            return detector as T;
        }

        public override void InitData()
        {
            // Runs from the control's Loaded handler. It overwrites any edit not yet written back
            // through GetNewAppObject with the object's current values.
            base.InitData();

            // With no MainObject, the fields keep whatever values they already had.
            if (MainObject != null)
            {
                DetectorNb = ((ObvariaDetector)MainObject).DetectorNb;
                DetectorType = ((ObvariaDetector)MainObject).DetectorType;
                MonitoringUnitNumber = ((ObvariaDetector)MainObject).MonitoringUnitNumber;
                SectorId = ((ObvariaDetector)MainObject).SectorId;
                AreaNb = ((ObvariaDetector)MainObject).PartitionNb;
                Bypass = ((ObvariaDetector)MainObject).Bypass;
                Name = ((ObvariaDetector)MainObject).Name;
                ParentDeviceNumber = ((ObvariaDetector)MainObject).ParentDeviceNumber;
                ParentDeviceType = ((ObvariaDetector)MainObject).ParentDeviceType;
                isIgnoreFromAlarm = ((ObvariaDetector)MainObject).IsIgnoreAlarm;
                AlarmBlockLevel = ((ObvariaDetector)MainObject).levelAlarm;
            }
        }

        private void OnPropChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handler runs first for every property. Only then is the DetectorNb rule
            // re-run.
            OnPropertyNameChanged(sender, e);

            // DetectorNb is the only property with a registered rule here, so other changes
            // trigger no validation in this handler.
            if (e.PropertyName == "DetectorNb")
            {
                Validate("DetectorNb");
            }
        }
    }
}
