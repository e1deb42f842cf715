using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Framework
{
	/// <summary>
	/// Xml serializer and deserializer
	/// </summary>
	/// <typeparam name="T">Type of object for serealize/deserialize</typeparam>
	public static class Xml<T>
	{
		#region Static Methods

		/// <summary>
		/// Save of object to xml-file
		/// </summary>
		/// <param name="pathName">name of xml-file</param>
		/// <param name="obj">object for save</param>
		public static void Save(
			string		pathName,
			T			obj)
		{
			// FileMode.Create truncates an existing file; disposing the writer also closes the
			// file stream.
			using(StreamWriter writer = new StreamWriter(File.Open(pathName, FileMode.Create), Encoding.Unicode))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				serializer.Serialize(writer, obj);
			}
		}

		/// <summary>
		/// Loads object from xml-file
		/// </summary>
		/// <param name="pathName">name of xml-file</param>
		/// <returns>loaded object</returns>
		public static T Load(string pathName)
		{
			// FileShare.None makes the load fail if another process has the file open.
			Stream stream = File.Open(pathName, FileMode.Open, FileAccess.Read, FileShare.None);
			XmlSerializer serializer = new XmlSerializer(typeof(T));

			T obj = (T)serializer.Deserialize(stream);

			// The stream is closed only on success; if Deserialize throws it stays open until it
			// is finalized.
			stream.Close();
			return obj;
		}

		/// <summary>
		/// Loads object from xml-string
		/// </summary>
		/// <param name="xmlString">xml-string</param>
		/// <returns>loaded object</returns>
		public static T FromString(string xmlString)
		{
			T obj;
			using (StringReader sr = new StringReader(xmlString))
			using (XmlTextReader xtr = new XmlTextReader(sr))
			{
				// A null resolver stops external entities and DTD references in the string from
				// being fetched.
				xtr.XmlResolver = null;
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				obj = (T)serializer.Deserialize(xtr);
			}
			return obj;
		}

		/// <summary>
		/// Serialize object in XML-string
		/// </summary>
		/// <param name="obj">object for serealize</param>
		/// <returns>xml-string</returns>
        public static string ToString( T obj )
		{
			using (StringWriter sw = new StringWriter())
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				serializer.Serialize(sw, obj);
				return sw.ToString();
			}
		}

		#endregion
	}
}
