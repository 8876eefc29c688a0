/*
 * Holds system identification data whose SystemID, SysName and KeysNumber setters go through
 * SetProperty to raise change notifications for bindings.
 */
using Seldelor.Utilities.Bindable;
using System;


namespace Calsavex.NIS.Client
{
    public class SystemInfo : BindableBase
    {
        public Int16 _systemID;
        public String _sysName;
        public Int32 _keysNumber;

        /// <summary>
        /// Auto-property, so changes to it raise no notification.
        /// </summary>
        public Int32 FirstMediumID { get; set; }
        public Int16 SystemID
        {
            get { return _systemID; }
            set { SetProperty(ref _systemID, value, "SystemID"); }
        }
        public String SysName
        {
            get { return _sysName; }
            set { SetProperty(ref _sysName, value, "SysName"); }
        }
        public Int32 KeysNumber
        {
            get { return _keysNumber; }
            set { SetProperty(ref _keysNumber, value, "KeysNumber"); }
        }
    }
}
