/*
 * Serialization choices numbered from None at zero. The later names are aliases, so Json, NJSON
 * and JsonNew are equal.
 */
namespace Seldelor.Utilities.Serializers
{
    public enum SerializationMethod
    {
        None = 0,
        DotNetBinary,
        DotNetXml,
        Json,
        Bson,
        SoapFormatter,
        Http,

        Nothing = None,
        Binary = DotNetBinary,
        Xml = DotNetXml,
        NJSON = Json,
        JsonNew = Json
    }
}
