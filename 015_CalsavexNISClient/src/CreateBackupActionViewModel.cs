using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Edits a CreateBackupReaction; the delay comes from the shared CommandReactionControl.
    /// </summary>
    public class CreateBackupActionViewModel : ViewModelBase
    {
        private CreateBackupReaction reaction = new CreateBackupReaction();

        public INewCommandReaction CommandReactionControl { get; set; }

        public bool HasLogs
        {
            get => reaction.HasLogs;
            set { reaction.HasLogs = value; OnPropertyChanged(nameof(HasLogs)); }
        }

        public bool HasReports
        {
            get => reaction.HasReports;
            set { reaction.HasReports = value; OnPropertyChanged(nameof(HasReports)); }
        }

        public string Path
        {
            get => reaction.Path;
            set { reaction.Path = value; OnPropertyChanged(nameof(Path)); }
        }

        /// <summary>
        /// No folder (the server's backup folder) or a full path without invalid characters.
        /// </summary>
        public bool IsPathOk()
        {
            return string.IsNullOrEmpty(Path)
                || (Path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) < 0 && System.IO.Path.IsPathRooted(Path));
        }

        public CommandReaction NewCommandReaction
        {
            get
            {
                if (CommandReactionControl?.NewCommandReaction != null)
                    reaction.Delay = CommandReactionControl.NewCommandReaction.Delay;
                else if (CommandReactionControl != null)
                    CommandReactionControl.NewCommandReaction = reaction;
                return reaction;
            }
            set
            {
                reaction = value as CreateBackupReaction ?? new CreateBackupReaction();
                if (CommandReactionControl != null)
                {
                    CommandReactionControl.NewCommandReaction = reaction;
                    ((CommandReactionControl)CommandReactionControl).SetControls();
                }
                OnPropertyChanged(nameof(HasLogs));
                OnPropertyChanged(nameof(HasReports));
                OnPropertyChanged(nameof(Path));
            }
        }
    }
}
