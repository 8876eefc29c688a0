/*
 * Turns an XmlNode into an object of type T through XmlSerializer. It caches one serializer per
 * pair of type and node name, so each pair is built only once. A null node yields a new default T.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Torlaren.Integrations.Polon.P6000
{
    public class SerializationTool
    {
        private static readonly ConcurrentDictionary<Tuple<Type, string>, XmlSerializer> Serializers =
            new ConcurrentDictionary<Tuple<Type, string>, XmlSerializer>();
        public static T ConvertNode<T>(XmlNode node) where T : class
        {
            if (node != null)
            {
                string xmlString = node.OuterXml;

                // The node's own name becomes the root, so element names that differ from the
                // type's default root still deserialize.
                XmlSerializer serializer = Serializers.GetOrAdd(Tuple.Create(typeof(T), node.Name),
                    key => new XmlSerializer(key.Item1, new XmlRootAttribute(key.Item2)));
                StringReader stringReader = new StringReader("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + xmlString);

                return serializer.Deserialize(stringReader) as T;
            }

            return Activator.CreateInstance(typeof(T)) as T;
        }
    }
}
