/*
 * Supplies the default set of schedule states, plus the colors and brushes used to draw them.
 * DefaultScheduleStatesSerialize holds one ScheduleStates per recording mode, each built from a
 * name string and one of the static colors below. Its constructor translates those names first and
 * then creates any state that is still null. OpenInit replaces the held instance with a fresh one
 * and calls its Init, which fills gaps and then initializes every ScheduleStates field it finds by
 * reflection. The colors are fixed values, while each brush is created once and then shared by
 * every caller; the slow variants are hatch brushes that stripe a state's color over the empty
 * color.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using System.Xml.Serialization;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Static;
using Quasaren.Globalizator;
using Quasaren.Globalizator.Controls;
namespace Quasaren.Common.Base.Schedule
{
    public class DefaultScheduleStates:IInit
    {
        /// <summary>
        /// Serializable holder for eleven ScheduleStates fields and their display-name strings;
        /// everything needed to rebuild a missing state lives on the instance, so a loaded object
        /// can be completed by calling Init.
        /// </summary>
        [Serializable]
        public class DefaultScheduleStatesSerialize
        {
            public int FrameRecordingFrequency = 5;
            public ScheduleStates Empty;
            public ScheduleStates Record;
            public ScheduleStates MotionDetection;
            public ScheduleStates Alarm;
            public ScheduleStates AlarmAndMotionDetection;
            public ScheduleStates RecordSlow;
            public ScheduleStates MotionDetectionSlow;
            public ScheduleStates ComunicateDetection;
            public ScheduleStates AlarmSlow;
            public ScheduleStates AlarmAndMotionDetectionSlow;
            public ScheduleStates RecordSlowContinuousOnEvent;

            /// <summary>
            /// Default display names for the states; as instance fields they go through
            /// Globalizator.TranslateStrings in the constructor before any state is built from
            /// them.
            /// </summary>
            private string text_stateNameNone = "None";
            private string text_statNameContinuous = "Continuous";
            private string text_stateNameMotionDetection = "Motion detection";
            private string text_stateNameComunicateDetection = "Comunicate detection";
            private string text_stateNameAlarmInput = "Alarm input";
            private string text_stateNameAIMD = "Alarm input or motion detection";

            private string text_stateNameContinuousSlow = "Continuous - slow";
            private string text_stateNameMotionDetectionSlow = "Motion detection - slow";
           
            private string text_stateNameAlarmInputSlow = "Alarm input - slow";
            private string text_stateNameAIMDSlow = "Alarm input or motion detection - slow";
            private string text_stateRecordSlowContiniusOnEvent = "Slow and continus on event";
            public DefaultScheduleStatesSerialize()
            {
                // Translation must come before InitStates, because InitStates copies the current
                // text_ values into the new states; in the reverse order the states would keep the
                // untranslated names until TranslateStatesNames ran.
                Globalizator.Globalizator.TranslateStrings(this);
                InitStates();
            }

            /// <summary>
            /// Creates only the states that are still null, so a state that already exists keeps
            /// its own name and color, and every call after the first changes nothing. The slow
            /// states read the private static color fields directly, which hold the same values the
            /// public color properties return.
            /// </summary>
            private void InitStates()
            {
                if (Empty == null) Empty = new ScheduleStates(text_stateNameNone, EmptyColor);
                if (Record == null) Record = new ScheduleStates(text_statNameContinuous, RecordColor);
                if (MotionDetection == null) MotionDetection = new ScheduleStates(text_stateNameMotionDetection, MotionDetectionColor);
                if (ComunicateDetection == null) ComunicateDetection = new ScheduleStates(text_stateNameComunicateDetection, ComunicateDetectionColor);
                if (Alarm == null) Alarm = new ScheduleStates(text_stateNameAlarmInput, AlarmColor);
                if (AlarmAndMotionDetection == null) AlarmAndMotionDetection = new ScheduleStates(text_stateNameAIMD, AIMDColor);

                // Each slow state reuses the color of its normal counterpart; the only
                // slow-specific styling in this class is the hatch brushes such as
                // RecordSlowBrush.
                if (RecordSlow == null) RecordSlow = new ScheduleStates(text_stateNameContinuousSlow, recordColor);
                if (MotionDetectionSlow == null) MotionDetectionSlow = new ScheduleStates(text_stateNameMotionDetectionSlow, motionDetectionColor);
               
                if (AlarmSlow == null) AlarmSlow = new ScheduleStates(text_stateNameAlarmInputSlow, alarmColor);
                if (AlarmAndMotionDetectionSlow == null) AlarmAndMotionDetectionSlow = new ScheduleStates(text_stateNameAIMDSlow, aIMDColor);
                // RecordSlowContinuousOnEvent takes aIMDColor, the same color as
                // AlarmAndMotionDetectionSlow.
                if (RecordSlowContinuousOnEvent == null) RecordSlowContinuousOnEvent = new ScheduleStates(text_stateRecordSlowContiniusOnEvent, aIMDColor);
            }

            /// <summary>
            /// Completes the object after it has been created or loaded. Missing states are created
            /// first because a null field fails the type test in the loop below, so without this
            /// step such a state would be skipped rather than initialized.
            /// </summary>
            public void Init()
            {
                InitStates();
                Type t = GetType();                
                // Public and private instance fields are scanned, so the string fields are visited
                // too; only values that are ScheduleStates get Init called.
                FieldInfo[] fld = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                foreach (FieldInfo f in fld)
                {
                    object b = f.GetValue(this);
                    if (b is ScheduleStates)
                    {
                        ScheduleStates ss = (ScheduleStates)b;
                        ss.Init();
                    }
                }

            }

            /// <summary>
            /// Overwrites StateName on nine states with the current text_ values;
            /// ComunicateDetection and RecordSlowContinuousOnEvent are not touched here. Each state
            /// assigned must be non-null or a NullReferenceException is thrown, so call this only
            /// after InitStates has run, as the constructor does.
            /// </summary>
            public void TranslateStatesNames()
            {
                Alarm.StateName = text_stateNameAlarmInput;
                AlarmAndMotionDetection.StateName = text_stateNameAIMD;
                Empty.StateName = text_stateNameNone;
                MotionDetection.StateName = text_stateNameMotionDetection;
                Record.StateName = text_statNameContinuous;

                AlarmSlow.StateName = text_stateNameAlarmInputSlow;
                AlarmAndMotionDetectionSlow.StateName = text_stateNameAIMDSlow;
                MotionDetectionSlow.StateName = text_stateNameMotionDetectionSlow;
                RecordSlow.StateName = text_stateNameContinuousSlow;
            }
        }
        /// <summary>
        /// Light grey used for the None state and as the background color of every hatched slow
        /// brush.
        /// </summary>
        private static Color emptyColor = Color.FromArgb(225, 225, 225);
        private static System.Drawing.SolidBrush emptyBrush = null;
        public static System.Drawing.Color EmptyColor
        {
            get
            {
                return emptyColor;
            }
        }
        /// <summary>
        /// Created on first read and then cached in the static field, so all callers share one
        /// SolidBrush; a caller that disposed it would leave the disposed object in the cache for
        /// every later read. The other lazy brushes follow the same pattern.
        /// </summary>
        public static System.Drawing.SolidBrush EmptyBrush
        {
            get
            {
                if (emptyBrush == null)
                    emptyBrush = new System.Drawing.SolidBrush(EmptyColor);
                return emptyBrush;
            }
        }
        private static Color comunicateDetectionColor = Color.FromArgb(0, 0, 255);
        private static System.Drawing.SolidBrush comunicateDetectionBrush = null;
        public static Color ComunicateDetectionColor
        {
            get
            {
                return comunicateDetectionColor;
            }
        }
        public static System.Drawing.SolidBrush ComunicateDetectionBrush
        {
            get
            {
                if (comunicateDetectionBrush == null)
                    comunicateDetectionBrush = new System.Drawing.SolidBrush(ComunicateDetectionColor);
                return comunicateDetectionBrush;
            }
        }
        private static Color motionDetectionColor = Color.FromArgb(255, 203, 0);
        private static System.Drawing.SolidBrush motionDetectionBrush = null;
        public static Color MotionDetectionColor
        {
            get
            {
                return motionDetectionColor;
            }
        }
        public static System.Drawing.SolidBrush MotionDetectionBrush
        {
            get
            {
                if (motionDetectionBrush == null)
                    motionDetectionBrush = new System.Drawing.SolidBrush(MotionDetectionColor);
                return motionDetectionBrush;
            }
        }
        static Brush motionSlowBrush;
        public static Brush MotionSlowBrush
        {
            get
            {
                // NarrowVertical hatching draws the motion color over the empty grey to mark the
                // slow variant; the property is typed Brush because a HatchBrush is not a
                // SolidBrush.
                if (motionSlowBrush == null)
                    motionSlowBrush = new HatchBrush(HatchStyle.NarrowVertical, MotionDetectionColor, EmptyColor);
                return motionSlowBrush;
            }
        }
        private static Color thermalDetectedColor = Color.FromArgb(0x9f, 0x9f, 223);
        private static System.Drawing.SolidBrush thermalDetectedBrush = null;
        public static Color ThermalDetectedColor
        {
            get
            {
                return thermalDetectedColor;
            }
        }
        public static System.Drawing.SolidBrush ThermalDetectedBrush
        {
            get
            {
                if (thermalDetectedBrush == null)
                    thermalDetectedBrush = new System.Drawing.SolidBrush(ThermalDetectedColor);
                return thermalDetectedBrush;
            }
        }
        private static Brush thermalDetectedSlowBrush;
        public static Brush ThermalDetectedSlowBrush
        {
            get
            {
                if (thermalDetectedSlowBrush == null)
                    thermalDetectedSlowBrush = new HatchBrush(HatchStyle.NarrowVertical, ThermalDetectedColor, EmptyColor);
                return thermalDetectedSlowBrush;
            }
        }
        /// <summary>
        /// Same RGB components as thermalDetectedColor, so analytics and thermal detections are
        /// drawn in the same color.
        /// </summary>
        private static Color analyticsDetectionColor = Color.FromArgb(0x9f, 0x9f, 223);
        private static System.Drawing.SolidBrush analyticsDetectionBrush = null;
        public static Color AnalyticsDetectedColor
        {
            get
            {
                return analyticsDetectionColor;
            }
        }
        public static System.Drawing.SolidBrush AnalyticsDetectedBrush
        {
            get
            {
                if (analyticsDetectionBrush == null)
                    analyticsDetectionBrush = new System.Drawing.SolidBrush(AnalyticsDetectedColor);
                return analyticsDetectionBrush;
            }
        }
        private static Brush analyticsDetectedSlowBrush;
        public static Brush AnalyticsDetectedSlowBrush
        {
            get
            {
                if (analyticsDetectedSlowBrush == null)
                    analyticsDetectedSlowBrush = new HatchBrush(HatchStyle.NarrowVertical, AnalyticsDetectedColor, EmptyColor);
                return analyticsDetectedSlowBrush;
            }
        }
        private static Color recordColor = Color.YellowGreen;
        private static System.Drawing.SolidBrush recordBrush = null;
        public static Color RecordColor
        {
            get
            {
                return recordColor;
            }
        }
        public static System.Drawing.SolidBrush RecordBrush
        {
            get
            {
                if (recordBrush == null)
                    recordBrush = new System.Drawing.SolidBrush(RecordColor);
                return recordBrush;
            }
        }
        private static Brush recordSlowBrush;
        public static Brush RecordSlowBrush
        {
            get
            {
                if (recordSlowBrush == null)
                    recordSlowBrush = new HatchBrush(HatchStyle.NarrowVertical, RecordColor, EmptyColor);
                return recordSlowBrush;
            }
        }
        private static Color recordColorEvent = Color.DarkGreen;
        private static System.Drawing.SolidBrush recordBrushEvent = null;
        public static Color RecordColorEvent
        {
            get
            {
                return recordColorEvent;
            }
        }
        public static System.Drawing.SolidBrush RecordBrushEvent
        {
            get
            {
                if (recordBrushEvent == null)
                    recordBrushEvent = new System.Drawing.SolidBrush(RecordColorEvent);
                return recordBrushEvent;
            }
        }
        private static Color alarmColor = Color.Red;
        private static System.Drawing.SolidBrush alarmBrush = null;
        public static Color AlarmColor
        {
            get
            {
                return alarmColor;
            }
        }
        public static System.Drawing.SolidBrush AlarmBrush
        {
            get
            {
                if (alarmBrush == null)
                    alarmBrush = new System.Drawing.SolidBrush(AlarmColor);
                return alarmBrush;
            }
        }
        private static Brush alarmSlowBrush;
        public static Brush AlarmSlowBrush
        {
            get
            {
                if (alarmSlowBrush == null)
                    alarmSlowBrush = new HatchBrush(HatchStyle.NarrowVertical, AlarmColor, EmptyColor);
                return alarmSlowBrush;
            }
        }

        private static Color aIMDColor = Color.FromArgb(0xff, 130, 0);
        private static System.Drawing.SolidBrush aIMDBrush = null;
        public static Color AIMDColor
        {
            get
            {
                return aIMDColor;
            }
        }
        public static System.Drawing.SolidBrush AIMDBrush
        {
            get
            {
                if (aIMDBrush == null)
                    aIMDBrush = new System.Drawing.SolidBrush(AIMDColor);
                return aIMDBrush;
            }
        }
        private static Brush aimSlowBrush;
        public static Brush AIMSlowBrush
        {
            get
            {
                if (aimSlowBrush == null)
                    aimSlowBrush = new HatchBrush(HatchStyle.NarrowVertical, AIMDColor, EmptyColor);
                return aimSlowBrush;
            }
        }
      
        private static Color panicColor = Color.OrangeRed;
        /// <summary>
        /// Built eagerly in the initializer rather than lazily. Static initializers run in textual
        /// order, so panicColor already holds OrangeRed when PanicColor is read here; placed above
        /// panicColor, this line would build the brush from default(Color).
        /// </summary>
        private static System.Drawing.SolidBrush panicBrush = new System.Drawing.SolidBrush(PanicColor);
        public static Color PanicColor
        {
            get
            {
                return panicColor;
            }
        }
        public static System.Drawing.SolidBrush PanicBrush
        {
            get
            {
                return panicBrush;
            }
        }
        /// <summary>
        /// Null until DefaultStates (called by OpenInit) or the DefScheduleStates setter assigns
        /// it.
        /// </summary>
        private DefaultScheduleStatesSerialize defScheduleStates;
        /// <summary>
        /// These public static texts are translated once by the static constructor, not per
        /// instance.
        /// </summary>
        public static string text_readingScheduleConfigFile = "Reading schedule config file.";
        public static string text_couldNotReadScheduleConfigFile = "Couldn't read schedule config file.";
        public static string text_initializingDefaultScheduleStates = "Initialazing default schedule states.";
        public static string text_defaultScheduleStatesInitialized = "Default schedule states initialized.";
        public static string text_scheduleConfigFileRead = "Schedule config file successfully read.";
        public static string text_defaultScheduleStatesNotInitialized = "Default schedule states not initialized";
        public static string text_defaultScheduleStateNotFound = "Default schedule state not found.";
        public static string text_defaultScheduleFileDifferentVersion = "Default schedule states file is from different version !!!";
        public static string text_ErrorReadingConfigFile = "Unable to read schedule settings. See logs for details";
        public static string text_ErrorWritingConfigFile = "Unable to write schedule settings. See logs for details";
        public DefaultScheduleStatesSerialize DefScheduleStates
        {
            get
            {
                return defScheduleStates;
            }
            set
            {
                defScheduleStates = value;
            }
        }

        /// <summary>
        /// All static field initializers, including the English defaults of the text_ fields, run
        /// before this body, so the translation step overwrites those defaults and is not itself
        /// overwritten.
        /// </summary>
        static DefaultScheduleStates()
        {
            // this gets called before class is constructed, so set all translatable texts here
            Globalizator.Globalizator.TranslateStaticStrings(typeof(DefaultScheduleStates), "");
        }
        /// <summary>
        /// Replaces any current DefScheduleStates with a newly built instance, discarding states
        /// assigned through the setter; the new instance creates its own states in its constructor.
        /// </summary>
        public void DefaultStates()
        {
            Globalizator.Globalizator.TranslateStrings(this);
            defScheduleStates = new DefaultScheduleStatesSerialize();
        }

        private void TranslateScheduleStates()
        {
                defScheduleStates.TranslateStatesNames();
        }

        /// <summary>
        /// Start-up entry: builds fresh defaults, then runs Init so every ScheduleStates field is
        /// initialized. Returns an empty string.
        /// </summary>
        public string OpenInit(ICmd cmd)
        {
            DefaultStates();
            defScheduleStates.Init();
            return "";
        }

        /// <summary>
        /// Releases nothing at shutdown and returns an empty string, like OpenInit.
        /// </summary>
        public string CloseInit(ICmd cmd)
        {
            return "";
        }

    }
}
