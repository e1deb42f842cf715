using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
	/// <summary>
	/// Class to hold serialized value
	/// </summary>
	public class Value
	{
		[XmlIgnore]
		public int Id { get; set; }

		/// <summary>
		/// Value string
		/// </summary>
		[XmlAttribute("name")]
		public string Name { get; set; }

	}
}
