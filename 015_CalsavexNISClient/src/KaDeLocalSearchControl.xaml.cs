using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Essential.Integrations.KaDe.LocalSearch;
using System.Threading;
using CustomControls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for KaDeLocalSearchControl.xaml
    /// </summary>
    public partial class KaDeLocalSearchControl : UserControlWithNotifyPropChanged
    {
        /// <summary>
        /// PropertyChanged fires only on a real change, which avoids needless notifications to the
        /// expander bound to this property.
        /// </summary>
        public bool IsExpanderExpanded
        {
            get { return isExpanderExpanded; }
            set
            {
                if (isExpanderExpanded != value)
                {
                    isExpanderExpanded = value;
                    OnPropertyChanged("IsExpanderExpanded");
                }
            }
        }
        public long SystemID { get; set; }
        public List<KaDeControllerDetails> listCont { get; set; }
        bool isExpanderExpanded;
        bool keepAsking = true;
        List<Common.AppObject> LAppObs;
        Thread t;

        /// <summary>
        /// Konstruktor klase KaDeLocalSearchControl
        /// </summary>
        public KaDeLocalSearchControl()
        {
            InitializeComponent();
            DataContext = listCont;

            // The expander gets this control as its DataContext so it can bind to
            // IsExpanderExpanded, whatever the control's own DataContext is.
            expander.DataContext = this;
        }

        /// <summary>
        /// Konstruktor klase KaDeLocalSearchControl koji prima sistem na koji se dodaje kontrolor, 
        /// kao i listu postojecih objekata u sistemu
        /// </summary>
        /// <param name="systemID">ID sistema na koji se dodaje kontrolor</param>
        /// <param name="lAppOb">Lista postojecih objekata u sistemu</param>
        public KaDeLocalSearchControl(long systemID, List<Common.AppObject> lAppOb)
            : this()
        {
            this.SystemID = systemID;
            LAppObs = lAppOb;
        }

        /// <summary>
        /// Event za dugme za trazenje kontrolera u LAN mreznom okruzenju
        /// </summary>
        /// <param name="sender">Kontrola koja je pokrenula event</param>
        /// <param name="e"></param>
        private void buttonSearch_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Results from the previous search are cleared and the expander collapsed before a new
            // request goes out.
            IsExpanderExpanded = false;
            controllersDataGrid.ItemsSource = null;
            listCont = null;
            StartSearchingForControlers();
        }

        /// <summary>
        /// Funkcija za pokretanje trazenja KaDe kontrolera
        /// </summary>
        private void StartSearchingForControlers()
        {
            // Polling starts only when the server replies InQueue. A null reply or any other
            // result ends the search with an empty grid.
            MessageTransfer messageTransfer = MessagesSender.Instance.GetKaDeControllerFromLAN(new KaDeSearchControllerPacket() { isSearching = true });
            if (messageTransfer != null && messageTransfer != null && messageTransfer.commandResult == CommandResult.InQueue)
            {
                lock (this)
                {
                    commandId = messageTransfer.id;
                    // The poll runs on a background thread so the UI stays responsive and the
                    // thread does not keep the process alive on exit.
                    t = new Thread(() => askStateOfCommand(commandId));
                    t.IsBackground = true;
                    t.Start();
                    keepAsking = true;
                }
            }
        }
        private int commandId { get; set; }
        /// <summary>
        /// Polls every 100 ms while the state is Sent, InQueue or InProgress. It stops on Success,
        /// on any other result, on a null reply, or when the reply id differs from the one asked
        /// for.
        /// </summary>
        private void askStateOfCommand(int id)
        {
            while (keepAsking)
            {
                MessageTransfer messageTransfer = MessagesSender.Instance.AskCommandState(id);
                if (messageTransfer != null && messageTransfer != null && messageTransfer.id == id)
                {
                    if (messageTransfer.commandResult == CommandResult.Sent || messageTransfer.commandResult == CommandResult.InQueue || messageTransfer.commandResult == CommandResult.InProgress)
                    {
                        Thread.Sleep(100);
                        keepAsking = true;
                    }
                    else if (messageTransfer.commandResult == CommandResult.Success)
                    {
                        keepAsking = false;
                        if (messageTransfer.commandType == CommandType.SearchKadeControllerOnLAN)
                        {
                            var list = messageTransfer.result;
                            // If the result is not a KaDeSearchControllerPacket or has no details,
                            // listCont becomes null and the grid shows nothing.
                            listCont = (list as KaDeSearchControllerPacket)?.LcontsDetails?.ToList();

                        // This runs on the polling thread, so the grid must be updated through its
                        // Dispatcher.
                        controllersDataGrid.Dispatcher.Invoke(() =>
                        {
                            controllersDataGrid.ItemsSource = listCont;
                        });
                            t = null;
                        }
                    }
                    else
                    {
                        keepAsking = false;
                    }

                }
                else
                {
                    keepAsking = false;
                }
            }
        }
        /// <summary>
        /// Event za LeftButtonUp kontrolu controllersDatagrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void controllersDataGrid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var item = controllersDataGrid.SelectedItem;
        }
        /// <summary>
        /// Klik event za dugme za promenu IP adrese kontrolera
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnChangeIp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var selectedItem = (KaDeControllerDetails)controllersDataGrid.SelectedItem;
        }
        /// <summary>
        /// Dupli klik event na controllersDataGrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void controllersDataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
    }
}
