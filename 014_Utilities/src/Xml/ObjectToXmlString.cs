/*
 * Serializes a value of type T with XmlSerializer into an indented XML string. The output has no
 * XML declaration and no default xsi and xsd namespace declarations on the root element.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Utilities.Xml
{


	public static class ObjectToXmlString
	{


		public static string SerializeObject<T>( this T value )
		{

			// A single empty qualified name stops XmlSerializer from adding the xsi and xsd
			// namespace attributes.
			var emptyNamepsaces = new XmlSerializerNamespaces( new[] { XmlQualifiedName.Empty } );
			var serializer = new XmlSerializer( typeof( T ) );
			var settings = new XmlWriterSettings
			{
				Indent = true,
				OmitXmlDeclaration = true
			};

			using( var stream = new StringWriter( new StringBuilder() ) )
			{
				using( var xmlWriter = XmlWriter.Create( stream , settings ) )
				{
					serializer.Serialize( xmlWriter , value , emptyNamepsaces );
					return stream.ToString();
				}
			}
		}
	}
}
