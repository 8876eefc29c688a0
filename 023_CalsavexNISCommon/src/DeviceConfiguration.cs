/*
 * Asks the server to refresh one device's configuration, then polls the command's state on a
 * background thread and reports progress through the supplied delegate. When the command finishes,
 * it merges the returned objects into the stored list. Matched objects are updated and possibly
 * re-parented, unknown ones are added, and device elements that were not returned are removed,
 * except CommonSystem. updateConfiguration must run first, because it sets DeviceId and
 * AppObjects, which the merge reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;

namespace Calsavex.NIS.Common
{
   
    public class DeviceConfiguration
    {
        protected long DeviceId;
        /// <summary>
        /// Ends the polling loop. It is set to true in this class and is not reset here.
        /// </summary>
        public volatile bool stop;

        public DeviceConfiguration()
        {
            ActualiseNames = true;
        }

        public List<AppObject> AppObjects { get; private set; }
        public int CommandId { get; private set; }
        public bool ActualiseNames { get; set; }

        /// <summary>
        /// Returns false in every case, and the outcome arrives through progressReporter. Only an
        /// initialState reply stores the list and command id and starts polling, and the background
        /// thread then changes appObjectsList in place.
        /// </summary>
        public virtual bool updateConfiguration(List<AppObject> appObjectsList, AppObject selectedObject, progressTextPercentReportDel progressReporter)
        {
            DeviceId = selectedObject.Id;
            var result = MessagesSender.Instance.SetCommandDeviceUpdateConfiguration(DeviceId);
            if (result != null && result is MessageTransfer && result.commandResult == CommandResult.initialState)
            {
                AppObjects = appObjectsList;
                CommandId = result.id;
                // Runs as a background thread, so it does not keep the process alive.
                new Thread(() => askStateOfCommand(CommandId, progressReporter)) { IsBackground = true }.Start();
            }
            return false;
        }

        /// <summary>
        /// Polls every 500 ms while the command is working or initial. isFinish triggers the merge,
        /// errorResult reports the result text at 0 %, and any other final state simply stops. A
        /// null reply, a wrong type or another id reports a communication error. The reporter is
        /// called on this thread.
        /// </summary>
        private void askStateOfCommand(int id, progressTextPercentReportDel progressTextReporter)
        {
            while (!stop)
            {
                var msgTransfer = MessagesSender.Instance.AskCommandState(id);
                if (msgTransfer != null && msgTransfer is MessageTransfer && msgTransfer.id == id)
                {
                    if (msgTransfer.commandResult == CommandResult.isWorking ||
                        msgTransfer.commandResult == CommandResult.initialState)
                    {
                        progressTextReporter(Translation.dictionary.Instance["Working"], msgTransfer.progress);
                        Thread.Sleep(500);
                    }
                    else
                    {
                        if (msgTransfer.commandResult == CommandResult.isFinish)
                        {
                            updatingAppObjects(msgTransfer, progressTextReporter);
                        }
                        if (msgTransfer.commandResult == CommandResult.errorResult)
                        {
                            progressTextReporter((string) msgTransfer.result, 0);
                        }
                        stop = true;
                    }
                }
                else
                {
                    progressTextReporter(Translation.dictionary.Instance["Communication error"], 0);
                    stop = true;
                }
            }
        }

        /// <summary>
        /// Requires msgTransfer.result to be a List&lt;AppObject&gt;. If DeviceId is not in
        /// AppObjects, nothing is merged or removed, but Complete is still reported.
        /// </summary>
        protected void updatingAppObjects(MessageTransfer msgTransfer, progressTextPercentReportDel progressTextReporter)
        {
            if (msgTransfer.commandType == CommandType.deviceUpdateConfiguration)
            {
                var receivedAppObjects = msgTransfer.result as List<AppObject>;
                List<AppObject> actionList = new List<AppObject>();

                List<long> itemIdsToRemove = new List<long>();
                if (AppObjects.Where(x => x.Id == DeviceId).FirstOrDefault() != null)
                {
                    foreach (var loadedAppObject in receivedAppObjects)
                    {
                        var n = loadedAppObject.Name.Contains("yyy");

                        var theSameAppObject = AppObjects.FindTheSame(loadedAppObject, DeviceId);
                        if (theSameAppObject != null)
                        {
                            theSameAppObject.CopyPropertiesFromAnother(loadedAppObject, ActualiseNames);
                            actionList.Add(theSameAppObject);
                            // Only objects implementing IHasChildrenToChangeParentId, such as
                            // controllers and doors, trigger ChangeParentId on the received list,
                            // from the loaded object's id to the kept one's.
                            if (theSameAppObject is IHasChildrenToChangeParentId)
                            {
                                receivedAppObjects.ChangeParentId(loadedAppObject.Id, theSameAppObject.Id);
                            }
                            var newParent = theSameAppObject.GetNewParent(AppObjects.GetAllDeviceElements(DeviceId));
                            if (newParent != null)
                            {
                                var systemElement = theSameAppObject as SystemElem;
                                if (systemElement != null) systemElement.ParentId = newParent.Id;
                            }
                        }
                        else
                        {
                            AppObjects.Add(loadedAppObject);
                            actionList.Add(loadedAppObject);
                        }
                    }

                    // For example, if the stored device elements are 10, 11 and 12 and the merge
                    // touched 10 and 12, then 11 is queued for removal.
                    foreach (var item in AppObjects.GetAllDeviceElements(DeviceId))
                    {
                        if (actionList.FirstOrDefault(x => x.Id == item.Id) == null && !(item is CommonSystem))
                        {
                            itemIdsToRemove.Add(item.Id);
                        }
                    }
                }
                // Removal waits until the enumerations above have finished.
                AppObjects.RemoveAll(x => itemIdsToRemove.Contains(x.Id));
                progressTextReporter(Translation.dictionary.Instance["Complete"], 100);
                Console.WriteLine("End update: " + DateTime.Now.ToString());
            }
        }
    }
}
