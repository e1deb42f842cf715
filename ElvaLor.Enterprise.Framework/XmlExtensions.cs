/*
 * Converts objects of T to and from XML text with XmlSerializer, and to and from files through
 * those string forms.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Framework
{
    /// <summary>A useful helper class for XML serialization.</summary>
    public static class XmlExtensions
    {
		public static T FromXmlString<T>(string xmlString)
		{
			using (StringReader sr = new StringReader(xmlString))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				return (T)serializer.Deserialize(sr);
			}
		}

		public static string ToXmlString<T>( this T obj )
		{
			using (StringWriter sw = new StringWriter())
			{
				// The serializer is built for the static type T, not for obj's runtime type.
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				serializer.Serialize(sw, obj);
				return sw.ToString();
			}
		}

		public static T Load<T>(string pathName)
		{
			string xml = File.ReadAllText(pathName);
			return FromXmlString<T>(xml);
		}

		public static void Save<T>(this T obj, string pathName)
		{
		    // StringWriter declares utf-16 in the XML header, which matches the Encoding.Unicode
		    // file, and File.ReadAllText in Load detects its byte order mark.
		    File.WriteAllText( pathName, ToXmlString( obj ), Encoding.Unicode );
		}
    }
}
