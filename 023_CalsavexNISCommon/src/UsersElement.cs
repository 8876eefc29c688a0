/*
 * Visual element that shows connected users in a sortable list control. Init builds the control,
 * fills an observable collection of row adapters from the client's connected users, and applies
 * the monitor number, list height and row font. OnAddUsers replaces the whole collection and
 * reposts itself to the control's dispatcher when called from another thread. SetDefaultSettings
 * does the same before refreshing the filter for its own id. The height and font setters push
 * changes into the control once it exists.
 */
using Calsavex.NIS.Common.BaseClasses;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Calsavex.NIS.Common.Essential.Visualization.VisualElements.Users;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class UsersElement : VisualElement, IAngleHidden, IDefaultSettings
    {
        /// <summary>
        /// Backing value for UserListHeight, counted in rows rather than pixels.
        /// </summary>
        double userControlHeight;
        Font logTypeFont = new Font(new System.Windows.Media.FontFamily("Caladea"), 40, false, false, System.Windows.Media.Colors.Black);
        Font logTypeDetailsFont = new Font(new System.Windows.Media.FontFamily("Caladea"), 26, false, false, System.Windows.Media.Colors.Black);

        [System.Runtime.Serialization.IgnoreDataMember]
        [XmlIgnore]
        public ObservableCollection<ConnectedUserRowAdapter> userCollection { get; set; }

        #region Constructors
        public UsersElement() : base()
        {
        }

        public UsersElement(bool genId) : base(genId)
        {
            // On a fresh instance the collection is null, so this sets the defaults of monitor 1
            // and a list height of 10 rows.
            if (userCollection == null)
            {
                userCollection = new ObservableCollection<ConnectedUserRowAdapter>();
                MonitorNb = 1;
                UserListHeight = 10;
            }
        }
        #endregion Constructors

        private double GetActualUserListViewItemHeight
        {
            get
            {
                // Throws while MyControl is null, so it may only be read after Init has created
                // the control.
                return MyControl.UserSortList.GetListViewItemHeight();
            }
        }

        #region Properties

        [XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public UsersElementControl MyControl
        {
            get { return WPFElement as UsersElementControl; }
        }

        [UserPropertyNumeric("MonitorNb", 1, 6, 1, null)]
        public int MonitorNb { get; set; }

        [UserPropertyNumeric("NLogListHeight", 1, 100, 1, null)]
        public double UserListHeight
        {
            get
            {
                return userControlHeight;
            }
            set
            {
                userControlHeight = value;
                if (MyControl != null)
                {
                    // Converts rows to pixels. For example, 10 rows with an item height of 23.6
                    // become 10 × 24 = 240.
                    MyControl.UserSortList.UserListHeight = (value * Math.Round(GetActualUserListViewItemHeight));
                }
            }
        }


        #endregion Properties

        public override void Init(VisualElementInitParameters initParameters)
        {
            // MyControl is a cast of WPFElement, so every later step in Init depends on this
            // assignment.
            WPFElement = new UsersElementControl();

            base.Init(initParameters);

            // If Init runs off the UI thread, OnAddUsers posts itself, and this collection is
            // filled after it has been handed to the control below.
            userCollection = new ObservableCollection<ConnectedUserRowAdapter>();
            OnAddUsers(ClientSide.ClientSide.Instance.ConnectedUsers);

            // A non-positive MonitorNb is corrected to 1 but is not passed to the control.
            if (MonitorNb > 0)
            {
                MyControl.MonitorNb = MonitorNb;
            }
            else
            {
                MonitorNb = 1;
            }

            MyControl.InitWithFullStaff(userCollection);
            // Applied again here because the setter skips the control while MyControl is null, for
            // example when the value was set before Init.
            MyControl.UserSortList.UserListHeight = UserListHeight * Math.Round(GetActualUserListViewItemHeight);

            InitLogTypeDetailsFont();

            OnPropertyChanged("userCollection");
            OnPropertyChanged("Users");
            
        }

        protected override void SetDefaultScale()
        {
            originalScaleY = 634 / ClientSide.Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 1.167192429022082;
        }


        internal void OnAddUsers(List<ConnectedUser> users)
        {
            if (MyControl != null)
            {
                // Off the UI thread the call reposts itself at Send priority and returns. The
                // collection, which is bound to WPF, is then rebuilt on the dispatcher thread.
                if (!MyControl.Dispatcher.CheckAccess())
                {
                    MyControl.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send,
                        new DelAddLog(OnAddUsers), users);
                    return;
                }
            }

            // Covers calls that arrive before any constructor or Init has created the collection.
            if (userCollection == null)
            {
                userCollection = new ObservableCollection<ConnectedUserRowAdapter>();
            }

            // The list is replaced, not merged, so it mirrors exactly the users passed in; a null
            // list throws in the loop after clearing.
            userCollection.Clear();
            foreach (ConnectedUser connUser in users)
            {
                userCollection.Add(new ConnectedUserRowAdapter(connUser));
            }
        }


        [UserPropertyFont("Content font size")]
        public Font LogTypeDetailsMyFont
        {
            get { return logTypeDetailsFont; }
            set
            {
                logTypeDetailsFont = value;
                // Before Init the font is only stored, and Init applies it later.
                if (MyControl != null)
                {
                    InitLogTypeDetailsFont();
                }
            }
        }

        /// <summary>
        /// Requires MyControl. It maps the font's italic and bold flags to WPF styles and weights
        /// and builds a new brush from its colour.
        /// </summary>
        void InitLogTypeDetailsFont()
        {
            MyControl.UserSortList.RowItemFontFamily = LogTypeDetailsMyFont.AsFontFamily;
            MyControl.UserSortList.RowItemFontSize = LogTypeDetailsMyFont.Size;
            MyControl.UserSortList.RowItemFontStyle = LogTypeDetailsMyFont.Italic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
            MyControl.UserSortList.RowItemFontWeight = LogTypeDetailsMyFont.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
            MyControl.UserSortList.RowItemFontForeground = new System.Windows.Media.SolidColorBrush(LogTypeDetailsMyFont.FontColorMedia);

        }

        #region IDefaultSettings implementation

        private delegate void DelAddLog(List<ConnectedUser> users);
        private delegate void DefaultSet(long id);
        public void SetDefaultSettings(long id)
        {
            // Calls with another id do nothing.
            if (Id == id && MyControl != null)
            {
                if (MyControl != null)
                {
                    if (!MyControl.Dispatcher.CheckAccess())
                    {
                        // Reposted with the same id, so the id check passes again on the UI thread
                        // before the refresh.
                        MyControl.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send,
                            new DefaultSet(SetDefaultSettings), id);
                        return;
                    }
                }
                // The filter is refreshed only when the control has a view to refresh.
                if (MyControl.View != null)
                {
                    MyControl.RefreshFilter();
                }
            }
        }

        #endregion

    }
}
