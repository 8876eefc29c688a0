/*
 * Builds delegates that capture a packet, object or id and later apply that update to a panel
 * element of a given type. Many of the delegates compare an id first, so one action can be run
 * over every element of a type and only the matching elements react. The synoptic-table variants
 * look up the device inside the table and do nothing when it is not found. RefreshAction is the
 * shared helper that binds a captured argument to a two-parameter method.
 */
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.DeviceTrouble;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    internal static class PanelActions
    {
        /// <summary>
        /// Wraps DeviceElement.OnNewTrouble so the packet is fixed now and the element is supplied
        /// when the action runs.
        /// </summary>
        internal static Action<DeviceElement> GetOnNewTroubleAction(TroublePacket packet)
        {
            return RefreshAction<DeviceElement, TroublePacket>(packet, DeviceElementOnNewTrouble);
        }

        private static void DeviceElementOnNewTrouble(DeviceElement dE, TroublePacket packet)
        {
            dE.OnNewTrouble(packet);
        }

        /// <summary>
        /// Same binding as the trouble action, applied to state-change packets.
        /// </summary>
        internal static Action<DeviceElement> GetOnNewStateAction(StateChangePacket stateChangePacket)
        {
            return RefreshAction<DeviceElement, StateChangePacket>(stateChangePacket, DeviceElementOnNewState);
        }

        private static void DeviceElementOnNewState(DeviceElement dE, StateChangePacket stateChangePacket)
        {
            dE.OnNewState(stateChangePacket);
        }

        internal static Action<SynopticTableElement> GetRefreshSynopticTableTroubleAction(TroublePacket packet)
        {
            return RefreshAction<SynopticTableElement, TroublePacket>(packet, RefreshSynopticTableTroubles);
        }

        internal static Action<SynopticTableElement> GetRefreshSynopticTableStateAction(StateChangePacket stateChangePacket)
        {
            return RefreshAction<SynopticTableElement, StateChangePacket>(stateChangePacket, RefreshSynopticTableState);
        }

        /// <summary>
        /// Partially applies method: arg is captured, and the returned action only needs the
        /// element. For example, binding a packet P to DeviceElementOnNewState gives an action that
        /// calls OnNewState(P) on whichever element it is run with.
        /// </summary>
        private static Action<T1> RefreshAction<T1, T2>(T2 arg, Action<T1, T2> method)
        {
            return (sTE) => { method.Invoke(sTE, arg); };
        }

        private static void RefreshSynopticTableState(SynopticTableElement synpticTable, StateChangePacket stateChangePacket)
        {
            // Looks the device up by the packet's application object id, not by the table's own
            // id.
            DeviceElement dE = synpticTable.Find(stateChangePacket.AppObId);

            if (dE != null)
            {
                dE.OnNewState(stateChangePacket);
                // After the new state is applied, the object's state strings are rebuilt so they
                // show it.
                dE._AppObject.UpdateStringStates();
            }
        }

        private static void RefreshSynopticTableTroubles(SynopticTableElement synpticTable, TroublePacket packet)
        {
            DeviceElement dE = synpticTable.Find(packet.id);

            if (dE != null)
            {
                // The as cast passes null to HandleDevice when the application object does not
                // implement IDeviceTrouble.
                packet.HandleDevice(dE._AppObject as IDeviceTrouble);
            }
        }

        internal static Action<MeasureElement> GetMeasureChangedAction(AppObject ob)
        {
            return (dE) =>
            {
                // Elements with no application object are skipped, and only the element bound to
                // the changed object's id is refreshed.
                if (dE._AppObject != null && dE._AppObject.Id == ob.Id)
                {

                    // Only objects that implement IMeasurment carry measurement data; other
                    // objects leave the element unchanged.
                    var ao = ob as IMeasurment;
                    if (ao != null)
                    {
                        dE.RefreshMeasurments(ao.ActualMeasureData);
                    }
                }

            };
        }

        internal static Action<DeviceElement> GetValueChangedAction(AppObject ob)
        {
            return (dE) =>
            {
                // Matches on the bound application object's id, so elements for other objects
                // ignore the change.
                if (dE._AppObject != null && dE._AppObject.Id == ob.Id)
                {
                    dE.ValueChanged(ob);
                }

            };
        }

        internal static Action<SynopticTableElement> GetRefreshSynopticTableValueAction(AppObject ob)
        {

            // Unlike the device action above, this one finds the device inside the table by id
            // instead of comparing the element directly.
            return (sTE) => { RefreshSynopticTableValue(sTE, ob); };
        }

        private static void RefreshSynopticTableValue(SynopticTableElement synpticTable, AppObject appObj)
        {
            DeviceElement dE = synpticTable.Find(appObj.Id);

            if (dE != null)
            {
                dE.ValueChanged(appObj);
            }
        }

        /// <summary>
        /// The same user list is captured and passed to every element the action is run on.
        /// </summary>
        internal static Action<UsersElement> GetAddUsersAction(List<Calsavex.NIS.Common.ClientSide.ConnectedUser> users)
        {
            return (iLE) =>
            {
                iLE.OnAddUsers(users);
            };
        }

        internal static Action<ILogElement> GetGotNewLogAction(ILogAdapter log)
        {
            return (iLE) =>
            {
                iLE.OnNewLog(log);
            };
        }

        internal static Action<ILogElement> GetOnMuteAlarmAction(ILogAdapter al)
        {
            return (iLE) =>
            {
                iLE.OnMuteAlarm(al);
            };
        }

        internal static Action<IAlarmCommit> GetOnAlarmCommitAction(ILogAdapter al)
        {
            return (iLE) =>
            {
                iLE.OnAlarmCommit(al);
            };
        }

        internal static Action<ILogElement> GetOnDamageCommitAction(Damage dmg)
        {
            return (iLE) =>
            {
                iLE.OnDamageCommit(dmg);
            };
        }

        /// <summary>
        /// Only the display whose Id equals displayID switches stream.
        /// </summary>
        internal static Action<DisplayElement> GetChangeCameraAction(Stream stream, long displayID)
        {
            return (dspE) =>
            {
                if (dspE.Id == displayID)
                {
                    dspE.SetDisplayedStream(stream);
                }
            };
        }

        internal static Action<DisplayElement> GetSetFullscreenAction(long displayID, bool isFullscreenShuldBeEnabled)
        {
            return (dspE) =>
            {
                if (dspE.Id == displayID)
                {
                    dspE.SetFullscreenMode(isFullscreenShuldBeEnabled);
                }
            };
        }

        /// <summary>
        /// This overload has no id filter, so every display the action is run on switches to the
        /// stream.
        /// </summary>
        internal static Action<DisplayElement> GetChangeCameraAction(Stream stream)
        {
            return (dspE) =>
            {
                dspE.SetDisplayedStream(stream);
            };
        }

        internal static Action<VirtualZone> GetChangeCompositionOfZoneAction(long virtualZoneId, VirtualZoneComposition composition)
        {
            return (vZ) =>
            {
                // The zone id filter means only one zone changes its appearance.
                if (vZ.Id == virtualZoneId)
                    vZ.ChangeApperance(composition);
            };
        }

        internal static Action<VirtualZone> GetRevertCompositionOfZoneAction(long virtualZoneId, VirtualZoneComposition composition)
        {
            return (vZ) =>
            {
                // Mirrors the change action, with RevertApperance called on the matching zone
                // only.
                if (vZ.Id == virtualZoneId)
                    vZ.RevertApperance(composition);
            };
        }

        internal static Action<PhotoElement> GetSetPhotoAction(Log log)
        {
            return (photoElem) =>
            {
                photoElem.SetPhoto(log);
            };
        }

        internal static Action<TextElement> GetSetTextsAction(ACLog log)
        {
            return (textElem) =>
            {
                textElem.SetTexts(log);
            };
        }

        internal static Action<StentofonCallRequestsElement> GetOnCallRequestAction(StentofonStation station)
        {
            return (callRequestsElement) =>
            {
                callRequestsElement.SetTexts(station);
            };
        }

        /// <summary>
        /// Has no id check, so each device element decides for itself whether the object concerns
        /// it.
        /// </summary>
        internal static Action<DeviceElement> GetDevChangedAction(AppObject ob)
        {
            return (dE) =>
            {
                dE.DevChanged(ob);

            };
        }
        internal static Action<ImageDeviceElement> GetReloadBitmapDevices(BitmapDevicePacket pack)
        {
            return (dE) =>
            {
                // The plain string concatenation adds no separator: a directory "C:\\Vis\\" and an
                // ImagePath "pump.png" match only a root of "C:\\Vis\\pump.png".
                if (VisualElement.VisualElementDirectory + dE.ImagePath == pack.ImagePathRoot)
                {
                    dE.ReloadDeviceBitmaps();
                }
            };
        }
        internal static Action<NotExistedDeviceElement> GetReloadBitmapDevicesNotExisted(BitmapDevicePacket pack)
        {
            return (dE) =>
            {
                // Uses the same path comparison as the image-device action, applied to elements
                // whose device does not exist.
                if (VisualElement.VisualElementDirectory + dE.ImagePath == pack.ImagePathRoot)
                {
                    dE.ReloadDeviceBitmaps();
                }
            };
        }
        internal static Action<SynopticTableElement> GetRegenarateSynopticTableAction()
        {

            // Rebuilds all of the table's visual elements without checking any id.
            return (sTE) => { sTE.GenerateVisualElements(); };
        }

        internal static Action<VisualElement> GetChangeLayerNbAction(sbyte layerNb, long vid)
        {
            return (varEl) =>
            {
                // The vid argument is passed through unchanged, so filtering is left to each
                // element's ChangeLayerNb.
                varEl.ChangeLayerNb(layerNb, vid);
            };
        }

        internal static Action<VisualElement> GetChangeOpacityAction(double opacity, long vid)
        {
            return (varEl) =>
            {
                // Same pass-through pattern as the layer action, applied to opacity.
                varEl.ChangeOpacity(opacity, vid);
            };
        }

        internal static Action<VariableElement> GetChangeVariableAction(NumericVariableBase variable)
        {
            return (varEl) =>
            {
                varEl.ChangeVariable(variable);
            };
        }
        internal static Action<TriggerButtonElement> GetChangeTriggerAction(DorsaTor.Essential.Trigger trigger)
        {
            return (varEl) =>
            {
                varEl.ChangeTrigger(trigger);
            };
        }

        internal static Action<TriggerButtonElement> GetDeleteTriggerAction(long TriggerId)
        {
            return (varEl) =>
            {
                // Every trigger button receives the deletion, and each one handles the id itself.
                varEl.DeleteTrigger(TriggerId);
            };
        }
        internal static Action<VirtualZone> GetUpdateCompositionVirtualZoneAction(Dictionary<long, long> dict)
        {

            return (vZ) =>
            {
                long vid = vZ.Id;
                // The dictionary is keyed by zone id. With {5: 12}, zone 5 gets updateActual(12)
                // and zone 7 falls back to updateDefault.
                if (dict.ContainsKey(vid))
                {
                    vZ.updateActual(dict[vid]);
                }
                else
                {
                    vZ.updateDefault();
                }
            };
        }

        internal static Action<AlarmButtonElement> BlinkAlarmButton(long panelId)
        {
            return (vZ) =>
            {
                // Only alarm buttons that belong to the given panel blink.
                if (vZ.PanelId == panelId)
                {
                    vZ.Blink();
                }
            };
        }

        internal static Action<IDefaultSettings> SetDefaultSettingsAction(long visualId)
        {
            return (iLE) =>
            {
                // The same visual id is passed to every element, whatever its own id.
                iLE.SetDefaultSettings(visualId);
            };
        }

    }
}
