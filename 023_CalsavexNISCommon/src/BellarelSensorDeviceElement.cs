/*
 * Draws a Bellarel sensor on the map. RedrawAction picks one image per redraw from the element's
 * active states, and GetToolTip builds a multi-line text from the current BellarelSensor. The
 * three monitoring states are not steps in the priority chain. Instead they change which picture
 * NormalImage, AlarmImage and ViolationImage return. DevChanged takes a newer object only when it
 * matches the current sensor, so the casts in GetToolTip keep holding.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Translation;
using System.Windows;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelSensorDeviceElement : AlarmableElement, IImages
    {
        public BellarelSensorDeviceElement()
        {
            ImagePath = @"Bellarel\BellarelSensor\";
            ImageFolder = "Default";
        }

        public BellarelSensorDeviceElement(BellarelSensor detector)
            : this()
        {
            appObject = detector;
        }
        
        /// <summary>
        /// Picks the idle picture by monitoring mode, tested in the order alarm-only,
        /// violation-only, then general monitoring. For example, with both monitOnlyAlarm and
        /// monitored active it returns monitOnlyAlarm.
        /// </summary>
        protected override System.Windows.Media.Imaging.BitmapImage NormalImage
        {
            get 
            {
                if (IsMonitored)
                {
                    if (IsAlarmMonitored)
                        return ObtainImage("monitOnlyAlarm");
                    else if (IsViolationMonitored)
                        return ObtainImage("monitOnlyViolation");
                    else
                        return ObtainImage("monitored");
                }
                else                
                    return ObtainImage("normal"); 
            }
        }

        /// <summary>
        /// True when any of the three monitoring states is active. AlarmImage and ViolationImage
        /// switch to their _monit pictures on this flag.
        /// </summary>
        public bool IsMonitored
        {
            get
            { 
                return IsViolationMonitored || IsAlarmMonitored || HasActive(State.monitored);
            }
        }

        public bool IsViolationMonitored
        {
            get
            { 
                return HasActive(State.monitOnlyViolation);
            }
        }

        public bool IsAlarmMonitored
        {
            get
            { 
                return HasActive(State.monitOnlyAlarm);
            }
        }

        public bool IsViolation
        {
            get
            { 
                return HasActive(State.violation);
            }
        }

        /// <summary>
        /// An unmonitored sensor keeps the inherited alarm picture, and any monitoring state swaps
        /// in alarm_monit.
        /// </summary>
        protected override System.Windows.Media.Imaging.BitmapImage AlarmImage
        {
            get 
            {
                if (!IsMonitored)
                    return base.AlarmImage;
                else
                    return ObtainImage("alarm_monit");
            }
        }

        /// <summary>
        /// Works the same way for violations: violation when unmonitored, violation_monit
        /// otherwise.
        /// </summary>
        protected System.Windows.Media.Imaging.BitmapImage ViolationImage
        {
            get 
            {
                if (!IsMonitored)
                    return ObtainImage("violation");
                else
                    return ObtainImage("violation_monit");
            }
        }

        /// <summary>
        /// Registers every key this class passes to ObtainImage, so a new picture in the getters or
        /// RedrawAction needs its key added here.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("alarm_monit");
            bitmapEntries.Add("deviceDamage");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("monitored");
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("preAlarm");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("violation");
            bitmapEntries.Add("violation_monit");
            bitmapEntries.Add("monitOnlyAlarm");
            bitmapEntries.Add("monitOnlyViolation");
        }

        /// <summary>
        /// The base handler runs first. The stored object is then replaced only by a BellarelSensor
        /// with the same Id that IsTheSame accepts, so any other object leaves the current sensor
        /// in place.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            base.DevChanged(ob);

            if (ob is BellarelSensor && _AppObject != null && _AppObject.Id == ob.Id && _AppObject.IsTheSame(ob))
            {
                _AppObject = ob;
            }
        }

        /// <summary>
        /// Starts with the name and sensor number, then adds a Ranges section and a GPSPositions
        /// section, each only when its list is non-null and non-empty; every entry line ends with a
        /// newline.
        /// </summary>
        protected override ToolTip GetToolTip()
        {
            if (_AppObject != null)
            {
                var bellarelSensorInfo = "";

                bellarelSensorInfo = _AppObject.Name + Environment.NewLine +
                Texts.Sensor + ": " + ((BellarelSensor)_AppObject).SensorNumber + Environment.NewLine;

                var rangesInfos = new List<string>();
                var positionInfos = new List<string>();

                if (((BellarelSensor)_AppObject).RangesInfo != null && ((BellarelSensor)_AppObject).RangesInfo.Count > 0)
                {
                    foreach (var r in ((BellarelSensor)_AppObject).RangesInfo)
                    {
                        // Side 0 prints as A and any other value as B. For example, Side 1,
                        // StartRange 10 and EndRange 25 give "Side: B, From: 10, To: 25" in the
                        // Texts labels.
                        var rangeInfo = Texts.Side + ": " + (r.Side == 0 ? "A" : "B") + ", " + Texts.From + ": " + r.StartRange + ", " + Texts.To + ": " + r.EndRange;
                        rangesInfos.Add(rangeInfo);
                    }

                    if (rangesInfos.Count > 0)
                    {
                        // The sensor line already ends with a newline, so this leading one leaves
                        // a blank line before the section heading.
                        bellarelSensorInfo += Environment.NewLine + Texts.Ranges + ":" + Environment.NewLine;
                        foreach (var r in rangesInfos)
                            bellarelSensorInfo += r + Environment.NewLine;
                    }
                }

                if (((BellarelSensor)_AppObject).Positions != null && ((BellarelSensor)_AppObject).Positions.Count > 0)
                {
                    foreach (var p in ((BellarelSensor)_AppObject).Positions)
                    {
                        var positionInfo = Texts.Altitude + ": " + p.Altitude + ", " + Texts.Latitude + ": " + p.Latitude + ", " + Texts.Longitude + ": " + p.Longitude;
                        positionInfos.Add(positionInfo);
                    }

                    if (positionInfos.Count > 0)
                    {
                        bellarelSensorInfo += Environment.NewLine + Texts.GPSPositions + ":" + Environment.NewLine;
                        foreach (var p in positionInfos)
                            bellarelSensorInfo += p + Environment.NewLine;
                    }
                }

                return ZonesHelper.GetToolTip(bellarelSensorInfo);
            }
            return ZonesHelper.GetToolTip("");
        }

        /// <summary>
        /// Priority is alarm, damage, deviceDamage, violation, preAlarm, then the idle picture. For
        /// example, violation plus monitOnlyAlarm with nothing higher shows violation_monit.
        /// </summary>
        protected override void RedrawAction()
        {            
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (HasActive(State.deviceDamage))
            {
                SetImageSourceAsync(ObtainImage("deviceDamage"));
            }
            else if (IsViolation)
            {
                SetImageSourceAsync(ViolationImage);
            }
            else if (HasActive(State.preAlarm))
            {
                SetImageSourceAsync(ObtainImage("preAlarm"));
            }
            else
                SetImageSourceAsync(NormalImage);
        }
    }
}
