using System.Windows.Controls;
using Calsavex.NIS.Common;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// The scenario step that makes a server backup (CreateBackupReaction): with or without the
    /// logs and reports, and the folder it is meant for.
    /// </summary>
    public partial class CreateBackupAction : UserControl, INewCommandReaction
    {
        public CreateBackupAction() : this(null)
        {
        }

        public CreateBackupAction(CommandReaction cr)
        {
            InitializeComponent();
            checkBoxLogs.Content = dictionary.Instance["Logs"];
            checkBoxReports.Content = dictionary.Instance["Reports"];
            ViewModel = new CreateBackupActionViewModel { CommandReactionControl = controlCommandReaction };
            if (cr != null)
                NewCommandReaction = cr;
            folderEntryPath.Text = ViewModel.Path;
            folderEntryPath.LostFocus += (sender, e) => ViewModel.Path = folderEntryPath.Text;
            DataContext = ViewModel;
        }

        public CreateBackupActionViewModel ViewModel { get; }

        public CommandReaction NewCommandReaction
        {
            get
            {
                ViewModel.Path = folderEntryPath.Text;
                return ViewModel.NewCommandReaction;
            }
            set
            {
                ViewModel.NewCommandReaction = value;
                folderEntryPath.Text = ViewModel.Path;
            }
        }
    }
}
