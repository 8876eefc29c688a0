/*
 * Rebuilds the element list for a Kantech REST server by querying it and turning each returned row
 * into an app object. Update walks the controllers first. For each controller it fetches that
 * controller's doors, inputs and relays by controller number and parents them to the controller
 * element. Alarm systems are fetched after that and parented straight to the server. Every new
 * object is appended to the inherited NewElements list, and any failed fetch throws; the catch
 * turns that into a false result with NewElements emptied, so callers never get a partial list.
 * Personnel and card types are refreshed last, and only when actualiseCards is set.
 */
using System;
using System.Collections.Generic;
using Logs;
using Utilities;

namespace Calsavex.NIS.Common
{
    public class KantechRestConfigurationUpdater : DeviceConfigurationUpdater
    {
        /// <summary>
        /// Server whose fetch methods supply every row; its Id becomes the parent of controllers
        /// and partitions.
        /// </summary>
        KantechRestServer kantechRest;
        /// <summary>
        /// When false, Update skips the personnel and card-type refresh at the end.
        /// </summary>
        private bool actualiseCards;

        public KantechRestConfigurationUpdater(List<AppObject> newElements, progressReportDel progressReporter, long id,
            KantechRestServer kantech, bool actualiseCards = true) : base(newElements, progressReporter, id)
        {
            this.kantechRest = kantech;
            this.actualiseCards = actualiseCards;
        }
        /// <summary>
        /// Turns an alarm-system row into a partition. The Id goes through its text form, so text
        /// that Int64.Parse rejects throws; Update catches that and discards everything gathered so
        /// far. The parsed value is then cast to int.
        /// </summary>
        private KantechRestPartition AddAlarmSystem(Essential.Integrations.KantechRest.RESTItems.ElementList.ElementListRestItem itemPartition, long parentId)
        {
            long lId = Int64.Parse(itemPartition.Id.ToString()); ;
            return new KantechRestPartition(itemPartition.Description, parentId, (int)lId);
        }
        private KantechRestDetector AddInput(Essential.Integrations.KantechRest.RESTItems.ElementList.KantechInputListRestItem itemInput, long parentId)
        {
            long lId = Int64.Parse(itemInput.Id.ToString()); ;
            return new KantechRestDetector(itemInput.Description, parentId, (int)lId);
        }
        private KantechRestDoor AddDoor(Essential.Integrations.KantechRest.RESTItems.ElementList.KantechDoorListRestItem itemDoor, long parentId)
        {
            long lId = Int64.Parse(itemDoor.Id.ToString()); ;
            return new KantechRestDoor(itemDoor.Description, parentId, (int)lId);
        }
        /// <summary>
        /// KantechRestOutput takes the number before the parent id, the reverse of the other
        /// element constructors, so the arguments here follow that order.
        /// </summary>
        private KantechRestOutput AddRelay(Essential.Integrations.KantechRest.RESTItems.ElementList.KantechRelayListRestItem itemRelay, long parentId)
        {
            long lId = Int64.Parse(itemRelay.Id.ToString()); ;
            return new KantechRestOutput(itemRelay.Description, (int)lId, parentId);
        }
        /// <summary>
        /// Controllers are parented to the server itself. Their number, not their Id, is what later
        /// queries for doors, inputs and relays use.
        /// </summary>
        private KantechRestController AddController(Essential.Integrations.KantechRest.RESTItems.ElementList.KantechControlerListRestItem itemController)
        {
            long lId = Int64.Parse(itemController.Id.ToString()); ;
            return new KantechRestController(itemController.Description, this.kantechRest.Id, (int)lId);
        }
        /// <summary>
        /// Returns true only when the server is connected and every fetch succeeded. When the
        /// server is not connected it returns false without logging anything or touching
        /// NewElements.
        /// </summary>
        public override bool Update(ref bool isActive, ref string message)
        {
            bool res = false;
            try
            {
                if (this.kantechRest.IsConnected)
                {
                    DateTime beginDateTime = DateTime.Now;
                    LogsTools.AddLogToFile("> > > Start Actualise KantechRest ");
                    DateTime dt;
                    Kantech.SmartLinkSDK.SmartLinkDataTable controllers = null;
                    Kantech.SmartLinkSDK.SmartLinkDataTable alarmSystems = null;
                    string message1 = "";
                    string message2 = "";
                    // Controllers must load first, because each controller's children are fetched
                    // inside its loop and need the controller element's Id as their parent.
                    if (this.kantechRest.GetControllers(ref controllers, ref message1))
                    {
                        foreach (Kantech.SmartLinkSDK.SmartLinkDataRow item in controllers)
                        {
                            KantechRestController controllerElement = this.AddController(new Essential.Integrations.KantechRest.RESTItems.ElementList.KantechControlerListRestItem(item));
                            Kantech.SmartLinkSDK.SmartLinkDataTable inputs = null;
                            Kantech.SmartLinkSDK.SmartLinkDataTable relays = null;
                            Kantech.SmartLinkSDK.SmartLinkDataTable doors = null;
                            string messageInputs = "";
                            string messageRelays = "";
                            string messageDoor = "";
                            if (controllerElement != null)
                            {
                                // The controller is added before its children, so in NewElements
                                // each controller comes ahead of its doors, inputs and relays.
                                this.NewElements.Add(controllerElement);
                                // Children are queried by ControlerNb, the device's own number,
                                // but parented by controllerElement.Id.
                                if (this.kantechRest.GetDoorsBycontroller(ref doors, ref messageDoor, controllerElement.ControlerNb))
                                {
                                    foreach (Kantech.SmartLinkSDK.SmartLinkDataRow doorsItem in doors)
                                    {
                                        KantechRestDoor doorElement = this.AddDoor(new Essential.Integrations.KantechRest.RESTItems.ElementList.KantechDoorListRestItem(doorsItem), controllerElement.Id);
                                        if (doorElement != null)
                                        {
                                            this.NewElements.Add(doorElement);
                                        }
                                    }
                                }
                                else { throw new Exception(messageDoor); }
                                // If any one fetch fails for any controller, the throw in its else
                                // branch aborts the whole update rather than skipping that
                                // controller.
                                if (this.kantechRest.GetInputs(ref inputs, ref messageInputs, controllerElement.ControlerNb))
                                {
                                    foreach (Kantech.SmartLinkSDK.SmartLinkDataRow inputsItem in inputs)
                                    {
                                        KantechRestDetector inputElement = this.AddInput(new Essential.Integrations.KantechRest.RESTItems.ElementList.KantechInputListRestItem(inputsItem), controllerElement.Id);
                                        if (inputElement != null)
                                        {
                                            this.NewElements.Add(inputElement);
                                        }
                                    }
                                }
                                else { throw new Exception(messageInputs); }
                                if (this.kantechRest.GetRelays(ref relays, ref messageRelays, controllerElement.ControlerNb))
                                {
                                    foreach (Kantech.SmartLinkSDK.SmartLinkDataRow relaysItem in relays)
                                    {
                                        KantechRestOutput relayElement = this.AddRelay(new Essential.Integrations.KantechRest.RESTItems.ElementList.KantechRelayListRestItem(relaysItem), controllerElement.Id);
                                        if (relayElement != null)
                                        {
                                            this.NewElements.Add(relayElement);
                                        }
                                    }
                                }
                                else { throw new Exception(messageRelays); }
                            }
                        }
                        dt = DateTime.Now;
                        // Logs the Seconds and Milliseconds components of the elapsed time; for
                        // 1.25 s this writes "1,250".
                        LogsTools.AddLogToFile("> > > KantechRest GetAllElements s,ms: " + (dt - beginDateTime).Seconds.ToString() + "," + (dt - beginDateTime).Milliseconds.ToString());
                    }
                    else { throw new Exception(message1); }
                    // Alarm systems are not per controller. They are fetched once, and each
                    // partition is parented to the server's Id.
                    if (this.kantechRest.GetAlarmSystems(ref alarmSystems, ref message2))
                    {
                        foreach (Kantech.SmartLinkSDK.SmartLinkDataRow item in alarmSystems)
                        {
                            KantechRestPartition partitionElement = this.AddAlarmSystem(new Essential.Integrations.KantechRest.RESTItems.ElementList.ElementListRestItem(item), kantechRest.Id);
                            if (partitionElement != null)
                            {
                                this.NewElements.Add(partitionElement);
                            }
                        }
                    }
                    else { throw new Exception(message2); }
                    if (this.actualiseCards)
                    {
                        // The personnel refresh runs before the card types. The timer is restarted
                        // after it, so the logged time covers only ActualiseCardTypeForUsers.
                        KantechRestPersonnelInfo ofn = new KantechRestPersonnelInfo { };
                        this.kantechRest.ActualisePersonnel(true, ref ofn);
                        beginDateTime = DateTime.Now;
                        this.kantechRest.ActualiseCardTypeForUsers();
                        dt = DateTime.Now;
                        LogsTools.AddLogToFile("> > > KantechRest GetCardTypes s,ms: " + (dt - beginDateTime).Seconds.ToString() + "," + (dt - beginDateTime).Milliseconds.ToString());

                    }
                    res = true;
                    LogsTools.AddLogToFile("> > > End Actualise KantechRest");
                }
            }
            catch (Exception e)
            {
                res = false;
                // Replacing the list drops every element added before the failure, so a failed
                // update leaves nothing half-built. The exception text is only logged, not
                // rethrown.
                this.NewElements = new List<AppObject>();
                LogsTools.AddLogToFile("KantechRest configuration: " + e.Message.ToString());
            }
            return res;
        }
    }
}
