/*
 * Wraps one counter of one device for display. ToString builds a label from the device's name,
 * found in ClientSide's current object list, plus the counter name or a translated result text.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Counters;
using Calsavex.NIS.Common.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Client.Variable
{
    internal class CounterAdapter : BindableBase, IIdentifiable
    {
        readonly IEnumerable<AppObject> _appObjects;

        readonly IDeviceCounters<AppObject, long, long> _device;
        readonly ICounter<long>                         _counter;

        public CounterResult Result { get; private set; }

        public long DeviceId  => _device.Id;
        public long CounterId => _counter.Id;

        public string CounterName => _counter.Name;
        public long   CounterValue => _counter.Value;

        public long Id { get; }

        public CounterAdapter(long listId, IDeviceCounters<AppObject, long, long> device, ICounter<long> counter, CounterResult result)
        {
            Id = listId;

            _device = device;
            _counter = counter;

            Result = result;

            // Kept from construction; GetCounterName searches it by device Id on every call.
            _appObjects = ClientSide.Instance.CurrentAppObjects;
        }

        public override string ToString()
        {
            return GetCounterName();
        }

        private string GetCounterName()
        {
            string baseName = string.Empty;
            // A negative DeviceId skips the lookup, so baseName stays empty and the label carries
            // no device part.
            if (DeviceId >= 0)
            {
                AppObject ob = _appObjects.FirstOrDefault(o => o.Id == _device.Id);

                if (ob != null)
                {
                    baseName = ob.Name;

                    // ToString has a lasting side effect: a disconnected device turns
                    // DeviceUnavailable into CounterDisabled.
                    if (!ob.IsConnected && Result == CounterResult.DeviceUnavailable)
                        Result = CounterResult.CounterDisabled;
                }
                else
                    baseName = Translation.dictionary.Instance["QUASAREN"];
            }

            if (Result == CounterResult.Ok)
                return baseName + " - " + CounterName;

            else if (Result == CounterResult.NoValue)
                return CounterName;

            // Any other result is translated using its enum name as the key. For example,
            // CounterDisabled on a device named Pump gives "Pump - " followed by that translation.
            string error = Translation.dictionary.Instance[$"{Result}"];

            return DeviceId >= 0 ? baseName + " - " + error : error;
        }
    }
}
