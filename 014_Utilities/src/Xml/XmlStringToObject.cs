/*
 * Parses an XML string into an object of type T with XmlSerializer. This is the reverse of
 * SerializeObject. Malformed or mismatched XML throws InvalidOperationException.
 */
using System.IO;
using System.Xml.Serialization;

namespace Utilities.Xml
{
	public static class XmlStringToObject
	{


		public static T Deserializer<T>( this string xmlString )
		{
			var xmlSerializer  = new XmlSerializer( typeof( T ) );
			var stringReader   = new StringReader( xmlString );
			var deserializedObject = (T)xmlSerializer.Deserialize(stringReader);
			
			return deserializedObject;
		}


	}
}
