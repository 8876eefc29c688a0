/*
 * Shows a tool window whose data context is a view model built from two door lists.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Security.Principal;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for ReaderListWindow.xaml
    /// </summary>
    public partial class ReaderListWindow : ToolWindowBase
    {
        public ReaderListWindow()
        {
            InitializeComponent();
        }


        /// <summary>
        /// The parameterless constructor runs first, so lbReadersInfo already exists when its
        /// translated header is set.
        /// </summary>
        public ReaderListWindow(List<Door> list, List<Door> readers) : this()
        {
            DataContext = new ReaderListWindowViewModel(list, readers);
            lbReadersInfo.Content = Translation.dictionary.Instance["Readers Information"];
        }
    }
}
