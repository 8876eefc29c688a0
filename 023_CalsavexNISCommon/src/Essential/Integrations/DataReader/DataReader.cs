/*
 * Base for devices that read data over a pluggable channel and report their connection state to
 * the kernel. ForceConnect gives the channel two private handlers. Incoming bytes are sent to the
 * subclass's ProcessData with this object's id, and the connected state is set once the connection
 * succeeds. Disconnect clears that state only when the channel reports success, and comparison and
 * property copying also take the channel object into account.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Utilities;

using Calsavex.NIS.Common.Essential.Integrations.DataReader.Communication;

namespace Calsavex.NIS.Common.Essential.Integrations.DataReader
{
    [Serializable]
    public abstract class DataReader : CommonSystem
    {
        public DataReaderCommunicationBase Communication;

        public DataReader()
        { }
        public DataReader(string name, DataReaderCommunicationBase communication) :
            base(name)
        {
            Communication = communication;
        }

        public abstract IEnumerable AvailableCommunicationTypes();
        private void ErrorReceivedHandler(Exception error)
        {

        }

        private void DataReceivedHandler(byte[] data)
        {
            ProcessData(data, this.Id);
        }

        public override bool Disconnect()
        {
            // When not connected there is nothing to close, so the method reports success without
            // touching the channel.
            if (IsConnected)
            {
                if (Communication.Disconnect())
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);
                    return true;
                }
                else
                {
                    // A failed channel disconnect leaves the connected state as it was.
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Выизывается когда нужно обработать информацию, полученную по каналу связи.
        /// </summary>
        /// <param name="data">Поступившие данные</param>
        /// <param name="id">Id объекта, отправившего данные</param>
        public abstract void ProcessData(byte[] data, long id);

        protected override bool ForceConnect()
        {
            if (!Communication.Connect(DataReceivedHandler, ErrorReceivedHandler))
            {
                ErrorReceivedHandler(new Exception("Cant connect device"));
                return false;
            }
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, true);
            return true;
        }

        public override int CompareTo(object obj)
        {
            // Compares the instance registered under this Id, not this object itself, so an
            // unregistered reader never compares equal. Only 0 or -1 is returned, which makes this
            // an equality test rather than an ordering.
            var thisOb = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.Id) as DataReader;
            if (base.CompareTo(obj) == 0 && thisOb != null)
            {
                if (Tools.CompareTo(thisOb.Communication, (obj as DataReader).Communication) == 0)
                    return 0;
                return -1;
            }
            return -1;
        }

        internal override void CopyPropFromObject(AppObject ob)
        {
            // If the channel types differ, the other reader's channel instance is taken over. If
            // they match, its properties are copied into the existing instance, which stays in
            // use.
            if (this.Communication.GetType() != (ob as DataReader).Communication.GetType())
                this.Communication = (ob as DataReader).Communication;
            else
                Tools.CopyPropsFromObj(this.Communication, (ob as DataReader).Communication);
            base.CopyPropFromObject(ob);
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            // Unlike CopyPropFromObject, this always shares the other reader's channel instance.
            this.Communication = (anotherAppObject as DataReader).Communication;
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
        }
    }
    /// <summary>
    /// One framed piece of text taken out by a package builder, together with the id of its sender
    /// and the time it was built.
    /// </summary>
    public class ReaderPackage
    {
        public long SenderAppObjectId { get; set; }
        public DateTime CreatedTimeStamp { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// Index just past the package's text in the data it was built from.
        /// </summary>
        public int End { get; set; }
    }
}
