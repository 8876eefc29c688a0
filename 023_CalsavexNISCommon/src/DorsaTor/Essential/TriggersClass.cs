/*
 * Persisted trigger list plus the background loop that fires its triggers. Init, or a Save of a
 * non-empty list while stopped, starts one background thread. Each second the thread tries to lock
 * SyncRoot and asks every trigger's CheckDate about the current time. On a hit it counts the
 * repeat, marks the trigger done, raises IsTriggerFire with the trigger's id and saves the whole
 * list. Every Save also pushes the list to all connections.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;

namespace DorsaTor.Essential
{
    public class Triggers:Calsavex.NIS.Common.ItemsConfigurationFromDataBase<Triggers, Trigger, TriggerXml>
    {
        private List<Trigger> triggerList;        
        private Thread thread;
        private bool run;

        public List<Trigger> LTriggersList
        {
            get { return triggerList; }
            set
            { triggerList = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override List<Trigger> Items
        {
            get { return LTriggersList; }
            set { LTriggersList = value; }
        }
        /// <summary>
        /// Handlers are kept out of binary serialization.
        /// </summary>
        [field:NonSerialized]
        public event EventHandler<TriggerEventArgs> IsTriggerFire;

        private void OnIsTriggerFire(TriggerEventArgs e)
        {
            // Copied to a local, so a handler removed between the null check and the call cannot
            // leave a null call.
            EventHandler<TriggerEventArgs> handler = IsTriggerFire;
            if (handler != null)
                handler(this, e);
        }

        public void Init()
        {
            run = true;
            Start();
        }

        private void Start()
        {
            // A thread still finishing after Stop keeps this field set, and no second thread
            // starts until it clears.
            if (thread == null)
            {
                thread = new Thread(RunThread);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// Only clears the flag, so the loop ends after its current pass; tmpSeconds is reset so
        /// interval triggers start their remainder tracking again.
        /// </summary>
        public void Stop()
        {
            run = false;
            foreach (Trigger item in LTriggersList)
            {
                item.tmpSeconds = 0;
            }
        }
        public override bool Save(List<Trigger> newItems)
        {
            foreach (Trigger item in newItems)
            {
                item.tmpSeconds = 0;
            }

            var res = base.Save(newItems);

            // Restarts the stopped loop only when there is something to watch.
            if (!run && newItems.Count>0)
            {
                Init();
            }

            Calsavex.NIS.Common.Kernel.Instance.Connections.SendToAll(Utilities.Communication.MessageType.AddReplacedirectRequest, LTriggersList);
            return res;
        }

        private void RunThread()
        {
            while (run)
            {   
                if (LTriggersList.Count != 0)
                {
                    // When SyncRoot is held elsewhere, the loop skips this pass rather than
                    // waiting.
                    if (Monitor.TryEnter(SyncRoot))
                    {
                        try
                        {
                            foreach (var trigger in LTriggersList)
                            {
                                DateTime dateTimeNow = DateTime.Now;
                                // Run-once triggers are checked only until their first firing.
                                if (!trigger.IsRunOnce || (trigger.IsRunOnce && trigger.Repeats == 0))
                                {
                                    if (trigger.CheckDate(dateTimeNow))
                                    {
                                        trigger.Repeats += 1;
                                        trigger.IsDone = true;

                                        TriggerEventArgs eventArgs = new TriggerEventArgs();
                                        eventArgs.Id = trigger.Id;
                                        OnIsTriggerFire(eventArgs);

                                        // This nested Save also zeroes tmpSeconds on every
                                        // trigger.
                                        Save(LTriggersList);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            Monitor.Exit(SyncRoot);
                        }
                    }
                    Thread.Sleep(1000);
                }
                else
                {
                    // An empty list ends the loop; the next non-empty Save starts it again.
                    run = false;
                }
            }
            thread = null;
        }
    }

    

    public class TriggerEventArgs : EventArgs
    {
        public long Id { get; set; }
    }
}
