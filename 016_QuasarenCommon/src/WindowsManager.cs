/*
 * Keeps one lazily created instance of each application window and pushes the current selection to
 * many of them from a background thread. Each window has a private field, a public creation
 * delegate and a property read through GetForm; the Show methods call TryShowForm, which runs the
 * delegate only when the field is empty or disposed. SelectObject records the selection under
 * lock(this), and RefreshWorker polls every 100 ms. When the selected reference changes, Refresh
 * passes it to each listed form on that form's UI thread. Selections count only while the thread
 * started by Run is running, and Stop ends polling and clears references.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Controller.Interfaces;
using WeifenLuo.WinFormsUI.Docking;


namespace Quasaren.Common
{
    /// <summary>
    /// Holds strong references to the forms. A reference is dropped when ClearForms runs, when
    /// Refresh finds that form disposed, or when a setter replaces it.
    /// </summary>
    public class WindowsManager : IDisposable
    {

        private Form screenshotsViewerForm;
        /// <summary>
        /// Expected to create the form, store it through the matching setter and return true. If it
        /// returns false, or returns true without storing a live form, TryShowForm shows nothing.
        /// Every CreateForm delegate below is used the same way by its Show method.
        /// </summary>
        public CreateFormDelegate CreateFormScreenshotsViewer;
        public Form ScreenshotsViewerForm
        {
            // GetForm returns null for a missing or disposed form, so callers never receive a
            // closed window. The field itself may still hold the disposed instance until it is
            // replaced or cleared.
            get { return GetForm(screenshotsViewerForm); }
            set { screenshotsViewerForm = value; }
        }
        public void ShowScreenshotsViewer()
        {
            TryShowForm(ref screenshotsViewerForm, CreateFormScreenshotsViewer);
        }

        private Form recordingsInfoForm;
        public CreateFormDelegate CreateFormRecordingsInfo;
        public Form RecordingsInfoForm
        {
            get { return GetForm(recordingsInfoForm); }
            set { recordingsInfoForm = value; }
        }
        public void ShowRecordingsInfo()
        {
            TryShowForm(ref recordingsInfoForm, CreateFormRecordingsInfo);
        }

        private Form mapViewer;
        public CreateFormDelegate CreateFormMapViewer;
        public Form MapViewerForm
        {
            get { return GetForm(mapViewer); }
            set { mapViewer = value; }
        }
        public void ShowMapViewer()
        {
            TryShowForm(ref mapViewer, CreateFormMapViewer);
        }
        private Form mapEditForm;
        public CreateFormDelegate CreateFormMapEdit;
        public Form MapEditForm
        {
            get { return GetForm(mapEditForm); }
            set { mapEditForm = value; }
        }
        public void ShowMapEditor()
        {
            TryShowForm(ref mapEditForm, CreateFormMapEdit);
        }

        private Form playbackServerDiagnosticForm;
        public CreateFormDelegate CreateFormPlaybackServerDiagnostic;
        public Form PlaybackServerDiagnosticForm
        {
            get { return GetForm(playbackServerDiagnosticForm); }
            set { playbackServerDiagnosticForm = value; }
        }
        public void ShowPlaybackServerDiagnostic()
        {
            TryShowForm(ref playbackServerDiagnosticForm, CreateFormPlaybackServerDiagnostic);
        }

        private Form rtspDiagnosticForm;
        public CreateFormDelegate CreateFormRtspDiagnostic;
        public Form RtspDiagnosticForm
        {
            get { return GetForm(rtspDiagnosticForm); }
            set { rtspDiagnosticForm = value; }
        }
        public void ShowRtspDiagnostic()
        {
            TryShowForm(ref rtspDiagnosticForm, CreateFormRtspDiagnostic);
        }
        
        private Form quasarenServerDiagnosticForm;
        public CreateFormDelegate CreateFormQuasarenServerDiagnostic;
        public Form QuasarenServerDiagnosticForm
        {
            get { return GetForm(quasarenServerDiagnosticForm); }
            set { quasarenServerDiagnosticForm = value; }
        }
        public void ShowQuasarenServerDiagnostic()
        {
            TryShowForm(ref quasarenServerDiagnosticForm, CreateFormQuasarenServerDiagnostic);
        }

        private Form rtspServerForm;
        public CreateFormDelegate CreateFormRtspServer;
        public Form RtspServerForm
        {
            get { return GetForm(rtspServerForm); }
            set { rtspServerForm = value; }
        }
        public void ShowRtspServer()
        {
            TryShowForm(ref rtspServerForm, CreateFormRtspServer);
        }

        private Form recorderForm;
        public CreateFormDelegate CreateFormRecorder;
        public Form RecorderForm
        {
            get { return GetForm(recorderForm); }
            set { recorderForm = value; }
        }
        public void ShowRecorder()
        {
            TryShowForm(ref recorderForm, CreateFormRecorder);
        }

        private Form configForm;
        public CreateFormDelegate CreateFormConfiguration;
        public Form ConfigForm
        {
            get { return GetForm(configForm); }
            set { configForm = value; }
        }
        public void ShowConfiguration()
        {
            TryShowForm(ref configForm, CreateFormConfiguration);
        }

        private Form deviceListForm;
        public CreateFormDelegate CreateFormDevices;
        public Form DeviceListForm
        {
            get 
            {
                return GetForm(deviceListForm);
            }
            set { deviceListForm = value; }
        }
        public void ShowDevices()
        {
            TryShowForm(ref deviceListForm, CreateFormDevices);
        }

        private Form devicesGroupsListForm;
        public CreateFormDelegate CreateStreamsGroupsForm;
        public Form DevicesGroupsListForm
        {
            get 
            {
                return GetForm(devicesGroupsListForm);
            }
            set { devicesGroupsListForm = value; }
        }
        public void ShowDevicesGroups()
        {
            TryShowForm(ref devicesGroupsListForm, CreateStreamsGroupsForm);
        }

        public CreateFormDelegate CreateImageEventsForm;
        private Form imageEventsForm;
        public Form ImageEventsForm
        {
            get
            {
                return GetForm(imageEventsForm);
            }
            set { imageEventsForm = value; }
        }
        public void ShowImageEventsForm()
        {
            TryShowForm(ref imageEventsForm, CreateImageEventsForm);
        }

        private Form playerForm;
        public CreateFormDelegate CreateFormPlayer;
        public Form PlayerForm
        {
            get { return GetForm(playerForm); }
            set { playerForm = value; }
        }
        /// <summary>
        /// Each of these three views casts the same player form with as, so each is null when the
        /// player form is absent or disposed, or lacks that interface.
        /// </summary>
        public IPlayerNavigator Player
        {
            get { return PlayerForm as IPlayerNavigator; }
        }
        public IControllerPlayer PlayerController
        {
            get { return PlayerForm as IControllerPlayer; }
        }

        public IControllerPlayerNavigator PlayerControl
        {
            get { return PlayerForm as IControllerPlayerNavigator; }
        }
        /// <summary>
        /// After showing, queues a switch from bottom auto-hide to plain bottom docking on the
        /// form's UI thread, so a collapsed player becomes visible. For a form that is not
        /// IDockContent the cast throws, the exception is swallowed and nothing changes.
        /// </summary>
        public void ShowPlayer()
        {
            TryShowForm(ref playerForm, CreateFormPlayer);
            if (PlayerForm != null)
            {
                playerForm.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (((IDockContent)playerForm).DockHandler.DockState == DockState.DockBottomAutoHide) 
                            ((IDockContent)playerForm).DockHandler.DockState = DockState.DockBottom;
                    }
                    catch { }
                }));
            }
        }
        /// <summary>
        /// The reverse of ShowPlayer's switch: a player docked at the bottom is set to auto-hide,
        /// and any other dock state is left alone. It runs through BeginInvoke, so the change may
        /// happen after this method returns.
        /// </summary>
        public void SetPlayerAutoHide()
        {
            if (PlayerForm != null)
            {
                PlayerForm.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (((IDockContent)playerForm).DockHandler.DockState == DockState.DockBottom)
                            ((IDockContent)playerForm).DockHandler.DockState = DockState.DockBottomAutoHide;
                    }
                    catch { }
                }));
            }
        }

        /// <summary>
        /// Always yields six entries, in order Video1Form to Video6Form, with null in place of any
        /// form that is missing or disposed, so callers must check each entry. The list is rebuilt
        /// on every read.
        /// </summary>
        public List<Form> VideoForms
        {
            get
            {
                List <Form>  list = new List<Form> ();
                list.Add(Video1Form);
                list.Add(Video2Form);
                list.Add(Video3Form);
                list.Add(Video4Form);
                list.Add(Video5Form);
                list.Add(Video6Form);
                return list;
            }
        }

        private Form video1Form;
        public CreateFormDelegate CreateFormVideo1;
        public Form Video1Form
        {
            get { return GetForm(video1Form); }
            set { video1Form = value; }
        }
        public void ShowVideo1()
        {
            TryShowForm(ref video1Form, CreateFormVideo1);
        }
        /// <summary>
        /// Direct cast: null when the form is absent or disposed, but an InvalidCastException when
        /// a live form does not implement IVideoForm. Video3 to Video6 behave the same way, while
        /// Video2 uses as and yields null instead.
        /// </summary>
        public IVideoForm Video1
        {
            get { return (IVideoForm)Video1Form; }
        }

        private Form video2Form;
        public CreateFormDelegate CreateFormVideo2;
        public Form Video2Form
        {
            get { return GetForm(video2Form); }
            set { video2Form = value; }
        }

        public IVideoForm Video2
        {
            get { return Video2Form as IVideoForm; }
        }

        public IVideoLog Video2Log
        {
            get { return GetForm(video2Form) as IVideoLog; }
        }

        /// <summary>
        /// True whenever a live Video2Form exists. It does not check for IVideoLog, so Video2Log
        /// can still be null when this is true.
        /// </summary>
        public bool IsVideoFormLog
        {
            get { if (Video2Form == null) return false; else return true; }
        }

        public void ShowVideo2()
        {
            TryShowForm(ref video2Form, CreateFormVideo2);
        }

        private Form video3Form;
        public CreateFormDelegate CreateFormVideo3;
        public Form Video3Form
        {
            get { return GetForm(video3Form); }
            set { video3Form = value; }
        }
        public void ShowVideo3()
        {
            TryShowForm(ref video3Form, CreateFormVideo3);
        }
        public IVideoForm Video3
        {
            get { return (IVideoForm)Video3Form; }
        }

        private Form video4Form;
        public CreateFormDelegate CreateFormVideo4;
        public Form Video4Form
        {
            get { return GetForm(video4Form); }
            set { video4Form = value; }
        }
        public void ShowVideo4()
        {
            TryShowForm(ref video4Form, CreateFormVideo4);
        }
        public IVideoForm Video4
        {
            get { return (IVideoForm)Video4Form; }
        }

        private Form video5Form;
        public CreateFormDelegate CreateFormVideo5;
        public Form Video5Form
        {
            get { return GetForm(video5Form); }
            set { video5Form = value; }
        }
        public void ShowVideo5()
        {
            TryShowForm(ref video5Form, CreateFormVideo5);
        }
        public IVideoForm Video5
        {
            get { return (IVideoForm)Video5Form; }
        }

        private Form video6Form;
        public CreateFormDelegate CreateFormVideo6;
        public Form Video6Form
        {
            get { return GetForm(video6Form); }
            set { video6Form = value; }
        }
        public void ShowVideo6()
        {
            TryShowForm(ref video6Form, CreateFormVideo6);
        }
        public IVideoForm Video6
        {
            get { return (IVideoForm)Video6Form; }
        }

        private Form videoControllerForm;
        public CreateFormDelegate CreateFormVideoController;
        public Form VideoPtzControllerForm
        {
            get { return  GetForm(videoControllerForm); }
            set { videoControllerForm = value; }
        }
        /// <summary>
        /// True for any live form held in videoControllerForm, whatever its type.
        /// </summary>
        public bool IsVideoFormPtzController
        {
            get { if (VideoPtzControllerForm == null) return false; else return true; }
        }
        
        public void ShowVideoController()
        {
            TryShowForm(ref videoControllerForm, CreateFormVideoController);
        }

        public ShowPopupVideo1x1Delegate ShowFormVideo1x1;

        private Form formPTZ;
        public CreateFormDelegate CreateFormPTZ;
       

        public Form PTZFrom
        {
            get { return GetForm(formPTZ); }
            set { formPTZ = value;}
        }
        public void ShowPTZ()
        {
            TryShowForm(ref formPTZ, CreateFormPTZ);
        }

        private Form formPOS;
        public CreateFormDelegate CreateFormPOS;
        public Form POSFrom
        {
            get { return GetForm(formPOS); }
            set { formPOS = value; }
        }
        public void ShowPOS()
        {
            TryShowForm(ref formPOS, CreateFormPOS);
        }

       
        private Form formPOSCFG;
        public CreateFormDelegate CreateFormPOSCFG;
        public Form POSCFGFrom
        {
            get { return GetForm(formPOSCFG); }
            set { formPOSCFG = value; }
        }
        public void ShowPOSCFG()
        {
            TryShowForm(ref formPOSCFG, CreateFormPOSCFG);
        }

        

        private Form diagForm;

        public CreateFormDelegate CreateFormDiagnostic;
        public Form DiagForm
        {
            get { return GetForm(diagForm); }
            set { diagForm = value; }
        }

        public void ShowDiagnostic()
        {
            TryShowForm(ref diagForm, CreateFormDiagnostic);
        }

        private Form digitalIOForm;

        public CreateFormDelegate CreateFormIO;
        public Form DigitalIOForm
        {
            get { return GetForm(digitalIOForm); }
            set { digitalIOForm = value; }
        }

        public void ShowDigitalIO()
        {
            TryShowForm(ref digitalIOForm, CreateFormIO);
        }

        private Form formServersConf;
        public CreateFormDelegate CreateFormServersConfig;
        public Form ServersConfigForm
        {
            get { return GetForm(formServersConf); }
            set { formServersConf = value; }
        }

        public void ShowServersConfiguration()
        {
            TryShowForm(ref formServersConf, CreateFormServersConfig);
        }

        private Form formLogs;
        public CreateFormDelegate CreateFormLogs;
        public Form LogForm
        {
            get { return GetForm(formLogs); }
            set { formLogs = value; }
        }

        public void ShowLogs()
        {
            TryShowForm(ref formLogs, CreateFormLogs);
        }

        private Form inputOuputForm;
        public CreateFormDelegate CreateFormInputOutputConfig;
        public Form InputOutputConfigForm
        {
            get { return GetForm(inputOuputForm); }
            set { inputOuputForm = value; }
        }
        public void ShowInputOutputConfiguration()
        {
            TryShowForm(ref inputOuputForm, CreateFormInputOutputConfig);
        }

        private Form currentLogsForm;
        public CreateFormDelegate CreateFormCurrentLog;
        public Form CurrentLogsForm
        {
            get { return GetForm(currentLogsForm); }
            set { currentLogsForm = value; }
        }
        public void ShowCurrentLogs()
        {
            TryShowForm(ref currentLogsForm, CreateFormCurrentLog);
        }


        private Form aviExportForm;
        public CreateFormDelegate CreateFormAviExport;
        public Form AviExportForm
        {
            get { return GetForm(aviExportForm); }
            set { aviExportForm = value; }
        }
        public IAviExport_GUI AviExport
        {
            get { return AviExportForm as IAviExport_GUI; }
        }

        public void ShowAviExport()
        {
            TryShowForm(ref aviExportForm, CreateFormAviExport);
        }

        private Form datExportForm;
        public CreateFormDelegate CreateFormDatExport;
        public Form DatExportForm
        {
            get { return GetForm(datExportForm); }
            set { datExportForm = value; }
        }
        public IDatExport_GUI DatExport
        {
            get { return DatExportForm as IDatExport_GUI; }
        }

        public void ShowDatExport()
        {
            TryShowForm(ref datExportForm, CreateFormDatExport);
        }

        private Form recordExportForm;
        public CreateFormDelegate CreateFormRecordExport;
        public Form RecordExportForm
        {
            get { return GetForm(recordExportForm); }
            set { recordExportForm = value; }
        }
        public IAviExport_GUI RecordExport
        {
            get { return RecordExportForm as IAviExport_GUI; }
        }

        public void ShowRecordExport()
        {
            TryShowForm(ref recordExportForm, CreateFormRecordExport);
        }



        /// <summary>
        /// Set true by RefreshWorker when its thread begins, not by Run. Until then SelectObject
        /// discards every selection.
        /// </summary>
        private bool isWorking = false;
        /// <summary>
        /// Takes object so any field can be passed. Anything that is not a Form, or a Form already
        /// disposed, yields null.
        /// </summary>
        private Form GetForm(object o)
        {
            Form f = o as Form;
            if (f == null || f.IsDisposed) return null;
            else return f;
        }

        /// <summary>
        /// Creates the form only when the field is null or disposed, so repeated Show calls reuse
        /// the existing window. Example: the first ShowLogs call finds formLogs null and runs
        /// CreateFormLogs, which is expected to set LogForm, then shows it; a later call skips
        /// creation and just brings the same form forward. With no delegate assigned and no live
        /// form, nothing happens.
        /// </summary>
        private void TryShowForm(ref Form form, CreateFormDelegate createFunction)
        {
            if (form == null || form.IsDisposed)
            {
                if (createFunction != null)
                {
                    if (!createFunction()) // this calls for create function which asigns specific form
                        return;
                }
                else
                    return;
            }
            // The form is passed by ref, so a form created just now through the setter is shown too.
            if (form != null && !(form.IsDisposed))
            {
                ShowFormSafe(form);
            }
        }

        private delegate void ShowFormSafeDelegate(Form form);

        /// <summary>
        /// When called off the form's UI thread, re-enters itself through Invoke, which blocks the
        /// caller until the form has been shown on its own thread.
        /// </summary>
        private void ShowFormSafe(Form form)
        {
            if (form.InvokeRequired)
                form.Invoke(new ShowFormSafeDelegate(ShowFormSafe), new object[] { form });
            else
            {

                // A docking form gets special handling when Root.Setup.FloatPlbWin is true and the
                // content has not been activated yet: it is docked at the bottom of the active
                // pane of Root.ParentPanel. If there is no active pane, it is neither docked nor
                // shown, though Focus and Activate still run.
                if (form is DockContent)
                {
                    DockContent content = (DockContent)form;
                    if (Quasaren.Common.Root.Setup.FloatPlbWin && !content.IsActivated)
                    {
                        DockPanel dockpanel = Quasaren.Common.Root.ParentPanel as DockPanel;
                        if (dockpanel.ActivePane != null)
                        {
                            content.DockTo(dockpanel.ActivePane, DockStyle.Bottom, 1);
                        }
                    }
                    else
                        content.Show();
                    content.Focus();
                    content.Activate();
                }
                else
                {
                    // Plain forms are shown without any docking logic.
                    form.Show();
                    form.Focus();
                    form.Activate();
                }
            }

        }
        /// <summary>
        /// Get last refreshed object
        /// </summary>
        public object LastRefreshObject
        {
            get { return lastRefreshObject; }
        }

        private object lastRefreshObject;
        /// <summary>
        /// Latest selection recorded by SelectObject. The worker compares it with lastRefreshObject
        /// to decide whether to refresh.
        /// </summary>
        private object currentObject;
        public object CurrentObject
        {
            get { return currentObject; }
        }

        /// <summary>
        /// Passed along as the sender with each refresh. A change of sender alone does not trigger
        /// a refresh, because only the selected object is compared.
        /// </summary>
        private object senderObject;



        /// <summary>
        /// If the device list form supports ICollapsingNodes, it is asked to leave only obj
        /// expanded. The selection is recorded afterwards either way, so callers get both effects
        /// from one call.
        /// </summary>
        public void CollapseAllonDeviceList(object sender, object obj)
        {
            ICollapsingNodes dlist = DeviceListForm as ICollapsingNodes;
            if (dlist != null)
                dlist.OnlyOneExpand(obj);
            SelectObject(sender, obj);

        }
        /// <summary>
        /// Virtual cameras are unwrapped to their BaseCamera, so forms receive the underlying
        /// camera. Calls made before the refresh thread is running, or after Stop, are ignored and
        /// leave the previous selection in place.
        /// </summary>
        public void SelectObject(object sender, object obj)
        {
            lock (this)
            { 
                if (!isWorking) return;
                if (obj is IVirtualCamera)
                    currentObject = ((IVirtualCamera)obj).BaseCamera;
                else
                    currentObject = obj;
                senderObject = sender;
            }
        }

        /// <summary>
        /// Starts the refresh thread and returns true, or returns false when a worker has already
        /// set isWorking. The thread is a background thread, so it does not keep the process alive
        /// at exit.
        /// </summary>
        public bool Run()
        {
            lock (this)
            {
                if (!(isWorking))
                {

                    thRefresh = new System.Threading.Thread(RefreshWorker);
                    thRefresh.IsBackground = true;
                    thRefresh.Start();
                    return true;
                }
            }
            return false;
        }



        System.Threading.Thread thRefresh;
        /// <summary>
        /// Clears the running flag, then waits 100 ms so the worker can finish its current pass and
        /// leave its loop; a thread still in the Running state after that is aborted. Finally the
        /// selection and the form references listed in ClearForms are dropped. All of this happens
        /// while holding lock(this), so SelectObject and Run wait until Stop completes.
        /// </summary>
        public void Stop()
        {
            lock (this)
            {
                isWorking = false;
                System.Threading.Thread.Sleep(100);
                if (thRefresh != null && thRefresh.ThreadState == System.Threading.ThreadState.Running)
                {
                    thRefresh.Abort();
                }
                ClearForms();
            }
        }
        /// <summary>
        /// Stops the worker and clears the references. The forms themselves are not closed or
        /// disposed here.
        /// </summary>
        public void Dispose()
        {
            Stop();
            senderObject = null;
            isWorking = false;
        }

        /// <summary>
        /// Polls every 100 ms while isWorking is true. Exceptions from a refresh pass are
        /// swallowed, so one failing form cannot end the loop.
        /// </summary>
        private void RefreshWorker()
        {
            isWorking = true;
            while (isWorking)
            {
                try
                {
                    if (IsChanged()) Refresh(senderObject, currentObject);
                }
                catch (Exception) { }
                System.Threading.Thread.Sleep(100);
            }
            isWorking = false;
        }

        /// <summary>
        /// Uses reference comparison only. Example: after camera A is selected, one refresh runs;
        /// selecting A again does nothing; selecting B refreshes. A different instance that is
        /// equal by value still counts as a change.
        /// </summary>
        private bool IsChanged()
        {
            if (lastRefreshObject == currentObject) return false;
            else
                return true;
        }
        /// <summary>
        /// Matches the signature of ISelectedElement.SelectObject so that method can be wrapped for
        /// BeginInvoke.
        /// </summary>
        private delegate void SelectObjectDelegate(object sender, object obj);

        /// <summary>
        /// The field is passed by ref so a disposed form can be cleared from it, which makes later
        /// passes skip it. Forms that do not implement ISelectedElement are ignored. For controls
        /// owned by another thread, the call is queued with BeginInvoke and not awaited, so the
        /// form may apply the selection after Refresh returns; any exception is swallowed.
        /// </summary>
        private void ThreadSafeRefresh(ref Form item, object sender, object obj)
        {
            if (item == null) return;
            ISelectedElement e = item as ISelectedElement;
            if (e == null) return;
            try
            {
                Control c = item as Control;
                if (c != null)
                {
                    if (c.IsDisposed)
                    {
                        item = null;
                        return;
                    }
                    if (c.InvokeRequired)
                    {
                        c.BeginInvoke(new SelectObjectDelegate(e.SelectObject), new object[] { sender, obj });
                    }
                    else
                        e.SelectObject(sender, obj);
                }
                else
                    e.SelectObject(sender, obj);
                
            }
            catch (Exception) { }
        }
        /// <summary>
        /// lastRefreshObject is set first, so the next poll sees no change unless SelectObject
        /// stores a different object in the meantime. Only the forms passed below receive the
        /// selection; forms such as Video3Form to Video6Form or LogForm are never notified.
        /// </summary>
        private void Refresh(object sender, object selected)
        {
            lastRefreshObject = selected;

            ThreadSafeRefresh (ref formPTZ, sender, lastRefreshObject);
            ThreadSafeRefresh(ref rtspServerForm, sender, lastRefreshObject);
            ThreadSafeRefresh(ref configForm, sender, lastRefreshObject);
            ThreadSafeRefresh(ref deviceListForm, sender, lastRefreshObject);
            ThreadSafeRefresh(ref devicesGroupsListForm, sender, lastRefreshObject);
            ThreadSafeRefresh(ref playerForm, sender, lastRefreshObject);
            ThreadSafeRefresh(ref video1Form, sender, lastRefreshObject);
            ThreadSafeRefresh(ref diagForm, sender, lastRefreshObject);
            ThreadSafeRefresh(ref digitalIOForm, sender, lastRefreshObject);
            ThreadSafeRefresh(ref video2Form, sender, lastRefreshObject);
            ThreadSafeRefresh(ref recorderForm, sender, lastRefreshObject);
            ThreadSafeRefresh(ref formServersConf, sender, lastRefreshObject);
            ThreadSafeRefresh(ref videoControllerForm, sender, lastRefreshObject);
            ThreadSafeRefresh(ref mapViewer, sender, lastRefreshObject);
            ThreadSafeRefresh(ref aviExportForm, sender, lastRefreshObject);
            ThreadSafeRefresh(ref datExportForm, sender, lastRefreshObject);
            ThreadSafeRefresh(ref recordingsInfoForm, sender, lastRefreshObject);

        }
        /// <summary>
        /// Only drops references and resets the selection, without closing any form, so the Show
        /// methods will call their creation delegates again. Resetting lastRefreshObject and
        /// currentObject together keeps IsChanged false until a new selection arrives. Fields not
        /// assigned here, such as video3Form to video6Form, keep their forms.
        /// </summary>
        public void ClearForms()
        {
            lastRefreshObject = null;
            senderObject = null;
            currentObject = null;

            mapEditForm = null;
            mapViewer = null;

            playbackServerDiagnosticForm = null;
            rtspDiagnosticForm = null;
            rtspServerForm = null;
            
            recorderForm = null ;
            configForm = null;
            deviceListForm = null;
            devicesGroupsListForm = null;
            playerForm = null ;
            video1Form = null;
            video2Form = null;
            videoControllerForm = null;
            formPTZ = null;
            diagForm = null;
            digitalIOForm = null;
            formServersConf = null;
            formLogs = null;
            inputOuputForm = null;
            currentLogsForm = null;

            aviExportForm = null;
            datExportForm = null;

            recordingsInfoForm = null;

            screenshotsViewerForm = null;
        }


    }
}
