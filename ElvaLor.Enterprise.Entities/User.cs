using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
	/// <summary>
	/// Class to hold serialized users
	/// </summary>
	public class User
	{
		[XmlIgnore]
		public int Id { get; set; }

		/// <summary>
		/// User sid
		/// </summary>
		[XmlAttribute("sid")]
		public string Sid { get; set; }

		/// <summary>
		/// User name
		/// </summary>
		[XmlAttribute("name")]
		public string Name { get; set; }

		/// <summary>
		/// The name attribute is left out when Name is null or empty.
		/// </summary>
		public bool ShouldSerializeName()
		{
			return !string.IsNullOrEmpty(Name);
		}

		public User Clone()
		{
			return new User {Id = Id, Sid = Sid, Name = Name};
		}
	}
}
