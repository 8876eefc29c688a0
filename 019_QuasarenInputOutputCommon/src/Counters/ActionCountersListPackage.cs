/*
 * Wrapper that carries a whole ActionCounters list between server and clients. The XmlInclude
 * attributes let the XML serializer handle ActionCounters and DataSet inside it.
 */
using System;
using System.Data;
using System.Xml.Serialization;

namespace Quasaren.InputOutputCommon.Counters
{
    [Serializable]
    [XmlInclude(typeof(ActionCounters))]
    [XmlInclude(typeof(DataSet))]

    public class ActionCountersListPackage
{
    public ActionCounters ActionCounters { get; set; }
}
}
