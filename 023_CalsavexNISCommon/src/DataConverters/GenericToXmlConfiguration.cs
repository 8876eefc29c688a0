/*
 * Turns any IElement into an XML configuration row and back. One direction copies Id and Name and
 * serializes the whole object into Content; the other deserializes Content alone.
 */
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;

using Utilities.Xml;

namespace Calsavex.NIS.Common.DataConverters
{
    // объект для вставки в базу данных XML конфигурации объекта: любого, который был сериализован в XML файл
    internal class GenericToXmlConfiguration<TObject, TXml> : IDataConverter<TObject, TXml>
        where TObject : class, IElement
        where TXml : XmlConfiguration, new()
    {
        public TXml Convert(TObject source)
        {
            TXml res = new TXml();
            res.Id = source.Id;
            res.Name = source.Name;
            // GetType().Name records the runtime class name, so a subclass instance stores its own
            // name rather than TObject's.
            res.Type = source.GetType().Name;
            res.Content = ObjectToXmlString.SerializeObject(source);
            return res;
        }

        public TObject Convert(TXml target)
        {
            // The row's Id, Name and Type are not read here; the object is rebuilt from Content
            // only.
            return XmlStringToObject.Deserializer<TObject>(target.Content);
        }
    }
}
