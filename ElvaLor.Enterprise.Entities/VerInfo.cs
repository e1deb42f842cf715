using System.Linq;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
	/// <summary>
	/// Class to hold serialized certificate verification info
	/// </summary>
	public class VerInfo
	{
		[XmlIgnore]
		public int Id { get; set; }
		
		/// <summary>
		/// Verification required
		/// </summary>
		[XmlAttribute("required")]
		public int Required { get; set; }

		/// <summary>
		/// Require all attributes to match (AND/OR)
		/// </summary>
		[XmlAttribute("matchall")]
		public int Matchall { get; set; }

		[XmlAttribute("percent")]
		public int Percent { get; set; }

		/// <summary>
		/// List of verification attributes
		/// </summary>
		[XmlElement("Attribute")]
		public virtual System.Collections.Generic.List<Attribute> Attributes { get; set; }

		/// <summary>
		/// Attributes must not be null, or the Select throws.
		/// </summary>
		public VerInfo Clone()
		{
			return new VerInfo
			{
				Id = Id,
				Required = Required,
				Matchall = Matchall,
				Percent = Percent,
				Attributes = Attributes.Select(p => p.Clone()).ToList()
			};
		}

	}
}
