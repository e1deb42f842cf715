using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
	/// <summary>
	/// Class to hold serialized time interval
	/// </summary>
	public class TimeInterval
	{
		[XmlIgnore]
		public int Id { get; set; }

		/// <summary>
		/// Start of the interval
		/// </summary>
		[XmlAttribute("from")]
		public string From { get; set; }

		/// <summary>
		/// End of the interval
		/// </summary>
		[XmlAttribute("to")]
		public string To { get; set; }

		public TimeInterval Clone()
		{
			return new TimeInterval {Id = Id, From = From, To = To};
		}

	}
}
