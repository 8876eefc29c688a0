/*
 * Sends one Order to a single application object, held by its Id. The object's display name is
 * cached in DevName for the description. UpdateAppObject must be called whenever the target object
 * changes, so that AppObjectId and DevName stay in step. Execute stamps the order with the
 * triggering source before passing it to AppObjects.DoCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AppObjectCommandReaction : CommandReaction
    {
        public AppObjectCommandReaction()
        {
        }

        public AppObjectCommandReaction(long appObjectId, Order orderToExecute)
        {
            AppObjectId = appObjectId;
            OrderToExecute = orderToExecute;
        }
        public long AppObjectId { get; set; }
        public Order OrderToExecute { get; set; }

        public string DevName { get; set; }

        public override void Execute(object source)
        {
            // The source is set on the shared Order instance before dispatch, so DoCommand sees
            // who triggered this run.
            OrderToExecute.SetSource(source);
            AppObjects.Instance.DoCommand(OrderToExecute, AppObjectId);
        }

        //Updates the Appobject connected to this reaction
        public void UpdateAppObject(AppObject ob)
        {
            AppObjectId = ob.Id;
            // This is a fallback name; it is used when the object is not found in the registry, or
            // when the registry collection is null.
            DevName = ob.Name.Trim();

            var appObj = AppObjects.Instance.GetAppObjectById(AppObjectId);
            List<AppObject> list = AppObjects.Instance.Collection.ToList();

            if (appObj != null && list != null)
            {
                if (appObj is SystemElem)
                {
                    // For a SystemElem, the top-most parent found in the current collection is
                    // appended. For example, ob.Name " Pump1 " with parent "Boiler" gives "Pump1
                    // (Boiler) ", with the trailing space kept.
                    AppObject lastParent = Tools.FindLastParent(appObj as SystemElem, list);
                    if (lastParent != null)
                    {
                        DevName = ob.Name.Trim() + " (" + lastParent.Name.Trim() + ") ";
                    }
                    else
                    {
                        DevName = ob.Name.Trim();
                    }
                }
                else
                {
                    DevName = ob.Name.Trim();
                }
            }
        }

        public override string Desc
        {
            get
            {
                // When OrderToExecute is null, the label is just "Device command: " followed by
                // DevName.
                var order = string.Empty;

                if (OrderToExecute != null)
                {
                    order += Translation.dictionary.Instance[OrderToExecute.ToString()]
                        + " ";
                }

                return Translation.dictionary.Instance["Device command"] + ": " + order + DevName;
            }
        }
    }
}
