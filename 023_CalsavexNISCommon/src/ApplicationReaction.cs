/*
 * Holds the base type of all command reactions and the reactions that run inside the client
 * application. CommandReaction lists its serializable subclasses for XmlSerializer. It runs any
 * reaction on the thread pool after an optional delay in whole seconds, which Cancel can cut
 * short. ApplicationReaction forwards itself to the kernel's connections for delivery to operator
 * applications. Subclasses supply a Details suffix that the sealed Desc appends to a translated
 * command name. CommandTargetItem pairs an operator target kind with an id.
 */
using System;
using System.Xml.Serialization;


namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ApplicationReaction : CommandReaction
    {
        /// <summary>
        /// Details is not serialized. Subclasses override it with a computed getter, so it is
        /// derived from their own fields each time Desc is read.
        /// </summary>
        [XmlIgnore]
        protected virtual string Details { get; set; }

        public ApplicationReactionType ReactionType { get; set; }
        public TargetReactionType Target { get; set; }
        public OperatorTarget OperatorTarget { get; set; }
        public long TargetId { get; set; }
        public string printersSelection { get; set; }
        public PrintReactionType PrintReaction { get; set; }

        public ApplicationReaction() { }

        public override void Execute(object source)
        {
            // A reaction aimed at the source operator needs a ClientCommunicationBase source to
            // reply to. Any other source, including null, only produces an error log and nothing
            // is sent.
            if (OperatorTarget == OperatorTarget.Source && !(source is ClientCommunicationBase))
            {
                GenerateReactionError();
                return;
            }

            Kernel.KernelFactory.Instance.Connections.SendApplicationCommand(this, source);
        }

        private void GenerateReactionError()
        {
            // The log message carries Desc, so the failing reaction can be identified by its
            // readable label.
            string message = String.Format("{0} [{1}]", Translation.dictionary.Instance["Reaction error - unknown source"], Desc);
            AppLog log = new AppLog(Logs.Enum.LogType.ApplicationReaction_Execute, message);
            Kernel.KernelFactory.Instance.AddLog(log);
        }

        private string BaseDesc
        {
            get
            {
                return String.Format("{0}: {1}", Translation.dictionary.Instance["Application command"], Translation.dictionary.Instance[ReactionType.ToString()]);
            }
        }

        public sealed override string Desc
        {
            get
            {
                // Desc is always "<command>: <type> <details>". When Details is empty the result
                // ends with a single space.
                return String.Format("{0} {1}", BaseDesc, Details);
            }
        }
    }

    [Serializable]
    [XmlInclude(typeof(AddAlarmReaction))]
    [XmlInclude(typeof(AddProgramAlarmReaction))]
    [XmlInclude(typeof(AppObjectCommandReaction))]
    [XmlInclude(typeof(ExecuteOrderReaction))]
    [XmlInclude(typeof(ChangeCameraOnDisplayReaction))]
    [XmlInclude(typeof(CancelOtherReaction))]
    [XmlInclude(typeof(SendMailReaction))]
    [XmlInclude(typeof(SendSMSReaction))]
    [XmlInclude(typeof(ApplicationReaction))]
    [XmlInclude(typeof(OpenPanelReaction))]
    [XmlInclude(typeof(SetDefaultSettingsReaction))]
    [XmlInclude(typeof(SpeakReaction))]
    [XmlInclude(typeof(ExecuteAppReaction))]
    [XmlInclude(typeof(ShowEventsWindowReaction))]
    [XmlInclude(typeof(ShowMessageReaction))]
    [XmlInclude(typeof(PlayAudioFileReaction))]
    [XmlInclude(typeof(ShowVideoOnCameraDisplayReaction))]
    [XmlInclude(typeof(ChangeZoneCompositionReaction))]
    [XmlInclude(typeof(RevertZoneCompositionReaction))]
    [XmlInclude(typeof(ExecuteReactionReaction))]
    [XmlInclude(typeof(VirtualZoneReaction))]
    [XmlInclude(typeof(GenerateRaportReaction))]
    [XmlInclude(typeof(TriggerReactionBase))]
    [XmlInclude(typeof(VariableReactionBase))]
    [XmlInclude(typeof(CommitAlarmReaction))]
    [XmlInclude(typeof(GenerateTemperatureLog))]
    [XmlInclude(typeof(ChangeElementLayerReaction))]
    [XmlInclude(typeof(MinimizePanelReaction))]
    [XmlInclude(typeof(MaximizePanelReaction))]
    [XmlInclude(typeof(ClosePanelReaction))]
    [XmlInclude(typeof(ScreenshotReaction))]
    [XmlInclude(typeof(PrintFromFile))]
    [XmlInclude(typeof(ChangeElementOpacityReaction))]
    [XmlInclude(typeof(CreateBackupReaction))]
    [XmlInclude(typeof(GenerateVirtualVariableLog))]
    public abstract class CommandReaction : IComparable
    {
        /// <summary>
        /// Delay is the wait before execution, in whole seconds; zero or a negative value runs the
        /// reaction immediately.
        /// </summary>
        public int Delay { get; set; }

        private bool cancel = false; // Nie mozemy messange przerwac :( - ten mechanizm dla podstwowych reakcji sprawdza się

        /// <summary>
        /// CompareTo returns only 0 or -1. It gives 0 only when obj has the same runtime type and
        /// no property check below fails; any other type gives -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            int compare = 0;

            if (obj.GetType() == this.GetType())
            {
                System.ComponentModel.TypeConverter tconverter = System.ComponentModel.TypeDescriptor.GetConverter(this);
                foreach (System.ComponentModel.PropertyDescriptor property in System.ComponentModel.TypeDescriptor.GetProperties(this.GetType()))
                {
                    // Boxed values compare as references here, so value-type properties almost
                    // always continue into the IComparable branch, which decides by CompareTo.
                    if (property.GetValue(this) != property.GetValue(obj))
                        if (property.GetValue(this) is IComparable)
                        {
                            if ((property.GetValue(this) as IComparable).CompareTo(property.GetValue(obj)) != 0)
                                return -1;
                            else continue;
                        }
                        else if (property.GetValue(this) is System.Collections.ICollection)
                        {
                            // For a collection property, Tools.Compare's result is returned at
                            // once, and the properties after it are not checked.
                            return Tools.Compare(property.GetValue(this) as System.Collections.ICollection, property.GetValue(obj) as System.Collections.ICollection);
                        }
                        else if (property.GetValue(this) == null || property.GetValue(obj) == null || property.GetValue(this).ToString() != property.GetValue(obj).ToString())
                            return -1;
                }
            }
            else compare = -1;

            return compare;
        }

        internal void ExecuteAsAsyncIfNeeded(object source)
        {
            // The work always goes to the thread pool, even when Delay is zero, so the caller
            // never blocks on the delay or on Execute.
            System.Threading.Tasks.Task.Run(() => ExecuteAfterDelay(source));
        }

        private void ExecuteAfterDelay(object source)
        {
            try
            {
                // The flag is reset at the start of each run, so a Cancel issued before the task
                // starts has no effect. It is one field per instance, so Cancel stops every
                // pending run of this same object.
                cancel = false;
                // The delay is split into one-second sleeps so that Cancel takes effect within
                // about a second. For example, Delay 5 with Cancel called after 2.5 s stops during
                // the third sleep, and Execute is skipped.
                for (int i = 0; i < Delay && !cancel; i++)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                if (!cancel)
                {
                    Execute(source);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from Execute are written to the file log only and are not rethrown to
                // the thread pool.
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Command reaction ExecuteAfterDelay ", ex);
            }
        }

        public void Cancel()
        {
            cancel = true;
        }

        public virtual CommandReaction Clone()
        {
            // MemberwiseClone is shallow: reference members such as Orders, lists or streams stay
            // shared with the original.
            return (CommandReaction)MemberwiseClone();
        }


        public abstract void Execute(object source);

        public abstract string Desc { get; }

    }

    //Used to store a list of targets in reactions that must cover more a specific user account
    [Serializable]
    public class CommandTargetItem
    {
        public CommandTargetItem()
        {
            // A target made with the parameterless constructor means all operators, with TargetId
            // 0.
            Target = OperatorTarget.All;
        }

        public CommandTargetItem(OperatorTarget target, long id = 0)
        {
            Target = target;
            TargetId = id;
        }

        public OperatorTarget Target { get; set; }

        public long TargetId { get; set; }

    }


    [Serializable]
    public class ExecuteAppReaction : ApplicationReaction
    {
        public string Path { get; set; }
        public string Params { get; set; }

        public ExecuteAppReaction() { }

        protected override string Details
        {
            get
            {
                string details = "";
                // GetFileName strips the directory, so only the executable's name, plus any
                // parameters, shows in the description. For example "C:\\tools\\run.exe" with "-q"
                // gives "(run.exe | -q)".
                string fileName = System.IO.Path.GetFileName(Path);
                if (!String.IsNullOrEmpty(fileName))
                {
                    if (String.IsNullOrEmpty(Params))
                        details = $"({fileName})";
                    else
                        details = $"({fileName} | {Params})";
                }
                return details;
            }
        }

    }
}
