/*
 * Results of counter and device operations. Members from Ok to UnexceptedError take positions 0 to
 * 17. RefreshStatus 18 and CounterDisabled 19 are set explicitly, and the rest are XmlIgnore
 * aliases.
 */
namespace Calsavex.NIS.Common.Counters
{
    public enum CounterResult
    {
        Ok,
        DeviceIsNull,
        DeviceHaveDefaultId,
        DeviceDisconnected,
        DeviceNotFound,
        DeviceExist,
        DeviceExistWithDifferentName,
        DeviceExistWithDifferentCounters,
        CounterEmpty,
        CounterRemoved,
        CounterVariableRemoved,
        CounterHaveDefaultId,
        CounterNotFound,
        CounterExist,
        CounterExistWithDifferentName,
        CounterExistWithDifferentValue,
        CounterExistWithDifferentVariables,
        /// <summary>
        /// A member added above this line pushes UnexceptedError to 18, which is the value of
        /// RefreshStatus.
        /// </summary>
        UnexceptedError,
        [System.Xml.Serialization.XmlIgnore] OK = Ok,
        [System.Xml.Serialization.XmlIgnore] Success = Ok,
        [System.Xml.Serialization.XmlIgnore] NotConnected = DeviceDisconnected,
        [System.Xml.Serialization.XmlIgnore] DeviceUnavailable = DeviceDisconnected,
        [System.Xml.Serialization.XmlIgnore] UnknownDevice = DeviceNotFound,
        [System.Xml.Serialization.XmlIgnore] UnknownCounter = CounterNotFound,
        [System.Xml.Serialization.XmlIgnore] UnableToGetCounter = CounterNotFound,
        [System.Xml.Serialization.XmlIgnore] Removed = CounterRemoved,
        [System.Xml.Serialization.XmlIgnore] DoubleObject = CounterExist,
        /// <summary>
        /// CheckParameters shares 14 with CounterExistWithDifferentName, and WrongId shares 11 with
        /// CounterHaveDefaultId, so a result value cannot show which of the two names was used.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] CheckParameters = CounterExistWithDifferentName,
        [System.Xml.Serialization.XmlIgnore] CouldNotAddVariable = CounterExistWithDifferentVariables,
        [System.Xml.Serialization.XmlIgnore] WrongId = CounterHaveDefaultId,
        [System.Xml.Serialization.XmlIgnore] NoValue = CounterEmpty,
        RefreshStatus = 18,
        CounterDisabled = 19
    }
}
