/*
 * A view model for editing one element's alert settings: a list of per-log-type priorities and the
 * voice used to announce alerts. The constructor runs InitViewModel, which stores the element,
 * builds the selectable voices (three fixed kinds plus one entry for each installed speech voice)
 * and picks the voice to show, either from the element's own voice or from the global ClientSide
 * alert voice. It then copies the element's log priorities into an observable list, or, when the
 * element has none and an AppObject is given, creates one priority of "5" for each possible log
 * type. The view binds to LogPrioritiesView, SelectedVoice and the file-name properties. Prepare
 * writes the edits back: UploadFile reads a chosen audio file into the selected voice, then the
 * element's priority list is emptied and refilled from LogPriorities.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Speech.Synthesis;
using System.Windows.Data;
using Seldelor.Utilities.Bindable;
using Logs.Enum;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.ClientSide.Audio;
using Translation;
using Utilities;
using ClientSide = Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client
{
    public class ConfigDevicePrioritiesViewModel : BindableBase
    {
        private ICollectionView logPrioritiesView;
        ///	<summary>
        ///	Gets or sets the LogPrioritiesView of the ConfigDevicePrioritiesViewModel object.
        ///	</summary>
        public ICollectionView LogPrioritiesView
        {
            get
            {
                return logPrioritiesView;
            }

            set
            {
                SetProperty(ref logPrioritiesView, value, nameof(LogPrioritiesView));
            }
        }

        /// <summary>
        /// This initializer runs before the constructor body and reads
        /// ClientSide.Instance.AlertVoice.VoiceType, so the global alert voice must already be set
        /// when this view model is created.
        /// </summary>
        private Tuple<VoiceSetting, string> selectedVoice = new Tuple<VoiceSetting, string>(ClientSide.ClientSide.Instance.AlertVoice, dictionary.Instance[ClientSide.ClientSide.Instance.AlertVoice.VoiceType.ToString()]);

        private long selectedDeviceId;

        /// <summary>
        /// Each pair holds a voice setting and the label shown for it. The fixed kinds use a
        /// translated label, and installed voices use their description. It is filled by
        /// FillAllAlarmVoices, and every voice lookup in InitVoice and InitDefaultVoice searches
        /// it.
        /// </summary>
        public ObservableCollection<Tuple<VoiceSetting, string>> AllAlarmVoicesTypes { get; set; }

        /// <summary>
        /// This property has no backing field, so the SelectedVoice and SelectedElementPriority
        /// setters raise its change notification themselves.
        /// </summary>
        public bool IsFileVisible => SelectedVoice != null && SelectedVoice.Item1.VoiceType == Voice.File;
        ///	<summary>
        ///	Gets or sets the SelectedVoice of the ConfigDevicePrioritiesViewModel object.
        ///	</summary>
        public Tuple<VoiceSetting, string> SelectedVoice
        {
            get
            {
                return selectedVoice;
            }

            set
            {
                // The IsFileVisible notification is raised only when SetProperty reports that the
                // selection actually changed.
                if(SetProperty(ref selectedVoice, value, nameof(SelectedVoice)))
                {
                    OnPropertyChanged("IsFileVisible");
                }
            }
        }

        ///	<summary>
        ///	Gets or sets the SelectedDeviceId of the ConfigDevicePrioritiesViewModel object.
        ///	</summary>
        public long SelectedDeviceId
        {
            get
            {
                return selectedDeviceId;
            }

            set
            {
                SetProperty(ref selectedDeviceId, value, nameof(SelectedDeviceId));
            }
        }

        /// <summary>
        /// Builds the voice choices in a fixed order: OriginalSound, Default and File, then one
        /// CustomVoice entry for each installed voice, whose VoiceValue and label are both the
        /// voice description. The list is appended to, not cleared.
        /// </summary>
        private void FillAllAlarmVoices()
        {
            if(AllAlarmVoicesTypes == null)
            {
                AllAlarmVoicesTypes = new ObservableCollection<Tuple<VoiceSetting, string>>();
            }

            VoiceSetting vs = new VoiceSetting { VoiceType = Voice.OriginalSound, VoiceValue = Voice.OriginalSound.ToString() };
            AllAlarmVoicesTypes.Add(new Tuple<VoiceSetting, string>(vs, dictionary.Instance[vs.VoiceValue]));
            VoiceSetting vs1 = new VoiceSetting { VoiceType = Voice.Default, VoiceValue = Voice.Default.ToString() };
            AllAlarmVoicesTypes.Add(new Tuple<VoiceSetting, string>(vs1, dictionary.Instance[vs1.VoiceValue]));
            VoiceSetting vs3 = new VoiceSetting { VoiceType = Voice.File, VoiceValue = Voice.File.ToString() };
            AllAlarmVoicesTypes.Add(new Tuple<VoiceSetting, string>(vs3, dictionary.Instance[vs3.VoiceValue]));
            // Add all of the installed voices.
            foreach(InstalledVoice voice in SpeechReader.Instance.InstalledVoices)
            {
                string v = voice.VoiceInfo.Description;
                VoiceSetting vs2 = new VoiceSetting { VoiceType = Voice.CustomVoice, VoiceValue = v };
                AllAlarmVoicesTypes.Add(new Tuple<VoiceSetting, string>(vs2, v));
            }

            // Gives the File entry the global alert voice's file data, id and name, but only when
            // the global voice is a File voice and its file exists locally. For example,
            // VoiceFileName "bell.wav" is checked at BaseDirectory + "Audio\bell.wav".
            foreach(Tuple<VoiceSetting, string> db in AllAlarmVoicesTypes)
            {
                if(db.Item1.VoiceType == Voice.File)
                {
                    if(ClientSide.ClientSide.Instance.AlertVoice != null && ClientSide.ClientSide.Instance.AlertVoice.VoiceType == Voice.File && File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + ClientSide.ClientSide.Instance.AlertVoice.VoiceFileName))
                    {
                        db.Item1.File = ClientSide.ClientSide.Instance.AlertVoice.File;
                        db.Item1.VoiceFileId = ClientSide.ClientSide.Instance.AlertVoice.VoiceFileId;
                        db.Item1.VoiceFileName = ClientSide.ClientSide.Instance.AlertVoice.VoiceFileName;
                    }
                }
            }
        }
        private ElementPriority selectedElementPriority;
        ///	<summary>
        ///	Gets or sets the SelectedElementPriority of the ConfigDevicePrioritiesViewModel object.
        ///	</summary>
        public ElementPriority SelectedElementPriority
        {
            get
            {
                return selectedElementPriority;
            }

            set
            {
                SetProperty(ref selectedElementPriority, value, nameof(SelectedElementPriority));
                // Both notifications are raised even when the element did not change, so the
                // bindings re-read the voice selection for the new element.
                OnPropertyChanged(nameof(SelectedVoice));
                OnPropertyChanged(nameof(IsFileVisible));
            }
        }
        /// <summary>
        /// Starts as an empty collection, so the LogPriorities getter never returns null before
        /// InitViewModel replaces it.
        /// </summary>
        private ObservableCollection<LogPriority> logPriorities = new ObservableCollection<LogPriority>();
        ///	<summary>
        ///	Gets or sets the LogPriorities of the ConfigDevicePrioritiesViewModel object.
        ///	</summary>
        public ObservableCollection<LogPriority> LogPriorities
        {
            get
            {
                return logPriorities;
            }

            set
            {
                SetProperty(ref logPriorities, value, nameof(LogPriorities));
            }
        }
        /// <summary>
        /// This command is created in InitViewModel and runs CheckAll with the bound command
        /// parameter.
        /// </summary>
        private RelayCommand checkAllPriority;
        ///	<summary>
        ///	Gets or sets the CheckAllPriority of the ConfigDevicePrioritiesViewModel object.
        ///	</summary>
        public RelayCommand CheckAllPriority
        {
            get
            {
                return checkAllPriority;
            }

            set
            {
                SetProperty(ref checkAllPriority, value, nameof(CheckAllPriority));
            }
        }
        /// <summary>
        /// Used when there is no element or the element has no voice. It selects the entry whose
        /// label equals the translated name of the global voice type, and sets the file names from
        /// the global VoiceFileName when that file exists under Audio, or to empty strings
        /// otherwise.
        /// </summary>
        private void InitDefaultVoice()
        {
            if(ClientSide.ClientSide.Instance.AlertVoice !=null)
            {
                if(string.IsNullOrEmpty(ClientSide.ClientSide.Instance.AlertVoice.VoiceValue))
                {
                    ClientSide.ClientSide.Instance.AlertVoice.VoiceValue = ClientSide.ClientSide.Instance.AlertVoice.VoiceType.ToString();
                }
                Tuple<VoiceSetting, string> item = AllAlarmVoicesTypes.Where(x => x.Item2 == dictionary.Instance[ClientSide.ClientSide.Instance.AlertVoice.VoiceType.ToString()]).FirstOrDefault();
                if(item != null)
                {
                    SelectedVoice = item;
                    if(File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + ClientSide.ClientSide.Instance.AlertVoice.VoiceFileName))
                    {
                        SelectedFileName = ClientSide.ClientSide.Instance.AlertVoice.VoiceFileName;
                        SelectedFullFileName = AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + ClientSide.ClientSide.Instance.AlertVoice.VoiceFileName;
                    }
                    else
                    {
                        SelectedFileName = "";
                        SelectedFullFileName = "";
                    }
                }
                // File.Exists is false for a null or empty path, so whenever no existing file path
                // was set, the selection falls back to the Default entry, whatever voice type was
                // matched above.
                if(!File.Exists(SelectedFullFileName))
                {
                    SelectedVoice = AllAlarmVoicesTypes.Where(x => x.Item1.VoiceType == Voice.Default)
                                                        .FirstOrDefault();
                }
            }
        }
        /// <summary>
        /// Returns true only if no exception occurred. If UploadFile returns false because the
        /// chosen file is missing, the element keeps its previous voice, but the priorities are
        /// still saved and the result can still be true.
        /// </summary>
        public bool Prepare()
        {
            bool res = false;
            try
            {
                if(UploadFile())
                {
                    // Stores the VoiceSetting object that belongs to the selected
                    // AllAlarmVoicesTypes entry itself, not a copy of it.
                    SelectedElementPriority.Voice = SelectedVoice.Item1;
                }
                // The list is emptied or created first, so that the element's priorities are
                // rebuilt from LogPriorities alone through Add. LogPriorities may hold the very
                // objects that were copied from this list.
                if(SelectedElementPriority.ElementPriorities == null)
                {
                    SelectedElementPriority.ElementPriorities = new List<LogPriority>();
                }
                else
                {
                    SelectedElementPriority.ElementPriorities.Clear();
                }

                foreach(LogPriority item in LogPriorities)
                {
                    SelectedElementPriority.Add(item);
                }

                res = true;
            }
            catch(Exception)
            {
            }
            return res;
        }
        /// <summary>
        /// Resolves the displayed voice and file paths from the element's voice. For a File voice
        /// with a stored id, it uses a local cached copy named after the id, downloading it when
        /// needed. It falls back to the global voice's entry and then to Default when no usable
        /// file is found. Any exception is logged, and the element's own voice is then shown.
        /// </summary>
        private void InitVoice()
        {
            try
            {
                if(SelectedElementPriority != null)
                {
                    if(SelectedElementPriority.Voice != null)
                    {
                        if(string.IsNullOrEmpty(SelectedElementPriority.Voice.VoiceValue))
                        {
                            // An empty VoiceValue is filled with the voice type name, such as
                            // "Default", so that later comparisons by value have something to
                            // match.
                            SelectedElementPriority.Voice.VoiceValue = SelectedElementPriority.Voice.VoiceType.ToString();
                        }
                        if(SelectedElementPriority.Voice.VoiceType == Voice.File)
                        {
                            // -1 in VoiceFileId is treated as having no stored file. Such a File
                            // voice is replaced by the global voice's entry in the else branch.
                            if(SelectedElementPriority.Voice.VoiceFileId != -1)
                            {
                                // The cache name is the file id plus the extension of the original
                                // name. For example, id 42 with VoiceFileName "alarm.mp3" gives
                                // BaseDirectory + "Audio\42.mp3".
                                string fileName = AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + SelectedElementPriority.Voice.VoiceFileId.ToString() + Path.GetExtension(SelectedElementPriority.Voice.VoiceFileName);
                                if(!File.Exists(fileName))
                                {
                                    // Only when the cached copy is missing is the file requested
                                    // from the server under the same id-based name. The result is
                                    // stored on the voice, and the disk is checked again below.
                                    SelectedElementPriority.Voice.File = MessagesSender.Instance.GetAudioFile(SelectedElementPriority.Voice.VoiceFileId.ToString() + Path.GetExtension(SelectedElementPriority.Voice.VoiceFileName));
                                }
                                if(SelectedElementPriority.Voice.File != null)
                                {
                                    if(File.Exists(fileName))
                                    {
                                        SelectedFullFileName = fileName;
                                        SelectedFileName = SelectedElementPriority.Voice.VoiceFileName;
                                    }
                                    else
                                    {
                                        // A file was returned but no local copy exists, so the
                                        // voice is replaced by the entry whose label matches the
                                        // translated global voice type.
                                        SelectedElementPriority.Voice = AllAlarmVoicesTypes.Where(x => x.Item2 == dictionary.Instance[ClientSide.ClientSide.Instance.AlertVoice.VoiceType.ToString()])
                                            .Select(a => a.Item1)
                                            .FirstOrDefault();
                                    }
                                }
                                else
                                {
                                    SelectedElementPriority.Voice = AllAlarmVoicesTypes.Where(x => x.Item2 == dictionary.Instance[ClientSide.ClientSide.Instance.AlertVoice.VoiceType.ToString()])
                                                                                        .Select(a => a.Item1)
                                                                                        .FirstOrDefault();
                                }
                            }
                            else
                            {
                                SelectedElementPriority.Voice = AllAlarmVoicesTypes.Where(x => x.Item2 == dictionary.Instance[ClientSide.ClientSide.Instance.AlertVoice.VoiceType.ToString()])
                                    .Select(a => a.Item1)
                                    .FirstOrDefault();
                            }
                            // If matching by translated label found nothing, it next tries the
                            // entry with the same VoiceValue as the global voice, and then the
                            // Default entry.
                            if(SelectedElementPriority.Voice == null)
                            {
                                SelectedElementPriority.Voice = AllAlarmVoicesTypes.Where(x => x.Item1.VoiceValue == ClientSide.ClientSide.Instance.AlertVoice.VoiceValue)
                                    .Select(a => a.Item1)
                                    .FirstOrDefault()
                                    ?? AllAlarmVoicesTypes.Where(x => x.Item1.VoiceType == Voice.Default)
                                    .Select(a => a.Item1)
                                    .FirstOrDefault();
                            }
                            // Selects the first entry with the same voice type. For custom voices,
                            // this is the first installed voice, whatever its description.
                            Tuple<VoiceSetting, string> item = AllAlarmVoicesTypes.Where(x => x.Item1.VoiceType == SelectedElementPriority.Voice.VoiceType)
                                .FirstOrDefault();
                            if(item != null)
                            {
                                SelectedVoice = item;
                                SelectedFileName = SelectedElementPriority.Voice.VoiceFileName;
                                // With a stored id, the path is rebuilt from the id and the file
                                // name's extension. Otherwise the file name is used directly under
                                // Audio.
                                if(SelectedElementPriority.Voice.VoiceFileId != -1)
                                {
                                    SelectedFullFileName = AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + SelectedElementPriority.Voice.VoiceFileId.ToString() + Path.GetExtension(SelectedFileName);
                                }
                                else
                                {
                                    SelectedFullFileName = AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + SelectedElementPriority.Voice.VoiceFileName;
                                }

                            }
                        }
                        else
                        {
                            // Voices that are not File voices are matched by type alone, and the
                            // file-name properties are still filled from the voice's fields.
                            Tuple<VoiceSetting, string> item = AllAlarmVoicesTypes.Where(x => x.Item1.VoiceType == SelectedElementPriority.Voice.VoiceType)
                                .FirstOrDefault();
                            if(item != null)
                            {
                                SelectedVoice = item;
                                SelectedFileName = SelectedElementPriority.Voice.VoiceFileName;
                                if(SelectedElementPriority.Voice.VoiceFileId != -1)
                                {
                                    SelectedFullFileName = AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + SelectedElementPriority.Voice.VoiceFileId.ToString() + Path.GetExtension(SelectedFileName);
                                }
                                else
                                {
                                    SelectedFullFileName = AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + SelectedElementPriority.Voice.VoiceFileName;
                                }

                            }
                        }

                    }
                    else
                    {
                        InitDefaultVoice();
                    }
                }
                else
                {
                    InitDefaultVoice();
                }
            }
            catch(Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("ConfigDevicePriorities InitVoice error ", ex);
                // On failure, the voice shown is a new pair made from the element's own voice and
                // its translated type name. This pair is not one of the AllAlarmVoicesTypes
                // entries.
                SelectedVoice = new Tuple<VoiceSetting, string>(SelectedElementPriority.Voice, dictionary.Instance[SelectedElementPriority.Voice.VoiceType.ToString()]);
            }
        }
        ///	<summary>
        ///	Initializes the ViewModel object.
        ///	</summary>
        public void InitViewModel(ElementPriority ep, AppObject ob)
        {
            // The element must be stored before FillAllAlarmVoices and InitVoice run. InitVoice
            // reads SelectedElementPriority, and every voice lookup searches the list that
            // FillAllAlarmVoices builds.
            SelectedDeviceId = ep.ElementID;
            SelectedElementPriority = ep;

            FillAllAlarmVoices();

            if(ep.Voice == null)
            {
                // When the element has no voice, the global alert voice is preselected first.
                // InitVoice will then hand over to InitDefaultVoice to match it against the list.
                SelectedVoice = new Tuple<VoiceSetting, string>(ClientSide.ClientSide.Instance.AlertVoice, dictionary.Instance[ClientSide.ClientSide.Instance.AlertVoice.VoiceType.ToString()]);
            }

            InitVoice();

            // Replaces the collection with a new one. The view is created only after the list has
            // been filled, so LogPrioritiesView wraps this final collection.
            LogPriorities = new ObservableCollection<LogPriority>();

            if(ep.ElementPriorities != null && ep.ElementPriorities.Count > 0)
            {
                foreach(LogPriority lp in ep.ElementPriorities)
                {
                    LogPriorities.Add(lp);
                }
            }
            // Defaults are created only when an AppObject is supplied and the element has no
            // priorities. With a null AppObject, an element without priorities leaves the list
            // empty.
            if(ob != null)
            {
                if(ep.ElementPriorities == null || ep.ElementPriorities.Count == 0)
                {
                    SetElementDefaultPriorities(ob);
                }

            }

            CheckAllPriority = new RelayCommand(CheckAll);
            // GetDefaultView returns the shared default view for this collection, so anything else
            // bound to the same collection sees the same view.
            LogPrioritiesView = CollectionViewSource.GetDefaultView(LogPriorities);
            LogPrioritiesView.Refresh();
        }

        ///	<summary>
        ///	Initializes a new instance of the ConfigDevicePrioritiesViewModel class.
        ///	</summary>
        public ConfigDevicePrioritiesViewModel(ElementPriority ep, AppObject ob)
        {
            InitViewModel(ep, ob);
        }

        /// <summary>
        /// Sets every row to the text of the command parameter. For example, a parameter of 3 sets
        /// each Priority to "3". A null parameter does nothing. The view is refreshed afterwards so
        /// that the rows are redrawn.
        /// </summary>
        private void CheckAll(object obj)
        {
            if(obj != null && LogPriorities != null)
            {
                foreach(LogPriority lp in LogPriorities)
                {
                    lp.Priority = obj.ToString();
                }
                LogPrioritiesView.Refresh();
            }
        }

        private string selectedFileName;
        ///	<summary>
        ///	Gets or sets the SelectedFileName of the ConfigDevicePrioritiesViewModel object.
        ///	</summary>
        public string SelectedFileName
        {
            get
            {
                return selectedFileName;
            }

            set
            {
                SetProperty(ref selectedFileName, value, nameof(SelectedFileName));
            }
        }

        private string selectedFullFileName;
        ///	<summary>
        ///	Gets or sets the SelectedFullFileName of the ConfigDevicePrioritiesViewModel object.
        ///	</summary>
        public string SelectedFullFileName
        {
            get
            {
                return selectedFullFileName;
            }

            set
            {
                SetProperty(ref selectedFullFileName, value, nameof(SelectedFullFileName));
            }
        }

        /// <summary>
        /// Returns true when the selected voice is not a File voice, since there is nothing to
        /// read. Returns false when the full path does not exist or reading throws; in the second
        /// case the error is logged.
        /// </summary>
        public bool UploadFile()
        {
            bool res = true;
            try
            {
                if(SelectedVoice != null && SelectedVoice.Item1.VoiceType == Voice.File)
                {
                    if(File.Exists(SelectedFullFileName))
                    {
                        // Replaces any previous file data with a new buffer read from the full
                        // path. Both the transfer name and VoiceFileName take the short name, for
                        // example "alarm.mp3", not the full path.
                        SelectedVoice.Item1.File = new TransferedFile();
                        SelectedVoice.Item1.File.BufferFromFile(SelectedFullFileName);
                        SelectedVoice.Item1.File.FileName = SelectedFileName;
                        SelectedVoice.Item1.VoiceFileName = SelectedFileName;
                    }
                    else
                    {
                        res = false;
                    }
                }
            }
            catch(Exception ex)
            {
                res = false;
                LogsTools.AddErrorToFileWithInnerExceptions("cannot upload file to voice ", ex);
            }
            return res;
        }

        /// <summary>
        /// Returns a new list that copies each of the AppObject's possible log types, in order.
        /// </summary>
        private List<LogType> getElementPossibleLogTypes(AppObject appObj)
        {
            List<LogType> logs = new List<LogType>();
            foreach(LogType lt in appObj.PossibleLogTypes)
            {
                logs.Add(lt);
            }
            return logs;
        }

        /// <summary>
        /// Appends one LogPriority with priority "5" for each of the AppObject's possible log
        /// types, in the order they are listed, to the current LogPriorities collection.
        /// </summary>
        private void SetElementDefaultPriorities(AppObject appObj)
        {
            if(LogPriorities == null)
            {
                LogPriorities = new ObservableCollection<LogPriority>();
            }

            getElementPossibleLogTypes(appObj);
            foreach(LogType item in appObj.PossibleLogTypes)
            {
                LogPriority log = new LogPriority(item, "5");
                LogPriorities.Add(log);
            }
        }
    }
}
