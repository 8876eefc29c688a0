/*
 * Shows a dialog for picking a folder on the server. Init fills the tree's collection with the
 * folders the server returns for a starting path. Selecting a node makes its path the chosen path
 * and moves the add-folder flag from the previous node to it. It then re-runs validation, which
 * reports an error until a path is chosen. A child folder can be added by name under the selected
 * node, and confirming the dialog sets its result to OK.
 */
namespace Calsavex.NIS.Client.Controls
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using Calsavex.NIS.Common;
    using Calsavex.NIS.Common.ClientSide;
    using Translation;

    public partial class ServerDirectory : CfgControlWithPrimitiveValidation, IDialogResult, IComponentConnector
    {
        public ServerDirectory(string path)
        {
            this.InitializeComponent();
            // Binding the control to itself lets the XAML reach Collection, SelectedFolder and the
            // other properties directly.
            this.DataContext = this;
            this.Init(path);
        }
        public void Init(string path)
        {
            // Called from the constructor, ChoosePath is still unset, so the choose-folder message
            // is shown from the start.
            this.Validations();
            this.Collection = new ObservableCollection<ServerFolder>();
            // The collection is rebuilt from scratch with the folders the server returns for path.
            foreach (var folder in MessagesSender.Instance.GetServerDirectories(path))
            {
                this.Collection.Add(folder);
            }
        }
        public string ChoosePath { get; set; }
        public ObservableCollection<ServerFolder> Collection { get; set; }
        public ServerFolder SelectedFolder { get; set; }
        public ServerFolder OldSelectedFolder { get; set; }
        public override string WindowName => dictionary.Instance["ReportsPath"];
        public override Size WindowSize => new Size(500, 500);
        public System.Windows.Forms.DialogResult DialogResult { get; set; }
        public override SizeToContent SizeToContentProperty => SizeToContent.Height;
        public override EnumButtons WindowButtons => EnumButtons.Cancel | EnumButtons.Ok;
        /// <summary>
        /// Confirming only records OK; the chosen folder stays available in ChoosePath.
        /// </summary>
        internal override void OnSave() => this.DialogResult = System.Windows.Forms.DialogResult.OK;
        private void Validations()
        {
            if (string.IsNullOrEmpty(this.ChoosePath))
            {
                this.Validate(dictionary.Instance["ChooseFolder"]);
            }
            else
            {
                this.Validate(string.Empty);
            }
        }
        private void SelectItemEvent(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView treeView = sender as TreeView;
            // Keeping the previous selection lets its AddFolder flag be cleared, so only the
            // current node carries it.
            this.OldSelectedFolder = this.SelectedFolder;
            this.SelectedFolder = treeView.SelectedItem as ServerFolder;
            if (this.OldSelectedFolder != null)
            {
                this.OldSelectedFolder.AddFolder = false;
            }
            this.SelectedFolder.AddFolder = true;
            // Once the path is non-empty, revalidating clears the choose-folder message.
            this.ChoosePath = this.SelectedFolder.Path;
            this.Validations();
        }
        private void NewFolder(object sender, MouseButtonEventArgs e)
        {
            // Blank or whitespace names add nothing. The child's Path is the parent's Path, a
            // backslash and the name, so "D:\Reports" with "Monthly" gives "D:\Reports\Monthly".
            if (!string.IsNullOrWhiteSpace(this.SelectedFolder.AddFolderName))
            {
                this.SelectedFolder.MyFolders.Add(new ServerFolder
                {
                    Name = this.SelectedFolder.AddFolderName,
                    Path = this.SelectedFolder.Path + "\\" + this.SelectedFolder.AddFolderName
                });
            }
            // The name box is reset to the localized default and the parent is marked as
            // non-empty, whether or not a child was added.
            this.SelectedFolder.AddFolderName = dictionary.Instance["NewFolder"];
            this.SelectedFolder.IsNotEmptyFolder = true;
        }
    }
}
