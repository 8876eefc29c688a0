/*
 * Filters a list of connected users by IP, name and version text taken from the embedded search
 * control. Each search event schedules ApplySearchingCriteria through one shared deferred action
 * with a 250 ms delay. That method takes the default collection view over the inner list's items
 * and installs a filter that keeps a row only when all three criteria match. RefreshFilter removes
 * the filter again and resets the search control. InitWithFullStaff passes the user collection to
 * the inner list.
 */
using Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl;
using Calsavex.NIS.Common.Essential.Visualization.VisualElements.Users;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Логика взаимодействия для UsersElementControl.xaml
    /// </summary>
    public partial class UsersElementControl : UserControl
    {
        #region ===Construction
        public int MonitorNb { get; set; }

        /// <summary>
        /// Assigned only in ApplySearchingCriteria, so RefreshFilter expects a search to have run
        /// before it is called.
        /// </summary>
        public ICollectionView View { get; set; }

        private readonly TimeSpan searchDelay = TimeSpan.FromMilliseconds(250);
        DeferredAction defferedAction;

        private ObservableCollection<ConnectedUserRowAdapter> users;
     
        public UsersElementControl()
            : base()
        {
            this.InitializeComponent();

            this.Init();
        }

        public void Init()
        {
            this.AttachHandlers();
        }

        internal void RefreshFilter()
        {
            // A null filter lets the view show every row again; the search control's fields and
            // results are cleared after that.
            this.View.Filter = null;

            nLogSearchingControl.InitBaseFields();
            nLogSearchingControl.ClearSearchingResult();
        }

        #endregion ===Construction

        #region ===Search

        void AttachHandlers()
        {
            nLogSearchingControl.SearchingRaised += NLogSearchingControl_SearchingRaised;
        }
        

        /// <summary>
        /// The deferred action is created on the first event and reused; every event, the first
        /// included, calls Defer with the 250 ms delay instead of filtering at once.
        /// </summary>
        void NLogSearchingControl_SearchingRaised(object sender, UserSearchRaisedEventArgs e)
        {
            if (defferedAction == null)
            {
                defferedAction = DeferredAction.Create(() =>  ApplySearchingCriteria(e.Type));
            }
            defferedAction.Defer(searchDelay);
        }

        public void ApplySearchingCriteria(UserSearchingType type)
        {
            // GetDefaultView returns the view shared by all bindings to this source, so the filter
            // changes what the inner list shows; with no ItemsSource it yields null and no filter
            // is set.
            View = CollectionViewSource.GetDefaultView(UserSortList.NUserList.ItemsSource);
            if (this.View != null)
            {
                this.View.Filter = this.GeneralFilter;
            }       
        }


        /// <summary>
        /// Items of any other type are hidden; an empty criterion matches every row, so with all
        /// three fields empty every user is shown.
        /// </summary>
        private bool GeneralFilter(object ob)
        {
            if (ob is ConnectedUserRowAdapter)
            {
                return this.SortingIP(ob) && this.SortingName(ob) && this.SortingVersion(ob);
            }
            return false;
        }
        private bool SortingIP(object ob)
        {
            ConnectedUserRowAdapter item = ob as ConnectedUserRowAdapter;

            if (String.IsNullOrEmpty(this.nLogSearchingControl.SelectedIpText)) { return true; };
            return 
                (item.IP.IndexOf(this.nLogSearchingControl.SelectedIpText, StringComparison.OrdinalIgnoreCase) >= 0) 
                || (!(item.IP.IndexOf(this.nLogSearchingControl.SelectedIpText, StringComparison.OrdinalIgnoreCase) < 0));
        }

        private bool SortingName(object ob)
        {
            ConnectedUserRowAdapter item = ob as ConnectedUserRowAdapter;

            if (String.IsNullOrEmpty(this.nLogSearchingControl.SelectedNameText)) { return true; };
            return 
                (item.Name.IndexOf(this.nLogSearchingControl.SelectedNameText, StringComparison.OrdinalIgnoreCase) >= 0)
                || (!(item.Name.IndexOf(this.nLogSearchingControl.SelectedNameText, StringComparison.OrdinalIgnoreCase) < 0));
        }

        private bool SortingVersion(object ob)
        {
            ConnectedUserRowAdapter item = ob as ConnectedUserRowAdapter;

            if (String.IsNullOrEmpty(this.nLogSearchingControl.SelectedVersionText)) { return true; };
            return 
                (item.Version.IndexOf(this.nLogSearchingControl.SelectedVersionText, StringComparison.OrdinalIgnoreCase) >= 0)
                || (!(item.Version.IndexOf(this.nLogSearchingControl.SelectedVersionText, StringComparison.OrdinalIgnoreCase) < 0));
        }
        #endregion ===Search

        internal void InitWithFullStaff(ObservableCollection<ConnectedUserRowAdapter> userCollection)
        {
            users = userCollection;
            // The inner list only stores the reference in its Users property.
            UserSortList.Init(userCollection);
            this.Init();
        }
    }
}
