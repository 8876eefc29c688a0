/*
 * Keeps the recordings alert setup, a gap alert and a length alert with their configurations. It
 * persists everything as one SOAP-formatted entry named RecordingsEvents through SaveClass.
 * RecordingsEventsEngine is a lazily loaded singleton: the first read of Instance loads the stored
 * entry, or creates and saves a default engine when nothing comes back. RecordingsEvents exposes
 * the two alerts as input elements keyed 0 and 1, and each alert reports itself as always on.
 * Thresholds and selected stream ids live in the configuration classes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Quasaren.Common.Base;
using Quasaren.Common.Enums.InputOutput;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Common.Static;
using Seldelor.Utilities.Serializers;
using Quasaren.Save;


namespace Quasaren.Common.RecordingsEvents
{
    [Serializable()]
    public class RecordingsEventsEngine : IConfigurationSave
    {
        /// <summary>
        /// Storage key passed to SaveClass for both loading and saving.
        /// </summary>
        private static string FileName = "RecordingsEvents";

        private RecordingsEvents recordingsEvents = new RecordingsEvents();

        /// <summary>
        /// Marked NonSerialized, so the time of the last save is not stored and is known only
        /// within the current process.
        /// </summary>
        [NonSerialized]
        private DateTime lastSave;
        public RecordingsEventsEngine()
        {
        }

        private static object syncRoot = new object();
        /// <summary>
        /// Volatile, so the unlocked null check in Instance sees a fully published object. The lock
        /// and the second check let Load run at most once.
        /// </summary>
        private static volatile RecordingsEventsEngine singleton;

        public static RecordingsEventsEngine Instance
        {
            get
            {
                if (singleton == null)
                {
                    lock (syncRoot)
                    {
                        if (singleton == null)
                            singleton = Load();
                    }
                }
                return singleton;
            }
        }

        /// <summary>
        /// The setter replaces the whole events object; the change is stored only on the next Save.
        /// </summary>
        public RecordingsEvents RecordingsEvents
        {
            get
            {
                return this.recordingsEvents;
            }
            set
            {
                this.recordingsEvents = value;
            }
        }

        DateTime LastSave
        {
            get { return lastSave; }
            set { lastSave = value; }
        }

        /// <summary>
        /// Writes this engine, including its current RecordingsEvents object, and then stamps
        /// LastSave. If the write throws, LastSave keeps its old value.
        /// </summary>
        public void Save()
        {
            Save(this);
            LastSave = DateTime.Now;
        }

        static RecordingsEventsEngine Load()
        {
            RecordingsEventsEngine ob;
            SaveClass.Load<RecordingsEventsEngine>(FileName, out ob, SerializationMethod.SoapFormatter);

            // When ob comes back null, a default engine is created and written straight away.
            if (ob == null)
            {
                ob = new RecordingsEventsEngine();
                Save(ob);
            }

            return ob;
        }
        static void Save(RecordingsEventsEngine ob)
        {
            SaveClass.Save(FileName, ob, SerializationMethod.SoapFormatter);
        }
    }

    [Serializable()]
    public class RecordingsEvents : QuasarenObject, IRecordingsEvents
    {
        /// <summary>
        /// Creates a default length alert and gap alert whenever none is set, so both properties
        /// are non-null after construction.
        /// </summary>
        public RecordingsEvents()
        {
            if (RecordingsLengthAlert == null)
                RecordingsLengthAlert = new RecordingsLengthAlert();

            if (RecordingsGapAlert == null)
                RecordingsGapAlert = new RecordingsGapAlert();
        }

        #region IInputElementList Members

        /// <summary>
        /// Returns this object when id equals its QuasarenId, otherwise null.
        /// </summary>
        public object IsMyId(int id)
        {
            if (QuasarenId == id)
                return this;
            else 
                return null;
        }

        private DateTime _created;
        public DateTime Created
        {
            get { return _created; }
            set { _created = value; }
        }

        private RecordingsLengthAlert _recordingsLengthAlert;

        public RecordingsLengthAlert RecordingsLengthAlert
        {
            get { return _recordingsLengthAlert; }
            set { _recordingsLengthAlert = value; }
        }

        private RecordingsGapAlert _recordingsGapAlert;

        public RecordingsGapAlert RecordingsGapAlert
        {
            get { return _recordingsGapAlert; }
            set { _recordingsGapAlert = value; }
        }

        /// <summary>
        /// Builds a new dictionary on each call, keyed by insertion position: the length alert
        /// under 0 and the gap alert under 1.
        /// </summary>
        public Dictionary<int, IInputBaseElement> GetInputsCollection()
        {
            Dictionary<int, IInputBaseElement> inputs = new Dictionary<int, IInputBaseElement>();
            inputs.Add(inputs.Count, RecordingsLengthAlert);
            inputs.Add(inputs.Count, RecordingsGapAlert);
            return inputs;
        }
        #endregion
        /// <summary>
        /// Reads as true whatever was set; the setter still passes the value to the base class.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return true;
            }
            set
            {
                base.Visible = value;
            }
        }

        /// <summary>
        /// Both init methods only return fixed text and do nothing with cmd.
        /// </summary>
        public override string OpenInit(ICmd cmd)
        {
            return "open recorder events init";
        }
        public override string CloseInit(ICmd cmd)
        {
            return "close recorder event init";
        }

        #region IInputBaseElement Members

        public string NameElement
        {
            get { return StaticTexts.text_recorderEvents; }
        }

        public string DescriptionElement
        {
            get { return StaticTexts.text_recorderEvents; }
        }


        #endregion

        public override string Name
        {
            get
            {
                return StaticTexts.text_recorderEvents;
            }
        }
    }

    [Serializable]
    public class RecordingsGapAlert : QuasarenObject, IInput_RecordingsGapAlert
    {
        int id;

        public RecordingsGapAlert() : this(-1) { }

        public RecordingsGapAlert(int prevId = -1)
        {
            // Only positive ids are kept; -1, 0 or negatives take the object's own QuasarenId
            // instead.
            if (prevId > 0)
                id = prevId;
            else
                id = QuasarenId;
        }

        #region IInput_RecordingsGapAlert Members

        public int  Id
        {
            get
            {
                // An id of 0 is taken as unset and replaced lazily by QuasarenId.
                if (id == 0)
                    id = QuasarenId;
                return id;
            }
            set { id = value; }
        }

        public string NameElement
        {
            get { return StaticTexts.text_RecordingsGapAlert; }
        }

        public string DescriptionElement
        {
            get { return StaticTexts.text_RecordingsGapAlert; }
        }

        /// <summary>
        /// Always reports On, and LastOnStamp returns the current time on every read, so neither
        /// value is stored.
        /// </summary>
        public InputOutputState IsOn
        {
            get { return InputOutputState.On; }
        }

        public DateTime LastOnStamp
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// The constructor does not set this, so it stays null until assigned.
        /// </summary>
        public RecordingsGapAlertConfiguration Configuration {get; set;}

        #endregion

        #region Open / Close methods
        public override string OpenInit(ICmd cmd)
        {
            return "open rec gap alert init";
        }

        public override string CloseInit(ICmd cmd)
        {
            return "close rec gap alert init";
        }
        #endregion // Open / Close methods
    }

    [Serializable]
    public class RecordingsAlertConfiguration
    {
        /// <summary>
        /// NonSerialized excludes this field from formatter serialization, and XmlIgnore on the
        /// property excludes it from XmlSerializer, so trigger camera ids are not saved with the
        /// rest.
        /// </summary>
        [NonSerialized] List<int> _triggersCamerasIds = new List<int>();

        public RecordingsAlertConfiguration()
        {
            TriggersCamerasIds = new List<int>();
        }
        
        [XmlIgnoreAttribute()]
        public List<int> TriggersCamerasIds
        {
            get { return _triggersCamerasIds; }
            set { _triggersCamerasIds = value; }
        }
    }

    [Serializable]
    public class RecordingsLengthAlert : QuasarenObject, IInput_RecordingsLengthAlert
    {
        int id;

        public RecordingsLengthAlert() : this(-1) { }

        /// <summary>
        /// Same id scheme as the gap alert: a positive prevId is kept, and anything else takes
        /// QuasarenId.
        /// </summary>
        public RecordingsLengthAlert(int prevId = -1)
        {
            if (prevId > 0)
                id = prevId;
            else
                id = QuasarenId;
        }

        #region IInput_RecordingsLengthAlert Members

        public int Id
        {
            get
            {
                // As with the gap alert, an id of 0 is filled from QuasarenId on first read.
                if (id == 0)
                    id = QuasarenId;
                return id;
            }
            set { id = value; }
        }

        public string NameElement
        {
            get { return StaticTexts.text_recordingLenghthAlert; }
        }

        public string DescriptionElement
        {
            get { return StaticTexts.text_recordingLenghthAlert; }
        }

        public InputOutputState IsOn
        {
            get { return InputOutputState.On; }
        }

        /// <summary>
        /// As with the gap alert, IsOn is fixed at On and LastOnStamp is the time of the read.
        /// </summary>
        public DateTime LastOnStamp
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// Left null by the constructor until assigned.
        /// </summary>
        public RecordingsLengthAlertConfiguration Configuration { get; set; }

        #endregion

        #region Open / Close methods
        public override string OpenInit(ICmd cmd)
        {
            return "open rec length alert init";
        }

        public override string CloseInit(ICmd cmd)
        {
            return "close rec length alert init";
        }
        #endregion // Open / Close methods
    }

    [Serializable]
    public class RecordingsGapAlertConfiguration : RecordingsAlertConfiguration
    {
        private List<int> _selectedStreamsIds = new List<int>();
        /// <summary>
        /// Each gap threshold, for continuous, motion and other recordings, defaults to 30.
        /// </summary>
        private int _continousRecordingsGap = 30;
        private int _motionRecordingsGap = 30;
        private int _otherRecordingsGap = 30;

        public RecordingsGapAlertConfiguration()
        {

        }
        
        /// <summary>
        /// Stream ids the gap alert applies to. The list starts empty and can be replaced with any
        /// value, null included.
        /// </summary>
        public List<int> SelectedStreamsIds
        {
            get
            {
                return _selectedStreamsIds;
            }
            set
            {
                _selectedStreamsIds = value;

            }
        }

        public int ContinousRecordingsGap
        {
            get { return _continousRecordingsGap; }
            set { _continousRecordingsGap = value; }
        }

        public int MotionRecordingsGap
        {
            get { return _motionRecordingsGap; }
            set { _motionRecordingsGap = value; }
        }

        public int OtherRecordingsGap
        {
            get { return _otherRecordingsGap; }
            set { _otherRecordingsGap = value; }
        }
    }

    [Serializable]
    public class RecordingsLengthAlertConfiguration : RecordingsAlertConfiguration
    {
        List<int> _selectedStreamsIds = new List<int>();
        /// <summary>
        /// Defaults to 30.
        /// </summary>
        int _numberOfRecordingsDays = 30;

        public RecordingsLengthAlertConfiguration()
        {
        }

        /// <summary>
        /// Separate from the gap configuration's list; both start empty.
        /// </summary>
        public List<int> SelectedStreamsIds
        {
            get
            {
                return _selectedStreamsIds;
            }
            set
            {
                _selectedStreamsIds = value;

            }
        }

        public int NumberOfRecordingsDays
        {
            get { return _numberOfRecordingsDays; }
            set { _numberOfRecordingsDays = value; }
        }
    }

}
