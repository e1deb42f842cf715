using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
	/// <summary>
	/// Class to hold serialized USB
	/// </summary>
	public class Usb
	{
		[XmlIgnore]
		public int Id { get; set; }

		/// <summary>
		/// Change to occurence in storage
		/// </summary>
		[XmlAttribute("uid")]
		public int Uid { get; set; }

		/// <summary>
		/// Uid is always left out of the XML but is still read on load.
		/// </summary>
		public bool ShouldSerializeUid()
		{
			return false;
		}

		/// <summary>
		/// Approved or not approved
		/// </summary>
		[XmlAttribute("Approved")]
		public int Approved { get; set; }

		/// <summary>
		/// Active or not active
		/// </summary>
		[XmlAttribute("Active")]
		public int Active { get; set; }

		/// <summary>
		/// Connected drive letter
		/// </summary>
		[XmlAttribute("DriveLetter")]
		public string DriveLetter { get; set; }

		/// <summary>
		/// Never written to the XML.
		/// </summary>
		public bool ShouldSerializeDriveLetter()
		{
			return false;
		}

		/// <summary>
		/// Device vendor id
		/// </summary>
		[XmlAttribute("VendorID")]
		public string VendorId { get; set; }

		/// <summary>
		/// Never written to the XML.
		/// </summary>
		public bool ShouldSerializeVendorId()
		{
			return false;
		}

		[XmlAttribute("Revision")]
		public string Revision { get; set; }

		/// <summary>
		/// Hardware sn
		/// </summary>
		[XmlAttribute("ID")]
		public string DeviceId { get; set; }

		[XmlAttribute("DeviceInstanceID")]
		public string DeviceInstanceId { get; set; }

		[XmlAttribute("open")]
		public int Open { get; set; }

		[XmlAttribute("create")]
		public int Create { get; set; }

		[XmlAttribute("delete")]
		public int Delete { get; set; }

		/// <summary>
		/// Current working status
		/// ON/OFF
		/// </summary>
		[XmlAttribute("status")]
		[NotMapped]
		public int Status
		{
			get { return 1; }
			set { }
		}

		public Usb()
		{
		}
	}
}
