/*
 * Two small record types used when logging device updates. Polon6000UpdaterLog pairs a new
 * AppObject, and optionally the old one it replaces, with the Polon6000DeviceAction applied and a
 * device configuration view model. Its text stays null until AddLogInfo stores a message, which
 * ToString then returns. MovingLog groups a key and a list of string values under an owner element
 * id.
 */
using System;
using System.Collections.Generic;
using Torlaren.Integrations.Polon.P6000;
using Calsavex.NIS.Common;
using Translation;
using Calsavex.NIS.Common.P6000.ConfigurationUpdater;
namespace Calsavex.NIS.Client.Devices.PolonFactory.P6000
{
    internal class Polon6000UpdaterLog
    {
        public AppObject NewObj { get; set; }
        public AppObject OldObj { get; set; }
        public Polon6000DeviceAction Action { get; set; }
        /// <summary>
        /// Set only through AddLogInfo; a later call overwrites the earlier message rather than
        /// appending to it.
        /// </summary>
        public string Result { get; private set; }
        private Polon6000DeviceConfigurationViewModel deviceViewModel;
        public Polon6000UpdaterLog()
        {
        }
        public Polon6000UpdaterLog(AppObject element, Polon6000DeviceAction action, Polon6000DeviceConfigurationViewModel v)
        {
            NewObj = element;
            Action = action;
            deviceViewModel = v;
        }

        public Polon6000UpdaterLog(AppObject NewElement, AppObject OldElement, Polon6000DeviceAction action, Polon6000DeviceConfigurationViewModel v)
        {
            NewObj = NewElement;
            Action = action;
            OldObj = OldElement;
            deviceViewModel = v;
        }

        public void AddLogInfo(string mes)
        {
            Result = mes;
        }

        public void AddLogForAddOrChangeAction()
        {
        }
        /// <summary>
        /// Returns null when AddLogInfo has not been called.
        /// </summary>
        public override string ToString()
        {
            return Result;
        }
    }

    public class MovingLog
    {
        public string Key { get; set; }
        public List<string> Values{ get; set; }
        public long OwnerElementId { get; set; }
        public MovingLog()
        {
            Values = new List<string>();
            Key = "";
            OwnerElementId = 0;
        }
    }
}
