namespace Quasaren.Devices
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;
	using Common.Crypt;
	using Common.Interfaces.Devices;

	[System.Serializable]
	public class ChannelsCollection : List<IChannel>, IXmlSerializable
	{
		public ChannelsCollection()
		{
		}

		public ChannelsCollection(IEnumerable<IChannel> collection)
		{
			AddRange(collection);
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			if (!reader.IsEmptyElement)
			{
				reader.ReadStartElement();
				while (reader.IsStartElement())
				{
					var attr = reader.GetAttribute("ObjectType");
					if (string.IsNullOrEmpty(attr))
					{
						// An element without ObjectType ends the list.
						while (reader.NodeType != XmlNodeType.EndElement)
						{
							reader.Skip();
						}

						break;
					}

					var type = System.Type.GetType(attr);
					if (type == null)
					{
						// A name that does not resolve as written is treated as Base64 RC4
						// ciphertext and resolved again after decryption.
						attr = RC4.DecryptFromBase64(attr);
						type = System.Type.GetType(attr);
					}

					if (type == null || !typeof(IChannel).IsAssignableFrom(type))
					{
						// Unresolvable or non-IChannel types are skipped whole, so one bad entry
						// does not stop the rest loading.
						reader.Skip();
						continue;
					}

					var serializer = new XmlSerializer(type);
					Add((IChannel)serializer.Deserialize(reader));
				}

				reader.ReadEndElement();
			}
			else
			{
				reader.Read();
			}
		}

		public void WriteXml(XmlWriter writer)
		{
			foreach (var channel in this)
			{
				var serializer = new XmlSerializer(channel.GetType());
				serializer.Serialize(writer, channel);
			}
		}
	}
}
