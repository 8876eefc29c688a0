/*
 * A reader that turns incoming bytes into text packages and logs each one. Bytes are decoded as
 * UTF-8 and added to a buffer that is kept between calls. The package builder is applied again and
 * again: each package is logged to the kernel as DeviceInformationPackageReceived, and its
 * consumed part is removed from the buffer. The option lists for configuration return new default
 * objects, with the current channel or builder put in place of the default of the same type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Logs;
using Utilities;
using Calsavex.NIS.Common.Essential.Integrations.DataReader.Communication;
using Calsavex.NIS.Common.Essential.Integrations.DataReader.TextReader;

namespace Calsavex.NIS.Common.Essential.Integrations.DataReader.TextReader
{
    using Logs = global::Logs;

    [Serializable]
    public class TextReader : DataReader
    {
        private PackageBuilderBase _packageBuilder;
        /// <summary>
        /// Holds the text not yet cut into a package between ProcessData calls, so a package split
        /// across two chunks is still found.
        /// </summary>
        StringBuilder stringBuilder = new StringBuilder();
        public PackageBuilderBase PackageBuilder
        {
            get { return _packageBuilder; }
            set { _packageBuilder = value; }
        }

        private TextReader()
        { }
        public TextReader(string name, DataReaderCommunicationBase connection, PackageBuilderBase packageBuilder) :
            base(name, connection)
        {
            // The name gets the Id appended: "Reader" with Id 12 becomes "Reader12".
            Name = name + this.Id.ToString();
            // With no builder given, packages are split on "#".
            if (packageBuilder == null)
                _packageBuilder = new TextSeparatorPackageBuilder("#");
            else
                _packageBuilder = packageBuilder;
        }

        public override IEnumerable AvailableCommunicationTypes()
        {
            var types = new List<DataReaderCommunicationBase>();
            types.Add(new SerialPortCommunication());
            types.Add(new TcpServerCommunication());
            FindAndReplaceCurrentObject(types, Communication);
            return types;
        }

        /// <summary>
        /// Replaces every list entry whose runtime type matches obj with obj itself, so the current
        /// settings appear among the defaults. obj must not be null, since its type is read.
        /// </summary>
        private void FindAndReplaceCurrentObject<T>(List<T> supportedObjects, T obj)
        {
            for (int i = 0; i < supportedObjects.Count; i++)
            {
                if (supportedObjects[i].GetType() == obj.GetType())
                    supportedObjects[i] = obj;
            }
        }

        public IEnumerable AvailableSeparatorTypes()
        {
            var types = new List<PackageBuilderBase>();
            types.Add(new TextSeparatorPackageBuilder());
            types.Add(new StartStopSeparatorPackageBuilder());
            FindAndReplaceCurrentObject(types, PackageBuilder);
            return types;
        }

        public override void ProcessData(byte[] data, long id)
        {

            // Example with separator "#": the buffer "ab#c" logs "ab" and keeps "c"; the next
            // chunk "d#" makes "cd#", which logs "cd".
            stringBuilder.Append(Encoding.UTF8.GetString(data));
            var dataPackage = _packageBuilder.TryBuildPackage(stringBuilder.ToString(), this.Id);
            while (dataPackage != null)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(Logs.Enum.LogType.DeviceInformationPackageReceived, this, Name, dataPackage.Content, DateTime.Now));
                // Only the text up to the package's end is dropped; any text after it is kept for the
                // next package. A package that ends at 0 (empty separator) drops the whole buffer.
                stringBuilder.Remove(0, dataPackage.End > 0 ? dataPackage.End : stringBuilder.Length);
                // The loop ends when the buffer is empty or the builder finds no further complete
                // package.
                dataPackage = stringBuilder.Length > 0 ? _packageBuilder.TryBuildPackage(stringBuilder.ToString(), this.Id) : null;
            }
            // If more than 5000 characters are left after framing, the whole buffer is dropped to
            // keep it bounded, together with any partial package in it.
            if (stringBuilder.Length > 5000)
                stringBuilder.Clear();
        }

        public override int CompareTo(object obj)
        {
            // As in the base class, only 0 or -1 is returned; equality also needs the registered
            // instance's builder to match the other reader's builder.
            var thisOb = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.Id) as TextReader;
            if (base.CompareTo(obj) == 0 && thisOb != null)
            {
                if (Tools.CompareTo(thisOb.PackageBuilder, (obj as TextReader).PackageBuilder) == 0)
                    return 0;
                return -1;
            }
            return -1;
        }

        internal override void CopyPropFromObject(AppObject ob)
        {
            // Same rule as for the channel: a builder of the same type gets its properties copied
            // in, otherwise the other reader's builder instance is taken over.
            if (PackageBuilder.GetType() != (ob as TextReader).PackageBuilder.GetType())
                PackageBuilder = (ob as TextReader).PackageBuilder;
            else
                Tools.CopyPropsFromObj(PackageBuilder, (ob as TextReader).PackageBuilder);
            base.CopyPropFromObject(ob);
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            PackageBuilder = (anotherAppObject as TextReader).PackageBuilder;
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
        }

        /// <summary>
        /// Lists this reader's own log types, followed by the types the base class provides.
        /// </summary>
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                List<Logs.Enum.LogType> logs = new List<Logs.Enum.LogType>
                {
                    Logs.Enum.LogType.systemError,
                    Logs.Enum.LogType.IdentifierReceived,
                    Logs.Enum.LogType.Information,
                    Logs.Enum.LogType.ConnectionStatus,
                    Logs.Enum.LogType.DeviceInformationPackageReceived
                };
                logs.AddRange(base.PossibleLogTypes);
                return logs;
            }
        }
    }

}
