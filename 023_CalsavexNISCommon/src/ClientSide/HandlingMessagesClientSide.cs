/*
 * Handles messages from the server on the client side: the constructor pairs each MessageType with
 * a handler, and each handler reads Message.Value, usually checks it against an expected packet
 * type, and passes the data to shared singletons (ClientSide.Instance.CurrentAppObjects,
 * UserPanels, Visualization, ShownPanels, PanelWindows, TriggerCache, VariableCache) or to the
 * parent ClientSide. Many handlers find the local copy of a device by Id and copy only selected
 * fields onto it from the received object, so the local object stays the same instance. UI work is
 * wrapped in Tools.DispatcherInvoke or DispatcherBeginInvoke. The whole object list is replaced
 * only through the delegate given to the constructor.
 */
namespace Calsavex.NIS.Common.ClientSide
{
    using Calsavex.NIS.Common.Comunication;
    using Calsavex.NIS.Common.DeviceTrouble;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Threading;
    using Translation;
    using Utilities;
    using Utilities.Communication;
    using Torlaren.Integrations.Polon.P6000;
    using DorsaTor.Essential;
    using Calsavex.Video.Devices;

    internal partial class HandlingMessagesClientSide : HandlingMessagesClientSideBase<ClientSide>
    {
        /// <summary>
        /// Callback supplied by the owner that receives a full list of AppObjects;
        /// GotCurrentAppObjects and GotAppObjectsSaved hand their payload to it instead of editing
        /// the list here.
        /// </summary>
        private Action<IEnumerable<AppObject>> updateAppObjectsAction;
        #region Constructor
        /// <summary>
        /// Stores the list-update callback before any handler is registered, then pairs every
        /// handled MessageType with its method through the base class's Add.
        /// </summary>
        internal HandlingMessagesClientSide(ClientSide parent, Action<IEnumerable<AppObject>> updateAppObjects)
            : base(parent)
        {
            this.updateAppObjectsAction = updateAppObjects;
            this.Add(MessageType.MsgState, GotState);
            this.Add(MessageType.MsgLog, GotLog);
            this.Add(MessageType.MsgCommitAlarm, GotAlarmCommit);
            this.Add(MessageType.MsgCommitDamage, GotDamageCommit);
            this.Add(MessageType.MsgCommitAlarmByElementId, GotAlarmCommitByElementID);
            this.Add(MessageType.MsgApplicationReaction, GotReaction);
            this.Add(MessageType.MsgNewDevice, GotNewDevice);
            this.Add(MessageType.MsgDelDevice, GotDelDevice);
            this.Add(MessageType.MsgDevChange, GotDeviceChange);
            this.Add(MessageType.MsgKeyPolicy, GotKeyPolicy);
            this.Add(MessageType.MsgLanguageChange, GotLanguageChange);
            this.Add(MessageType.MsgActualiseDevices, GotActualiseDevices);
            this.Add(MessageType.MsgValueChange, GotValue);
            this.Add(MessageType.MsgPanelsHasChanged, GotPanelsHasChanged);
            this.Add(MessageType.MsgPanelHasChangedOnSave, GotPanelHasChangedOnSave);
            this.Add(MessageType.MsgReceiveCurrentAppObjects, GotCurrentAppObjects);
            this.Add(MessageType.MsgAppObjectsSaved, GotAppObjectsSaved);
            this.Add(MessageType.MsgVirtualZoneStateChanged, GotVirtualZoneChange);
            this.Add(MessageType.MsgVirtualZoneComposition, GotUpdateVirtualZoneComposition);
            this.Add(MessageType.MsgUpdateLogsPriorities, GotUpdateLogsPriorities);
            this.Add(MessageType.MsgVariableChange, GotVariableChange);
            this.Add(MessageType.MsgCards, GotCards);
            this.Add(MessageType.MsgPasswordExpired, GotPasswordExpired);
            this.Add(MessageType.MsgUpdateLoggedUser, GotUpdateLoggedUser);
            this.Add(MessageType.MsgCallRequest, GotCallRequest);
            this.Add(MessageType.MsgTroubleStatus, GotTroubleStatus);
            this.Add(MessageType.MsgSendVideoViewsAndDivision, GotVideoViewAndDivision);
            this.Add(MessageType.MsgColumnToMoveUpdated, UpdatePolonRegisterInput);

            this.Add(MessageType.MsgSetElementStates, SetElementStates);
            this.Add(MessageType.MsgSetElementStatesByItItSelf, SetElementStateByItSelf);
            this.Add(MessageType.MsgSetElementStatesByZone, SetElementStateByZone);
            this.Add(MessageType.MsgSetStateControls, SetStateControls);
            this.Add(MessageType.MsgPolonCommitErase, UpdatePolonCommitOrErase);

            this.Add(MessageType.MsgSnmpTrapForwardersUpdated, UpdateSNMPTrapBindings);
            this.Add(MessageType.MsgValueChangeLayerNb, ChangeLayerNb);
            this.Add(MessageType.MsgValueChangeDisplayNb, ChangeOpacity);

            this.Add(MessageType.MsgChangeOnTrigger, OnTriggersChange);
            this.Add(MessageType.MsgReadOnlyMode, this.SetReadOnlyMode);

            Add(MessageType.MsgDeleteDeviceBitmapFolder, RemoveBitmapFolder);
            Add(MessageType.MsgUpdateDeviceBitmaps, UpdateBitmapDevice);

            Add(MessageType.MsgGateReadersMeasurment, GotMeasure);
        }

        /// <summary>
        /// Deletes the listed image files from the old folder, then reloads the device bitmaps from
        /// the same packet; a payload that is not a BitmapDevicePacket is only logged.
        /// </summary>
        void UpdateBitmapDevice(Message msg)
        {
            if (msg.Value is BitmapDevicePacket newPacketFile)
            {
                foreach (var file in newPacketFile.Files)
                {
                    // The path is BaseDirectory + ImagePathRoot + OldFolder + a backslash + file
                    // name, with no separators added between the first three, e.g. "C:\App\" +
                    // "Img\" + "F1" + "\" + "a.png" gives "C:\App\Img\F1\a.png"; files that are
                    // not there are skipped.
                    if(System.IO.File.Exists(System.AppDomain.CurrentDomain.BaseDirectory + newPacketFile.ImagePathRoot + newPacketFile.OldFolder + "\\" + file.ImagePathFileName))
                    {
                        System.IO.File.Delete(System.AppDomain.CurrentDomain.BaseDirectory + newPacketFile.ImagePathRoot + newPacketFile.OldFolder + "\\" + file.ImagePathFileName);
                    }
                }
                UserPanels.Instance.ReloadDeviceBitmapsBitmaps(newPacketFile);
            }
            else
                LogsTools.AddLogToFile("SaveBitmapImageConfig: Error occured " + msg.Type.ToString());
        }

        /// <summary>
        /// Reloads device bitmaps from the packet, then deletes the whole old folder with its
        /// contents; any exception along the way is caught and written to the log file, so the
        /// message never fails the caller.
        /// </summary>
        void RemoveBitmapFolder(Message msg)
        {
            var bitmapFilesPacket = msg.Value as BitmapDevicePacket;
            try
            {
                UserPanels.Instance.ReloadDeviceBitmapsBitmaps(bitmapFilesPacket);

                // A blank or whitespace OldFolder skips deletion, so no path built from
                // BaseDirectory alone is ever removed.
                if (!string.IsNullOrWhiteSpace(bitmapFilesPacket.OldFolder))
                {
                    // Unlike UpdateBitmapDevice, this path puts
                    // VisualElement.VisualElementDirectory between BaseDirectory and
                    // ImagePathRoot.
                    var dir = AppDomain.CurrentDomain.BaseDirectory + VisualElement.VisualElementDirectory + bitmapFilesPacket.ImagePathRoot + bitmapFilesPacket.OldFolder;

                    if (System.IO.Directory.Exists(dir))
                        System.IO.Directory.Delete(dir, true);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("Clients Remove Directory " + ex.ToString());
            }
        }

        /// <summary>
        /// Records whether the server is in read-only mode, then updates the UI; any other payload
        /// type is ignored.
        /// </summary>
        private void SetReadOnlyMode(Message obj)
        {
            var packet = obj.Value as ReadOnlyModeMessageTimeoutPacket;
            if (packet is not null)
            {
                bool value = packet.ReadOnlyMode;
                // The flag is set on the parent before the UI work is queued, so status bars and
                // command buttons refreshed on the dispatcher see the new value.
                this.handledParent.ServerInReadOnlyMode = value;
                Tools.DispatcherBeginInvoke(() =>
                {
                    PanelWindows.Instance.RefreshAllStatusBar();
                    ClientMethods.SetCommandButtonVisibilityOnActiveWindow.Invoke();
                    // The timed message window appears only on entering read-only mode, and closes
                    // after packet.Seconds; leaving it only refreshes status bars and buttons.
                    if (value)
                    {
                        ClientMethods.ShowMessageWindowTimeout.Invoke(Texts.BackupCreating
                            + " - " + Texts.SaveTemporarilyDisabled
                        , packet.Seconds);
                    }
                }, DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Syncs the trigger cache and the panels with the server's trigger list; a payload that is
        /// not a List&lt;Trigger&gt;, including null, is treated as "no triggers".
        /// </summary>
        private void OnTriggersChange(Message msg)
        {
            if (msg.Value is not List<Trigger> triggers)
            {
                // Asks the cache for ids against an empty id list, deletes each returned trigger
                // from the panels, then clears the cache entirely.
                foreach (var id in TriggerCache.Instance.GetNotExistedElements(new List<long>()))
                {
                    UserPanels.Instance.DeleteTrigger(id);
                }

                TriggerCache.Instance.Clear();
            }
            else
            {
                // Ids the cache returns for the received id list are removed from cache and panels
                // first; only then is every received trigger updated in both, so deletions never
                // undo fresh updates.
                foreach (var id in TriggerCache.Instance.GetNotExistedElements(triggers.Select(x => x.Id).ToList()))
                {
                    TriggerCache.Instance.Delete(id);
                    UserPanels.Instance.DeleteTrigger(id);
                }

                foreach (var trigger in triggers)
                {
                    TriggerCache.Instance.Update(trigger);
                    UserPanels.Instance.ChangeTrigger(trigger);
                }
            }
        }

        /// <summary>
        /// Moves an element to a new layer on the given panel; any other payload is ignored.
        /// </summary>
        private void ChangeLayerNb(Message msg)
        {
            if (msg.Value is ChangeElementLayerReaction changeElementLayerReaction)
            {
                UserPanels.Instance.ChangeLayer(
                    changeElementLayerReaction.PanelId
                    , changeElementLayerReaction.ElementId
                    , changeElementLayerReaction.LayerNb);
            }
        }

        /// <summary>
        /// Applies a new opacity to one element of one panel; exceptions from the panel update are
        /// logged with their inner exceptions rather than thrown.
        /// </summary>
        private void ChangeOpacity(Message msg)
        {
            try
            {
                if (msg.Value is ChangeElementOpacityReaction changeElementOpacityReaction)
                {
                    var opacity = changeElementOpacityReaction.Opacity;
                    var elementId = changeElementOpacityReaction.ElementId;
                    UserPanels.Instance.ChangeOpacity(
                    changeElementOpacityReaction.PanelId
                    , changeElementOpacityReaction.ElementId
                    , changeElementOpacityReaction.Opacity);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("ChangeOpacity Error: ", ex);
            }
        }

        /// <summary>
        /// Copies the CanCommitAlarm and CanEraseAlarm flags from the received Polon6000 onto the
        /// local object with the same Id, leaving the rest of the local object untouched.
        /// </summary>
        private void UpdatePolonCommitOrErase(Message msg)
        {
            var temp = msg.Value as Polon6000;
            if (temp is not null)
            {
                long deviceId = temp.Id;

                // A null or empty object list means there is nothing to update, so the message is
                // dropped.
                if (ClientSide.Instance.CurrentAppObjects is not null && ClientSide.Instance.CurrentAppObjects.Any())
                {
                    var appObject = ClientSide.Instance.CurrentAppObjects.Where(x => x.Id == deviceId).FirstOrDefault();
                    if (appObject is not null)
                    {
                        // The object was found in the same list, so IndexOf returns its position;
                        // the element there must be a Polon6000 for the cast.
                        var index = ClientSide.Instance.CurrentAppObjects.IndexOf(appObject);
                        if (index != -1)
                        {
                            (((Calsavex.NIS.Common.Polon6000)ClientSide.Instance.CurrentAppObjects[index])).CanCommitAlarm = temp.CanCommitAlarm;
                            (((Calsavex.NIS.Common.Polon6000)ClientSide.Instance.CurrentAppObjects[index])).CanEraseAlarm = temp.CanEraseAlarm;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Shows or hides device-window controls; a non-null Value must be a bool for the cast, and
        /// a null Value does nothing.
        /// </summary>
        private void SetStateControls(Message obj)
        {
            if (obj.Value is not null)
            {
                ClientMethods.SetStateControlsIfDevicesWindowVisible.Invoke((bool)obj.Value);
            }
        }

        /// <summary>
        /// Copies TestStates and BlockStates onto the local element with the same Id; the payload
        /// must be both an IPolon6000Element and an AppObject, otherwise nothing happens.
        /// </summary>
        private void SetElementStates(Message msg)
        {
            
            var temp = msg.Value as IPolon6000Element;    
            if(temp is AppObject element)
            {
                long deviceId = element.Id;

                if (ClientSide.Instance.CurrentAppObjects is not null && ClientSide.Instance.CurrentAppObjects.Any())
                {
                    var appObject = ClientSide.Instance.CurrentAppObjects.Where(x => x.Id == deviceId).FirstOrDefault();
                    if (appObject is not null)
                    {
                        var index = ClientSide.Instance.CurrentAppObjects.IndexOf(appObject);
                        if (index != -1)
                        {
                            (((IPolon6000Element)ClientSide.Instance.CurrentAppObjects[index])).TestStates = temp.TestStates;
                            (((IPolon6000Element)ClientSide.Instance.CurrentAppObjects[index])).BlockStates = temp.BlockStates;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the TestActivatedByItSelf and BlockActivatedByItSelf flags onto the local linear
        /// element with the same Id; the local object there must be a Polon6000BaseLinearElement
        /// for the cast.
        /// </summary>
        private void SetElementStateByItSelf(Message msg)
        {
            var temp = msg.Value as Polon6000BaseLinearElement;
            if (temp is not null && ClientSide.Instance.CurrentAppObjects is not null && ClientSide.Instance.CurrentAppObjects.Any())
            {
                var appObject = ClientSide.Instance.CurrentAppObjects.Where(x => x.Id == temp.Id).FirstOrDefault();
                if (appObject is not null)
                {
                    var index = ClientSide.Instance.CurrentAppObjects.IndexOf(appObject);
                    if (index != -1)
                    {
                        (((Polon6000BaseLinearElement)ClientSide.Instance.CurrentAppObjects[index])).TestActivatedByItSelf = temp.TestActivatedByItSelf;
                        (((Polon6000BaseLinearElement)ClientSide.Instance.CurrentAppObjects[index])).BlockActivatedByItSelf = temp.BlockActivatedByItSelf;
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as SetElementStateByItSelf, but copies the TestActivatedByZone and
        /// BlockActivatedByZone flags.
        /// </summary>
        private void SetElementStateByZone(Message msg)
        {
            var temp = msg.Value as Polon6000BaseLinearElement;
            if (temp is not null && ClientSide.Instance.CurrentAppObjects is not null && ClientSide.Instance.CurrentAppObjects.Any())
            {
                var appObject = ClientSide.Instance.CurrentAppObjects.Where(x => x.Id == temp.Id).FirstOrDefault();
                if (appObject is not null)
                {
                    var index = ClientSide.Instance.CurrentAppObjects.IndexOf(appObject);
                    if (index != -1)
                    {
                        (((Polon6000BaseLinearElement)ClientSide.Instance.CurrentAppObjects[index])).TestActivatedByZone = temp.TestActivatedByZone;
                        (((Polon6000BaseLinearElement)ClientSide.Instance.CurrentAppObjects[index])).BlockActivatedByZone = temp.BlockActivatedByZone;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces InputRegisters on the local Polon6000 with the same Id; other fields of the
        /// local object keep their values.
        /// </summary>
        private void UpdatePolonRegisterInput(Message msg)
        {
            var temp = msg.Value as Polon6000;
            if (temp is not null && ClientSide.Instance.CurrentAppObjects.Any())
            {
                var appObject = ClientSide.Instance.CurrentAppObjects.Where(x => x.Id == temp.Id).FirstOrDefault();
                if (appObject is not null)
                {
                    var index = ClientSide.Instance.CurrentAppObjects.IndexOf(appObject);
                    if (index != -1)
                    {
                        ((Polon6000)ClientSide.Instance.CurrentAppObjects[index]).InputRegisters = temp.InputRegisters;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the received video views and division layout to the view storage in a single
        /// Update call.
        /// </summary>
        private void GotVideoViewAndDivision(Message msg)
        {
            if (msg.Value is VideoViewsAndDivisionPacket packet)
            {
                ClientSide.Instance.QuasarenViewStorage.Update(packet.VideoViews, packet.VideoDivision);
            }
        }

        /// <summary>
        /// Applies one state change: the local object's States entry keyed by NewState gets the new
        /// Value if the object is known, but Visualization and the parent's event are told in both
        /// cases.
        /// </summary>
        private void GotState(Message msg)
        {
            if (msg.Value is StateChangePacket packet)
            {
                AppObject ob = this.handledParent.GetCurrentAppObject(packet.AppObId);
                if (ob is not null)
                {
                    ob.States[packet.NewState] = packet.Value;
                }

                Visualization.Instance.StateChange(packet);
                this.handledParent.RaiseStateChange(packet);
            }
        }

        /// <summary>
        /// Wraps the log in two separate LogAdapter instances, one for the visualization buffer and
        /// one for the parent's CurrentLogs queue, then raises the parent's log event with the raw
        /// Log.
        /// </summary>
        private void GotLog(Message msg)
        {
            if (msg.Value is Log log)
            {
                Visualization.Instance.LogsBuffer.Enqueue(new LogAdapter(log));
                this.handledParent.CurrentLogs.Enqueue(new LogAdapter(log));
                this.handledParent.RaiseGotLog(log);
            }
        }

        /// <summary>
        /// Alarm commits and damage commits both go into the same LogsCommitsBuffer, to be consumed
        /// by Visualization.
        /// </summary>
        private void GotAlarmCommit(Message msg)
        {
            if (msg.Value is LogCommitPacket commitAlarm)
            {
                Visualization.Instance.LogsCommitsBuffer.Enqueue(commitAlarm);
            }
        }

        private void GotDamageCommit(Message msg)
        {
            if (msg.Value is LogCommitPacket commitDamage)
            {
                var list = commitDamage.Log;
                Visualization.Instance.LogsCommitsBuffer.Enqueue(commitDamage);
            }
        }

        /// <summary>
        /// Commits alarms by device id, passing the alarm's AdditionalInfo along with DevId.
        /// </summary>
        private void GotAlarmCommitByElementID(Message msg)
        {
            if (msg.Value is Alarm commitAlarmByElement)
            {
                Visualization.Instance.CommitAlarmsByElementID(commitAlarmByElement.DevId, commitAlarmByElement.AdditionalInfo);
            }
        }

        /// <summary>
        /// Hands the reaction packet to Visualization to run the application command it describes.
        /// </summary>
        private void GotReaction(Message msg)
        {
            if (msg.Value is ApplicationReaction reaction)
            {
                Visualization.Instance.DoApplicationCommand(reaction);
            }
        }

        /// <summary>
        /// Adds the new device to the devices window through ClientMethods; the invoked method name
        /// says it applies only while that window is visible.
        /// </summary>
        private void GotNewDevice(Message msg)
        {
            if (msg.Value is AppObject temp)
            {
                ClientMethods.AddDevIfDevicesWindowVisible.Invoke(temp);
            }
        }

        /// <summary>
        /// For each removed object, removes it from the devices window; for IP devices still
        /// registered in DeviceManager, a disconnect is tried and RemoveDevice runs only when
        /// DisconnectDevice returns a code other than Success.
        /// </summary>
        private void GotDelDevice(Message msg)
        {
            if (msg.Value is IEnumerable<AppObject> objs)
            {
                foreach (AppObject temp in objs)
                {
                    ClientMethods.DelDevIfDevicesWindowVisible.Invoke(temp);
                    if (temp is Quasaren.Common.Interfaces.Devices.IDevicesIP ipDevice)
                        if (DeviceManager.Instance.ContainsDevice(temp.Id))
                            if (DeviceManager.Instance.DisconnectDevice(temp.Id) != Quasaren.Common.Enums.ReturnCode.Success)
                                DeviceManager.Instance.RemoveDevice(temp.Id);
                }
            }
        }

        /// <summary>
        /// Passes the changed device to the panels so their elements can update from it.
        /// </summary>
        private void GotDeviceChange(Message msg)
        {
            if (msg.Value is AppObject temp)
            {
                UserPanels.Instance.ChangeDevice(temp);
            }
        }

        /// <summary>
        /// Stores the new key policy and refreshes status bars; when the licence differs from the
        /// current one, panels holding placeholder elements for missing devices are refreshed too.
        /// </summary>
        private void GotKeyPolicy(Message msg)
        {
            var policy = (KeyPolicy)msg.Value;
            // Must be evaluated before Set, since Set overwrites the licence it is compared with.
            bool isTheSame = CurrentLicenseSetting.IsTheSameLicence(policy);
            CurrentLicenseSetting.Set(policy);
            Tools.DispatcherInvoke(() =>
            {
                PanelWindows.Instance.RefreshAllStatusBar();

                if (!isTheSame)
                {
                    UpdateNotExistedElements();
                }
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Refreshes every user panel that contains at least one NotExistedDeviceElement, passing
        /// the panel itself as the changed panel with changedInEditMode false; a null or empty
        /// panel collection does nothing.
        /// </summary>
        private void UpdateNotExistedElements()
        {
            var panels = UserPanels.Instance.GetUserPanels();
            if (panels != null && panels.Any())
            {
                foreach (var panel in panels)
                {
                    var notExisted = panel.LVisulaElements.OfType<NotExistedDeviceElement>();
                    if (notExisted != null && notExisted.Any())
                    {
                        RefreshPanelOnChange(panel, false);
                    }
                }
            }
        }

        /// <summary>
        /// Value must be a LanguageName for the cast; the parent applies the language.
        /// </summary>
        private void GotLanguageChange(Message msg)
        {
            this.handledParent.SetApplicationLang((LanguageName)msg.Value);
        }

        /// <summary>
        /// Copies the received objects into a new list and passes it to the devices window.
        /// </summary>
        private void GotActualiseDevices(Message msg)
        {
            if (msg.Value is IEnumerable<AppObject> objList)
            {
                ClientMethods.ActualiseDevicesIfDevicesWindowVisible.Invoke(objList.ToList());
            }
        }

        /// <summary>
        /// Finds the local object by Id, applies the received value to it via ISetValueChanged, and
        /// notifies panels with the local object, not the received one; unknown ids and types
        /// without ISetValueChanged are ignored.
        /// </summary>
        private void GotValue(Message msg)
        {
            if (msg.Value is AppObject ob)
            {
                AppObject temp = this.handledParent.GetCurrentAppObject(ob.Id);
                if (temp is not null && temp is ISetValueChanged)
                {
                    (temp as ISetValueChanged).SetValueChanged(ob);
                    UserPanels.Instance.ChangeValue(temp);
                }
            }
        }

        /// <summary>
        /// Same pattern as GotValue for measurements: the local IMeasurment object takes the change
        /// and panels are told with the local object.
        /// </summary>
        private void GotMeasure(Message msg)
        {
            if (msg.Value is AppObject ob)
            {
                AppObject temp = this.handledParent.GetCurrentAppObject(ob.Id);
                if (temp is not null && temp is IMeasurment)
                {
                    (temp as IMeasurment).SetMeasureChanged(ob);
                    UserPanels.Instance.ChangeMeasure(temp);
                }
            }
        }

        /// <summary>
        /// Any window in edit mode is first told to exit without saving its changes, then each
        /// received panel is refreshed with changedInEditMode false, so every shown copy is
        /// redrawn.
        /// </summary>
        private void GotPanelsHasChanged(Message msg)
        {
            var inEditMode = PanelWindows.Instance.WindowInEditMode;
            if (inEditMode is not null)
            {
                Tools.DispatcherInvoke(() =>
                {
                    inEditMode.ExitEditModeWithoutChanges();
                }, DispatcherPriority.Normal);
            }

            foreach (var changedPanel in msg.Value as List<Panel>)
            {
                RefreshPanelOnChange(changedPanel, false);
            }
        }

        /// <summary>
        /// Looks up the local panel by the received panel's Id (nothing happens if there is none),
        /// copies element states onto it, then refreshes each shown instance of it.
        /// </summary>
        private void RefreshPanelOnChange(Panel changedPanel, bool changedInEditMode)
        {
            var panel = UserPanels.Instance[changedPanel.Id];
            if (panel is not null)
            {
                panel.SetStateOfVisualElementsDirectly(changedPanel.LVisulaElements);
                foreach (ShownPanel sp in ShownPanels.Instance[panel.Id])
                {
                    // A one-shot skip: when the change came from saving in edit mode and the shown
                    // panel has ElementsRefreshingNotNeeded set, the flag is cleared and that
                    // refresh is skipped, so the next change refreshes it normally; e.g. with
                    // changedInEditMode true and the flag true, the flag becomes false and nothing
                    // is redrawn.
                    if (changedInEditMode && sp.ElementsRefreshingNotNeeded)
                        sp.ElementsRefreshingNotNeeded = false;
                    else
                        sp.RefreshThePanelVisualElements(panel.LVisulaElements);
                }
            }
        }

        /// <summary>
        /// Works like RefreshPanelOnChange, but only the received NotExistedDeviceElement elements
        /// are applied and redrawn; with none of them, the panel is left as it is.
        /// </summary>
        private void RefreshOnlyNotExistedElementsOnPanelOnChange(Panel changedPanel, bool changedInEditMode)
        {
            var panel = UserPanels.Instance[changedPanel.Id];
            if (panel is not null)
            {
                var newElements =
                changedPanel.LVisulaElements.OfType<VisualElement>().
                Where(x => x is NotExistedDeviceElement).ToList();
                if (newElements is not null && newElements.Any())
                {
                    panel.SetStateOfVisualElementsDirectly(newElements);
                    foreach (ShownPanel sp in ShownPanels.Instance[panel.Id])
                    {
                        if (changedInEditMode && sp.ElementsRefreshingNotNeeded)
                            sp.ElementsRefreshingNotNeeded = false;
                        else
                            sp.RefreshThePanelVisualElements(newElements);
                    }
                }
            }
        }

        /// <summary>
        /// Passes changedInEditMode true, so shown panels that set ElementsRefreshingNotNeeded skip
        /// this one refresh.
        /// </summary>
        private void GotPanelHasChangedOnSave(Message msg)
        {
            var changedPanel = msg.Value as Panel;
            RefreshPanelOnChange(changedPanel, true);
        }

        /// <summary>
        /// A payload that is not an IEnumerable&lt;AppObject&gt; reaches the callback as null.
        /// </summary>
        private void GotCurrentAppObjects(Message msg)
        {
            updateAppObjectsAction.Invoke(msg.Value as IEnumerable<AppObject>);
        }

        /// <summary>
        /// The object list is replaced first so that UpdateSynopticTables reads the saved objects.
        /// </summary>
        private void GotAppObjectsSaved(Message msg)
        {
            GotCurrentAppObjects(msg);
            UserPanels.Instance.UpdateSynopticTables();
        }

        /// <summary>
        /// Only the ChangeCompositionOfZone and RevertCompositionOfZone reaction types are handled;
        /// any other reaction type, or another payload type, is ignored.
        /// </summary>
        private void GotVirtualZoneChange(Message msg)
        {
            if (msg.Value is VirtualZoneCompositionChangePacket)
            {
                var informations = msg.Value as VirtualZoneCompositionChangePacket;
                if (informations.ReactionType == VirtualZoneReactionType.ChangeCompositionOfZone)
                {
                    Visualization.Instance.ChangeCompositionOfVirtualZone(informations.ElementId, informations.Composition);
                }
                else if (informations.ReactionType == VirtualZoneReactionType.RevertCompositionOfZone)
                {
                    Visualization.Instance.RevertCompositionOfVirtualZone(informations.ElementId, informations.Composition);
                }
            }
        }

        /// <summary>
        /// Gives the zone compositions to Visualization and the packet's Dict to the panels, in
        /// that order.
        /// </summary>
        private void GotUpdateVirtualZoneComposition(Message msg)
        {
            if (msg.Value is VirtualZoneCompositionStatusPacket)
            {
                var info = msg.Value as VirtualZoneCompositionStatusPacket;

                Visualization.Instance.SetVirtualZoneCompositions(info.Compositions);
                UserPanels.Instance.UpdateCompositionVirtalZone(info.Dict);
            }
        }

        /// <summary>
        /// Replaces the parent's element priorities with the received list, then has the parent
        /// save the alarm voice files.
        /// </summary>
        private void GotUpdateLogsPriorities(Message msg)
        {
            if (msg.Value is List<ElementPriority>)
            {
                this.handledParent.ElementPriorities = msg.Value as List<ElementPriority>;
                this.handledParent.SaveAlarmVoiceFiles();
            }
        }

        /// <summary>
        /// Updates one variable in the cache and on panels; any other payload, including null,
        /// clears the whole variable cache instead.
        /// </summary>
        private void GotVariableChange(Message msg)
        {
            if (msg.Value is NumericVariableBase variable)
            {
                VariableCache.Instance.Update(variable);
                UserPanels.Instance.ChangeVariable(variable);
            }
            else
            {
                VariableCache.Instance.Clear();
            }
        }

        /// <summary>
        /// Shows the received people in the cards window; the invoked method name says this applies
        /// only while that window is visible.
        /// </summary>
        private void GotCards(Message msg)
        {
            if (msg.Value is List<Person> cards)
            {
                ClientMethods.ShowCardsIfCardsWindowVisible.Invoke(cards);
            }
        }

        /// <summary>
        /// A payload that is not a LoggedUser reaches the password window as null.
        /// </summary>
        private void GotPasswordExpired(Message message)
        {
            ClientMethods.ShowChangePasswordWindow.Invoke(message.Value as LoggedUser);
        }

        /// <summary>
        /// Loads the received user and group into the current logged user, then on the dispatcher
        /// reloads the shown panels and updates the alarm bar settings, as two separate calls in
        /// that order.
        /// </summary>
        private void GotUpdateLoggedUser(Message msg)
        {
            var user = msg.Value as DorsaTor.Essential.UserWithHisGroup;
            if (user != null)
            {
                this.handledParent.CurrentLoggedUser.Load(user);
                Tools.DispatcherInvoke(() =>
                {
                    ShownPanels.Instance.Reload();
                }, DispatcherPriority.Normal);

                Tools.DispatcherInvoke(() =>
                {
                    PanelWindows.Instance.UpdateAlarmBarSettings();
                }, DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Copies CallRequests onto the local Stentofon station with the same Id; panels are told
        /// only when that station is the one assigned to the logged-in user.
        /// </summary>
        private void GotCallRequest(Message msg)
        {
            var stentofon = msg.Value as StentofonStation;
            var stentofonStation = this.handledParent.GetCurrentAppObject(stentofon.Id) as StentofonStation;
            if (stentofonStation != null)
            {
                stentofonStation.CallRequests = stentofon.CallRequests;
                if (this.handledParent.CurrentLoggedUser.StentofonStationId == stentofonStation.Id)
                {
                    UserPanels.Instance.OnCallRequest(stentofonStation);
                }
            }
        }

        /// <summary>
        /// Lets the packet update the local device, which is passed as null when the Id is unknown
        /// or the object is not an IDeviceTrouble, then tells Visualization about the change in
        /// either case.
        /// </summary>
        private void GotTroubleStatus(Message msg)
        {
            if (msg.Value is TroublePacket p)
            {
                var ap = this.handledParent.GetCurrentAppObject(p.id);
                p.HandleDevice(ap as IDeviceTrouble);
                Visualization.Instance.TroubleStatusChange(p);
            }
        }
        #endregion
    }
}
