/*
 * Runs a dialog that compares a Polon 6000 central's existing elements with a configuration read
 * from XML and collects the actions chosen for each row. The factory constructor starts bwFactory
 * to read the XML. When it completes, factory.LoadFromFileCompleted reaches
 * OnLoadFromFileCompleted. If old elements exist, that handler hands both lists to the view model
 * and starts its worker; otherwise it finishes at once with OK and ElementsCreated. Initialize
 * must run before that point, because it creates the view model. Save waits for the view model's
 * prepared list. Cancel and every error stop the reader, set Cancel and call
 * cfg.CancelPolon6000Conf, and the new, old and actions grids scroll together under the CanScroll
 * flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.P6000.ConfigurationUpdater;
using Calsavex.NIS.Client.Devices.PolonFactory.P6000;
using Calsavex.NIS.Client.Devices.PolonModel;
using Utilities;
using Common;
using System.Windows;
using Seldelor.Utilities;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.PolonFactory;

namespace Calsavex.NIS.Client.PolonFactory.P6000
{
    /// <summary>
    /// Interaction logic for Polon6000DeviceConfigurationWindow.xaml
    /// </summary>
    public partial class Polon6000DeviceConfigurationWindow : CfgControl, IDialogResult
    {
        /// <summary>
        /// Created only in Initialize, so it stays null until Initialize runs, and many handlers
        /// skip their work while it is null.
        /// </summary>
        internal Polon6000DeviceConfigurationViewModel viewModel { get; set; }
        /// <summary>
        /// The factory constructor subscribes OnWindowException. Error sites test this for null but
        /// then call OnWindowException directly, so other subscribers are not invoked by this
        /// class.
        /// </summary>
        public EventHandler WindowException;
        public string RootDirectory;
        public EventHandler ElementsCreated;
        /// <summary>
        /// When set, CancelPolon6000Conf is called on it after a cancel or an error.
        /// </summary>
        public ConfigDevices cfg { get; set; }

        /// <summary>
        /// Source of the central, the new and old element lists, and the LoadFromFileCompleted
        /// delegate that ends the XML read.
        /// </summary>
        public XMLPolon_6000_Factory factory;
        public EventHandler EnableButton;
        /// <summary>
        /// The last exception caught anywhere in the window; OnWindowException logs it, so it must
        /// be assigned before that call.
        /// </summary>
        public Exception ExceptionResult;
        /// <summary>
        /// Filled from factory.PolonOldElements once loading completes; ContainsOldConfiguration
        /// filters it by the central's Id.
        /// </summary>
        public List<AppObject> OldAppObjects { get; set; }
        public List<AppObject> NewAppObjects { get; set; }
        /// <summary>
        /// Gate for scroll synchronisation. The ScrollChanged handlers copy offsets only while it
        /// is true; wheel handlers and an open combo drop-down clear it.
        /// </summary>
        bool CanScroll { get; set; }
        bool isMouseScroll = false;
        /// <summary>
        /// Vertical offset last copied from one grid to the other two.
        /// </summary>
        double ScrollValue = 0;
        /// <summary>
        /// The view model's worker: its DoWork, ProgressChanged and RunWorkerCompleted handlers are
        /// attached in Initialize, and it is started after Init in OnLoadFromFileCompleted.
        /// </summary>
        public BackgroundWorker bw = new BackgroundWorker();
        /// <summary>
        /// Runs factory.ReadConfigurationFromXML6000 off the UI thread; cancelled on cancel or
        /// error if still busy.
        /// </summary>
        public BackgroundWorker bwFactory = new BackgroundWorker();
        /// <summary>
        /// Rows handed back to the caller. OnPreparedListEvent replaces it, and
        /// GetNewConfigurationObjects appends to it.
        /// </summary>
        internal List<DataGridPolonConfigurationViewModel> AppObjectsResult = new List<DataGridPolonConfigurationViewModel>();
        /// <summary>
        /// Log entries accumulated by GetNewConfigurationObjects and AddNewObjectsLog; reset to
        /// empty on cancel.
        /// </summary>
        internal List<Polon6000UpdaterLog> UpdaterLogInformations = new List<Polon6000UpdaterLog>();

        /// <summary>
        /// True when OldAppObjects holds at least one SystemElem whose ParentId equals
        /// CurrentCentral.Id; for example, central Id 5 and an old element with ParentId 5 gives
        /// true, while an empty old list gives false.
        /// </summary>
        public bool ContainsOldConfiguration
        {
            get
            {
                return GetOldConfiguration(OldAppObjects, CurrentCentral).Count() > 0;
            } 
        }  

        /// <summary>
        /// Keeps only SystemElem entries parented directly to the given object; other AppObject
        /// kinds and elements of other parents are dropped.
        /// </summary>
        internal List<AppObject> GetOldConfiguration(List<AppObject> CurList, AppObject PolonToConfigure)
        {
            return CurList.Where(appOb => appOb is SystemElem && (appOb as SystemElem).ParentId == PolonToConfigure.Id).ToList();
        }

        public override string WindowName
        {
            get { return Translation.dictionary.Instance["Polon Autoconfiguration"]; }
        }

        public override Size WindowSize
        {
            get { return new Size(800, 620); }
        }

        public override WindowState SetWindowState
        {
            // Reading this property has a side effect: it caps MaxWidth and MaxHeight to the
            // maximized primary screen size, overwriting the work-area limits set in the factory
            // constructor, before reporting Maximized.
            get {
                this.MaxWidth = SystemParameters.MaximizedPrimaryScreenWidth;
                this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
                return WindowState.Maximized;
            }
        }

        public override EnumButtons WindowButtons
        {
            get { return EnumButtons.Save | EnumButtons.Cancel; }
        }

        /// <summary>
        /// Set from factory.objectToConfigure in the constructor and read again after the XML load
        /// completes.
        /// </summary>
        public AppObject CurrentCentral { set; get; }

        public Polon6000DeviceConfigurationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the view model and wires it to this window. It must be called before loading
        /// completes, or OnLoadFromFileCompleted finds no view model and the old-configuration path
        /// does nothing.
        /// </summary>
        public void Initialize()
        {
            cbActualiseName.Content = Translation.dictionary.Instance["WantActualiseAllDeviceElementNames"];
            OldAppObjects = new List<AppObject>();
            NewAppObjects = new List<AppObject>();
            // The view model receives this window, so it can reach the window's members.
            viewModel = new Polon6000DeviceConfigurationViewModel(new Helpers.Navigator(), this);
            viewModel.ViewModelExceptionHandler += ViewModelException;
            viewModel.ErrorsChanged += ViewModel_ErrorsChanged;
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            // bw's work and completion run entirely in the view model; this window only starts it.
            bw.DoWork += viewModel.Bw_DoWork;
            bw.ProgressChanged += viewModel.Bw_ProgressChanged;
            bw.RunWorkerCompleted += viewModel.Bw_RunWorkerCompleted;
            viewModel.NewColumnName = Translation.dictionary.Instance["New configuration"];
            viewModel.OldColumnName = Translation.dictionary.Instance["Old configuration"];
            viewModel.ActionColumnName = Translation.dictionary.Instance["Possible actions"];
            this.DataContext = this.viewModel;
            // Lets the view model ask the window to scroll the actions grid to its current row.
            this.viewModel.SelectCurrentRow += SelectRow;
        }

        /// <summary>
        /// Starts reading the configuration at once. Initialize is a separate call and is not made
        /// here.
        /// </summary>
        public Polon6000DeviceConfigurationWindow(XMLPolon_6000_Factory f)
        {            
            try
            {
                this.MaxHeight = System.Windows.SystemParameters.WorkArea.Height;
                this.MaxWidth = System.Windows.SystemParameters.WorkArea.Width;
                // Subscribed first so that the null checks at the error sites pass for any
                // exception raised after this line.
                WindowException += OnWindowException;
                factory = f;
                CurrentCentral = f.objectToConfigure;
                bwFactory.WorkerReportsProgress = true;
                bwFactory.WorkerSupportsCancellation = true;
                bwFactory.DoWork += bwFactory_DoWork;
                bwFactory.RunWorkerCompleted += bwFactory_RunWorkerCompleted;
                // Named controls such as the grids and text blocks exist only after this call, so
                // every control access comes below it.
                InitializeComponent();                
                // Grids stay disabled until the old and new lists are loaded into the view model.
                SetEnabledState(false);
                tbWarning.Text = Translation.dictionary.Instance["Please, mark the action correctly, because you can not undo your actions"];
                tbError.Text = Translation.dictionary.Instance["Not all actions are selected"];
                ButtonActionPosition.Content = Translation.dictionary.Instance["Find difference"];
                // The Find difference button reuses SelectRow to scroll the actions grid to the
                // selected action.
                ButtonActionPosition.Click += SelectRow;
                tbError.Visibility = Visibility.Collapsed;
                // Subscribed before RunWorkerAsync so the completion handler cannot find the
                // delegate still empty.
                factory.LoadFromFileCompleted += OnLoadFromFileCompleted;
                bwFactory.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                this.ExceptionResult = ex;
                // If the failure happened before WindowException was subscribed, the exception is
                // only stored and nothing is reported.
                if (WindowException != null)
                    OnWindowException(this, new EventArgs());
                return;                
            }            
        }       

        /// <summary>
        /// BackgroundWorker raises this on the context that started it, so the load handler runs
        /// there. An error takes the window-exception path, and a cancelled read raises nothing.
        /// </summary>
        private void bwFactory_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.ExceptionResult = e.Error;
                if (WindowException != null)
                {
                    OnWindowException(sender, new EventArgs());
                    return;
                }
            }
            else if (!e.Cancelled && factory.LoadFromFileCompleted != null)
                factory.LoadFromFileCompleted(sender, new EventArgs());
        }

        /// <summary>
        /// Only reads the XML into the factory; all list handling waits for the completion handler.
        /// </summary>
        private void bwFactory_DoWork(object sender, DoWorkEventArgs e)
        {
            factory.ReadConfigurationFromXML6000();
        }        

        /// OnSave -> viewModel.ButtonSave.Execute(null) => viewModel.OnPreparedListEvent => OnPreparedListEvent => ElemetsCreated
        internal override void OnSave()
        {
            // Without a view model nothing happens, so Save does nothing until Initialize has run.
            if (viewModel != null)
            {
                // Subscribed per save and removed again in OnPreparedListEvent, so repeated saves
                // do not stack handlers.
                viewModel.OnPreparedList += OnPreparedListEvent;
                progresBar.Visibility = Visibility.Visible;
                SetEnabledState(false);
                // Grids stay disabled and the progress bar shows until the view model raises
                // OnPreparedList.
                viewModel.ButtonSave.Execute(null);                
            }
        }

        /// <summary>
        /// Finishes a save: the view model's prepared list becomes the result and the caller is
        /// told through ElementsCreated.
        /// </summary>
        void OnPreparedListEvent(object sender, EventArgs e)
        {
            // Marshalled to the dispatcher because the view model may raise the event from another
            // thread and the progress bar is a UI element.
            Tools.DispatcherBeginInvoke(() =>
            {
                viewModel.OnPreparedList -= OnPreparedListEvent;
                progresBar.Visibility = Visibility.Collapsed;
                // ToList takes a new list from PreparedList, replacing anything AppObjectsResult
                // held before.
                AppObjectsResult = viewModel.PreparedList.ToList();
                DialogResult = System.Windows.Forms.DialogResult.OK;
                if (ElementsCreated != null)
                    ElementsCreated(sender, new EventArgs());
            });
        }

        /// OnCancel -> viewModel.CloseSaveThread() 
        internal override void OnCancel()
        {
            // Result is set first, so it already reads Cancel while the later cleanup calls run.
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // Detaching first means a read that still finishes will not start the view model
            // afterwards.
            factory.LoadFromFileCompleted -= OnLoadFromFileCompleted;
            if (bwFactory.IsBusy)
                bwFactory.CancelAsync();
            NewAppObjects = new List<AppObject>();
            UpdaterLogInformations = new List<Polon6000UpdaterLog>();
            // CloneOldAppObjects holds the same list reference stored during loading; it is null
            // if the old-configuration branch never ran.
            OldAppObjects = CloneOldAppObjects;
            if (viewModel != null)
            {
                viewModel.OnPreparedList -= OnPreparedListEvent;
                // Stops the view model's save work and detaches the save callback before the base
                // cancel runs.
                viewModel.CloseSaveThread();
            }           
            base.OnCancel();

            // The configuration owner is told of the cancel only after the window's own cleanup.
            if(cfg != null)
            {
                cfg.CancelPolon6000Conf();
            }
        }
        
        /// <summary>
        /// Adds one Add-action log entry per row in AppObjectsResult, including rows added earlier,
        /// not just the latest ones.
        /// </summary>
        void AddNewObjectsLog()
        {
            if (viewModel != null)
            {
                foreach (var obj in AppObjectsResult)
                {
                    Polon6000UpdaterLog log = new Polon6000UpdaterLog(obj.DeviceElement, Polon6000DeviceAction.Add, viewModel);
                    log.AddLogForAddOrChangeAction();
                    UpdaterLogInformations.Add(log);
                }
            }
        }

        /// <summary>
        /// Used when the central is added as new: it builds the new-element rows and frames their
        /// log entries with header, footer, separator and blank lines. Needs Initialize to have
        /// run, since the view model is used without a null check and any throw is routed to
        /// OnWindowException.
        /// </summary>
        public void GetNewConfigurationObjects()
        {

            try
            {
                Polon6000UpdaterLog log = new Polon6000UpdaterLog();
                log.AddLogInfo(" > > A d d N e w  Polon6000Central");
                UpdaterLogInformations.Add(log);
                // Old-type slaves are removed from the view model before it gets the central and
                // initialises the new list.
                if (OldAppObjects.Any(x => x is Slave6000))
                {
                    viewModel.RemoveOldTypeSlaves();
                }
                viewModel.ContainsOldConfiguration = this.ContainsOldConfiguration;
                viewModel.CurrentCentral = this.CurrentCentral;
                // New rows are built only when the old list contains a Polon6000; otherwise only
                // the log framing is written.
                if (OldAppObjects.OfType<Polon6000>().FirstOrDefault() != null)
                {
                    viewModel.NewAppObjects = NewAppObjects;
                    viewModel.InitNew();
                    // AddRange appends, so earlier contents of AppObjectsResult stay and are
                    // logged as well.
                    this.AppObjectsResult.AddRange(viewModel.NewList);
                }        
                // Runs after the rows are collected so each one gets its Add log entry between the
                // header and footer.
                AddNewObjectsLog();
                log = new Polon6000UpdaterLog();
                log.AddLogInfo(" > > E n d O f A d d N e w Polon6000Central");
                UpdaterLogInformations.Add(log);
                log = new Polon6000UpdaterLog();
                log.AddLogInfo("----------------------------");
                UpdaterLogInformations.Add(log);
                log = new Polon6000UpdaterLog();
                log.AddLogInfo("  ");
                UpdaterLogInformations.Add(log);
            }
            catch (Exception ex)
            {
                this.ExceptionResult = ex;
                if (WindowException != null)
                    OnWindowException(this, new EventArgs());
            }
        }

        /// <summary>
        /// Result read by the caller through IDialogResult; uses the Windows Forms enum although
        /// the window is WPF.
        /// </summary>
        public System.Windows.Forms.DialogResult DialogResult { get; set; }

        /// <summary>
        /// Attached to the view model's ErrorsChanged in Initialize; validation changes are not
        /// acted on here.
        /// </summary>
        public void ViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
        }

        private void Action_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Common end point for every failure: it stops the XML reader, logs ExceptionResult with
        /// its stack trace, then on the dispatcher shows a message, sets Cancel, closes the window
        /// and cancels the Polon 6000 configuration.
        /// </summary>
        void OnWindowException(object sender, EventArgs e)
        {                    
            // Detaching first keeps a reader that still completes from starting the view model
            // after the failure.
            factory.LoadFromFileCompleted -= OnLoadFromFileCompleted;
            if (bwFactory.IsBusy)
                bwFactory.CancelAsync();
            
            LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 AutomaticConfigurationWindow: " + this.ExceptionResult.Message + (this.ExceptionResult.StackTrace != null ? this.ExceptionResult.StackTrace : ""), this. ExceptionResult);
            // The message box and window close run through the dispatcher because failures can
            // arrive from worker threads.
            Tools.DispatcherBeginInvoke(() => 
            {
                string message = Translation.dictionary.Instance["Can't continue automatic configuration"];
                // The message depends on the phase. With old elements present the comparison
                // failed; without them only the reading of the new configuration did.
                if (!ContainsOldConfiguration)
                    message = Translation.dictionary.Instance["Can't continue read new  configuration"];
                MessageWindow.Show(message, MessageBoxButton.OK); 
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                if (CloseWindow != null)
                    CloseWindow();
                if (cfg != null)
                {
                    cfg.CancelPolon6000Conf();
                }
            });
        }

        /// <summary>
        /// Receives view-model failures, stops the view model's worker, then takes the common
        /// window-exception path.
        /// </summary>
        void ViewModelException(object sender, Exception e)
        {
            if (viewModel != null)
            {
                viewModel.bw.CancelAsync();
                this.ExceptionResult = e;
                if (WindowException != null)
                    OnWindowException(sender, new EventArgs());
            }
        }

        /// <summary>
        /// Turns the three grids on or off together; failures go through the window-exception path.
        /// </summary>
        public void SetEnabledState(bool value)
        {
            try
            {
                dataGridNewConfiguration.IsEnabled = value;
                dataGridOldConfiguration.IsEnabled = value;
                dataGridPossibleActions.IsEnabled = value;
            }
            catch (Exception ex)
            {
                this.ExceptionResult = ex;
                if (WindowException != null)
                    OnWindowException(this, new EventArgs());
            }
        }        

        private void Grid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        // select index of row and do action
        void SelectRow(object sender, EventArgs e)
        {
            // Errors here are only logged to file; they do not close the window.
            try
            {
                // -1 means no action is selected, so nothing is scrolled.
                if (viewModel != null && viewModel.ActualSelectedActionIndex != -1)
                {
                    CanScroll = true;
                    // The scroll is queued on the dispatcher, so the index is checked again when
                    // it runs, because the action list may have changed meanwhile.
                    Tools.DispatcherBeginInvoke(() =>
                    {
                        if (viewModel.IsActionListContainsIndex(viewModel.ActualSelectedActionIndex))
                        {
                            this.dataGridPossibleActions.ScrollIntoView(this.dataGridPossibleActions.Items[viewModel.ActualSelectedActionIndex]);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // The try covers only the queuing step; the scroll itself runs later in the
                // dispatcher callback.
                LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 AutomaticConfigurationWindow SelectRow: " + ex.Message + (ex.StackTrace != null ? ex.StackTrace : ""), ex);
            }
        }

        private void dataGridPossibleActions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void _this_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Holds the OldAppObjects reference taken at load time so OnCancel can restore it.
        /// </summary>
        List<AppObject> CloneOldAppObjects { get; set; }
        
        /// <summary>
        /// Reached through factory.LoadFromFileCompleted once the XML is read. It takes the
        /// factory's lists, then either starts the comparison or, with no old elements, reports OK
        /// at once.
        /// </summary>
        void OnLoadFromFileCompleted(object sender, EventArgs e)
        {
            try
            {
                // Detached immediately so the load is handled only once even if the delegate is
                // raised again.
                factory.LoadFromFileCompleted -= OnLoadFromFileCompleted;
                CurrentCentral = factory.objectToConfigure;
                NewAppObjects = factory.newPolonAppObjects;
                OldAppObjects = factory.PolonOldElements;            
                // Old elements parented to the central mean a comparison is needed; otherwise the
                // new configuration is accepted as it stands.
                if (ContainsOldConfiguration)            
                {            
                    // Without Initialize having run, this branch does nothing and the grids stay
                    // disabled.
                    if (viewModel != null)
                    {
                        viewModel.CurrentCentral = this.CurrentCentral;
                        viewModel.NewAppObjects = NewAppObjects;
                        viewModel.ContainsOldConfiguration = this.ContainsOldConfiguration;
                        viewModel.OldAppObjects = OldAppObjects;
                        // Kept so OnCancel can put OldAppObjects back after the view model has
                        // worked on it.
                        CloneOldAppObjects = OldAppObjects;                        
                        // Old-type slaves are removed before Init so they do not take part in the
                        // comparison.
                        if (OldAppObjects.Any(x => x is Slave6000))
                        {
                            viewModel.RemoveOldTypeSlaves();
                        }
                        // Init runs before bw starts, so the worker sees the lists set just above.
                        viewModel.Init();
                        progresBar.Visibility = Visibility.Collapsed;
                        SetEnabledState(true);
                        // RunWorkerAsync throws if bw is already running, so this path must be
                        // reached only once.
                        bw.RunWorkerAsync();
                    }
                }
                else if (ElementsCreated != null)
                {
                    // No old configuration: the dialog reports OK and hands over to
                    // ElementsCreated without showing the comparison grids.
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                    ElementsCreated(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionResult = ex;
                if (WindowException != null)
                    OnWindowException(this, new EventArgs());
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first ScrollViewer found, or null
        /// when there is none or a child is not a UIElement.
        /// </summary>
        public ScrollViewer GetScrollViewer(UIElement element)
        {
            if (element == null)
                return null;
            ScrollViewer Result = null;
            try
            {
                // The loop stops as soon as a deeper call has found one, so later siblings are not
                // searched.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element) && Result == null; i++)
                {
                    // A ScrollViewer child is returned directly; any other child is searched
                    // recursively.
                    if (VisualTreeHelper.GetChild(element, i) is ScrollViewer)
                        Result = (ScrollViewer)(VisualTreeHelper.GetChild(element, i));
                    else
                        Result = GetScrollViewer(VisualTreeHelper.GetChild(element, i) as UIElement);
                }
            }
            catch (Exception ex)
            {
                // Failures are reported through the window-exception path and the search returns
                // null.
                ExceptionResult = ex;
                if (WindowException != null)
                    OnWindowException(this, new EventArgs());
                return null;
            }
            return Result;
        }

        /// <summary>
        /// Copies the actions grid's vertical offset to the new and old grids while CanScroll is
        /// true; the other two ScrollChanged handlers do the same from their own grids.
        /// </summary>
        private void dataGridPossibleActions_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (CanScroll)
                {
                    ScrollValue = e.VerticalOffset;
                    var myScrollViewer1 = GetScrollViewer(dataGridNewConfiguration);
                    var myScrollViewer2 = GetScrollViewer(dataGridOldConfiguration);
                    // Both target grids must have a ScrollViewer, or neither is moved.
                    if (myScrollViewer1 != null && myScrollViewer2 != null)
                    {
                        myScrollViewer1.ScrollToVerticalOffset(ScrollValue);
                        myScrollViewer2.ScrollToVerticalOffset(ScrollValue);
                    }
                }
                isMouseScroll = false;
            }
            catch (Exception ex)
            {
                ExceptionResult = ex;
                if (WindowException != null)
                    OnWindowException(this, new EventArgs());
            }
        }

        /// <summary>
        /// Mirror of the actions-grid handler, with the old grid as the source.
        /// </summary>
        private void dataGridOldConfiguration_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (CanScroll)
                {
                    ScrollValue = e.VerticalOffset;
                    var myScrollViewer1 = GetScrollViewer(dataGridNewConfiguration);
                    var myScrollViewer2 = GetScrollViewer(dataGridPossibleActions);
                    if (myScrollViewer1 != null && myScrollViewer2 != null)
                    {
                        myScrollViewer1.ScrollToVerticalOffset(ScrollValue);
                        myScrollViewer2.ScrollToVerticalOffset(ScrollValue);
                    }
                }
                isMouseScroll = false;
            }
            catch (Exception ex)
            {
                ExceptionResult = ex;
                if (WindowException != null)
                    OnWindowException(this, new EventArgs());
            }
        }

        /// <summary>
        /// Mirror of the actions-grid handler, with the new grid as the source.
        /// </summary>
        private void dataGridNewConfiguration_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (CanScroll)
                {
                    ScrollValue = e.VerticalOffset;
                    var myScrollViewer2 = GetScrollViewer(dataGridOldConfiguration);
                    var myScrollViewer1 = GetScrollViewer(dataGridPossibleActions);
                    if (myScrollViewer1 != null && myScrollViewer2 != null)
                    {
                        myScrollViewer1.ScrollToVerticalOffset(ScrollValue);
                        myScrollViewer2.ScrollToVerticalOffset(ScrollValue);
                    }
                }
                isMouseScroll = false;
            }
            catch (Exception ex)
            {
                ExceptionResult = ex;
                if (WindowException != null)
                    OnWindowException(this, new EventArgs());
            }
        }

        /// <summary>
        /// Moves the old and actions grids by the wheel delta from the new grid's current offset.
        /// For example, offset 300 and a forward notch with Delta 120 gives 180 for both.
        /// </summary>
        private void dataGridNewConfiguration_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // Cleared during the handler so the ScrollChanged handlers do not copy offsets
                // back while the other grids are moved.
                CanScroll = false;
                var myScrollViewer = GetScrollViewer(dataGridNewConfiguration);
                if (myScrollViewer != null)
                {
                    var myScrollViewer1 = GetScrollViewer(dataGridOldConfiguration);
                    var myScrollViewer2 = GetScrollViewer(dataGridPossibleActions);
                    if (myScrollViewer1 != null && myScrollViewer2 != null)
                    {
                        myScrollViewer1.ScrollToVerticalOffset(myScrollViewer.VerticalOffset - e.Delta);
                        myScrollViewer2.ScrollToVerticalOffset(myScrollViewer.VerticalOffset - e.Delta);
                    }
                }
                // Reset at the end so ScrollChanged synchronisation resumes; an exception skips
                // this line and leaves CanScroll false.
                CanScroll = true;
            }
            catch (Exception ex)
            {
                ExceptionResult = ex;
                if (WindowException != null)
                    OnWindowException(this, new EventArgs());
            }
        }
                     
        /// <summary>
        /// Same as the new-grid wheel handler, with the old grid as the source.
        /// </summary>
        private void dataGridOldConfiguration_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                CanScroll = false;
                var myScrollViewer = GetScrollViewer(dataGridOldConfiguration);
                if (myScrollViewer != null)
                {
                    var myScrollViewer1 = GetScrollViewer(dataGridNewConfiguration);
                    var myScrollViewer2 = GetScrollViewer(dataGridPossibleActions);
                    if (myScrollViewer1 != null && myScrollViewer2 != null)
                    {
                        myScrollViewer1.ScrollToVerticalOffset(myScrollViewer.VerticalOffset - e.Delta);
                        myScrollViewer2.ScrollToVerticalOffset(myScrollViewer.VerticalOffset - e.Delta);
                    }
                }
                CanScroll = true;
            }
            catch (Exception ex)
            {
                ExceptionResult = ex;
                if (WindowException != null)
                    OnWindowException(this, new EventArgs());
            }
        }

        /// <summary>
        /// Same as the new-grid wheel handler, with the actions grid as the source.
        /// </summary>
        private void dataGridPossibleActions_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                CanScroll = false;
                var myScrollViewer = GetScrollViewer(dataGridPossibleActions);
                if (myScrollViewer != null)
                {
                    var myScrollViewer1 = GetScrollViewer(dataGridNewConfiguration);
                    var myScrollViewer2 = GetScrollViewer(dataGridOldConfiguration);
                    if (myScrollViewer1 != null && myScrollViewer2 != null)
                    {
                        myScrollViewer1.ScrollToVerticalOffset(myScrollViewer.VerticalOffset - e.Delta);
                        myScrollViewer2.ScrollToVerticalOffset(myScrollViewer.VerticalOffset - e.Delta);
                    }
                }
                CanScroll = true;
            }
            catch (Exception ex)
            {
                ExceptionResult = ex;
                if (WindowException != null)
                    OnWindowException(this, new EventArgs());
            }
        }

        /// <summary>
        /// Confirms the current action only when the view model's confirm command allows it.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (viewModel != null && viewModel.ButtonConfirmCommand.CanExecute(null))
                {
                    viewModel.ButtonConfirmCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                ExceptionResult = ex;
                if (WindowException != null)
                    OnWindowException(this, new EventArgs());
            }
        }

        private void comboBox1_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        // no MWHandlers if(CanScroll = false) <=> Drop Down is opened
        private void comboBox1_DropDownOpened(object sender, EventArgs e)
        {
            // While a drop-down is open, all six synchronising handlers are removed, so wheel and
            // scroll events inside it leave the grids alone.
            CanScroll = false;
            dataGridNewConfiguration.RemoveHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(dataGridNewConfiguration_ScrollChanged));
            dataGridOldConfiguration.RemoveHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(dataGridOldConfiguration_ScrollChanged));
            dataGridPossibleActions.RemoveHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(dataGridPossibleActions_ScrollChanged));
            dataGridNewConfiguration.RemoveHandler(UIElement.PreviewMouseWheelEvent, new MouseWheelEventHandler(dataGridNewConfiguration_PreviewMouseWheel));
            dataGridOldConfiguration.RemoveHandler(UIElement.PreviewMouseWheelEvent, new MouseWheelEventHandler(dataGridOldConfiguration_PreviewMouseWheel));
            dataGridPossibleActions.RemoveHandler(UIElement.PreviewMouseWheelEvent, new MouseWheelEventHandler(dataGridPossibleActions_PreviewMouseWheel));
        }

        /// <summary>
        /// Re-attaches the six handlers removed on open, then enables confirmation for the current
        /// row when a usable action has been picked.
        /// </summary>
        private void comboBox1_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                // Each AddHandler pairs with a RemoveHandler in DropDownOpened; a close without a
                // matching open would attach a second copy.
                dataGridNewConfiguration.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(dataGridNewConfiguration_ScrollChanged));
                dataGridOldConfiguration.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(dataGridOldConfiguration_ScrollChanged));
                dataGridPossibleActions.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(dataGridPossibleActions_ScrollChanged));
                dataGridNewConfiguration.AddHandler(UIElement.PreviewMouseWheelEvent, new MouseWheelEventHandler(dataGridNewConfiguration_PreviewMouseWheel));
                dataGridOldConfiguration.AddHandler(UIElement.PreviewMouseWheelEvent, new MouseWheelEventHandler(dataGridOldConfiguration_PreviewMouseWheel));
                dataGridPossibleActions.AddHandler(UIElement.PreviewMouseWheelEvent, new MouseWheelEventHandler(dataGridPossibleActions_PreviewMouseWheel));                
                CanScroll = true;                
                // The confirm button is enabled only when the row is in the action list, its combo
                // box is visible and confirmation is still off.
                if (viewModel != null && viewModel.IsActionListContainsIndex(viewModel.NewListIndex) &&
                    viewModel.PossibleActions[viewModel.NewListIndex].ComboBoxVisibility == Visibility.Visible && 
                    viewModel.PossibleActions[viewModel.NewListIndex].ButtonConfirmEnabled == false)
                {
                    var selectedItem = (sender as ComboBox).SelectedItem;
                    // Picking the Wrong action, or nothing, leaves confirmation disabled.
                    if (selectedItem != null && (selectedItem as Tuple<Polon6000DeviceAction, string>).Item1 != Polon6000DeviceAction.Wrong)
                        viewModel.PossibleActions[viewModel.NewListIndex].ButtonConfirmEnabled = true;
                }
                CanScroll = true;                
            }
            catch (Exception ex)
            {
                ExceptionResult = ex;
                if (WindowException != null)
                    OnWindowException(this, new EventArgs());
            }
        }

        /// <summary>
        /// Builds a tooltip that follows the mouse, offset 10 right and 20 down, showing the given
        /// text.
        /// </summary>
        ToolTip GetToolTip(string text)
        {
            return new ToolTip
            {
                Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse,
                HorizontalOffset = 10,
                VerticalOffset = 20,
                Content = new TextBlock() { Text = text }
            };
        }
    }
}
