/*
 * Stores a Storage as an XML string in Data next to copies of its metadata, converting in both
 * directions. SetData and the constructor serialize a Storage in; GetStorage deserializes it,
 * relinks it and copies the metadata back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using ElvaLor.Enterprise.Framework;

namespace ElvaLor.Enterprise.Entities
{
	public class NewStorage
	{
		[XmlIgnore]
		public int Id { get; set; }

		[XmlIgnore]
		public bool IsCustom { get; set; }

		[XmlIgnore]
		public bool IsUsed { get; set; }

		[XmlIgnore]
		public string Data { get; set; }

		[XmlIgnore]
		public string Name { get; set; }

		[XmlIgnore]
		public string Description { get; set; }

		[XmlIgnore]
		[NotMapped]
		public bool NeedSerializeSettings { get; set; }

		[XmlIgnore]
		public DateTime Created { get; set; }

		[XmlIgnore]
		public virtual List<OrganizationUnit> OrganizationUnits { get; set; }


		public Storage GetStorage()
		{
			// A row with no XML yields no storage.
			if (Data == null)
			{
				return null;
			}
			var ret = StorageFromString(Data);
			ret.IsUsed = IsUsed;
			ret.IsCustom = IsCustom;
			ret.Name = Name;
			ret.Created = Created;
			ret.NeedSerializeSettings = NeedSerializeSettings;
			ret.Description = Description;
			ret.Id = Id;
			// Copies the list, so changes to the returned storage's units do not alter this
			// entity's list.
			ret.OrganizationUnits = OrganizationUnits == null ? new List<OrganizationUnit>() : new List<OrganizationUnit>(OrganizationUnits);
			return ret;
		}

		public static Storage StorageFromString(string data)
		{
			var result = Xml<Storage>.FromString(data);
			result.SetLogicalConnections();
			result.CreateAceOrderInAcls();
			return result;
		}

		public static string StringFromStorage(Storage storage)
		{
			// Sorts the given storage's acl Aces in place, matched by Uid, before writing.
			storage.SortAceByOrder(false);
			return Xml<Storage>.ToString(storage);
		}

		/// <summary>
		/// Id and OrganizationUnits are not copied, and a null storage leaves the entity unchanged.
		/// </summary>
		public void SetData(Storage storage)
		{
			if (storage != null)
			{
				IsUsed = storage.IsUsed;
				IsCustom = storage.IsCustom;
				Name = storage.Name;
				Created = storage.Created;
				NeedSerializeSettings = storage.NeedSerializeSettings;
				Description = storage.Description;
				Data = StringFromStorage(storage);
			}
		}

		public NewStorage()
		{
		}

		public NewStorage(Storage storage)
		{
			SetData(storage);
		}
	}
}
