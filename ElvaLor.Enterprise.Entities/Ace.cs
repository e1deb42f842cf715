/*
 * Models an access control entry and the list that holds it. An Ace carries a uid, a key type, a
 * name, a mask whose bits 1 and 2 appear as Allow and Confirm, optional time intervals and user
 * lists, and an attached Key whose concrete class is paired with a KeyType through KeyTypeMap. XML
 * writes the key through KeyXmlWrapper and rebuilds it from Type on read, and the ShouldSerialize
 * methods drop zero flags and empty lists. Assigning Group moves the entry between groups' Aces
 * lists by uid. Acl exposes only its entries' uids to XML, and AceOrder pairs an entry with a list
 * at an index.
 */
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ElvaLor.Enterprise.Entities 
{
    public class Ace
    {
        [XmlIgnore]
        public int Id { get; set; }

        [XmlAttribute("uid")]
        public int Uid { get; set; }

        /// <summary>
        /// XML carries the key type as a plain integer; the cast back to KeyType does no range
        /// check, so any integer is accepted.
        /// </summary>
        [XmlAttribute("type")]
        public int TypeInInt
        {
            get { return (int) Type; }
            set { Type = (KeyType) value; }
        }

        [XmlIgnore]
        [NotMapped]
        public KeyType Type { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("speciality")]
        public int Speciality { get; set; }
        /// <summary>
        /// XmlSerializer calls ShouldSerialize{Name} methods by convention, so a zero Speciality,
        /// Disabled or Device is left out of the XML.
        /// </summary>
        public bool ShouldSerializeSpeciality() { return Speciality != 0; }

        [XmlAttribute("mask")]
        public int Mask { get; set; }

		[NotMapped]
		[XmlIgnore]
		public bool Allow
		{
			get
			{
				// Allow is bit value 1 of Mask and Confirm is bit value 2; other bits of Mask are
				// kept as they are by both setters.
				return GetBit(Mask, 1);
			}
			set
			{
				Mask = SetBit(Mask, 1, value);
			}
		}

		[NotMapped]
		[XmlIgnore]
		public bool Confirm
		{
			get
			{
				return GetBit(Mask, 2);
			}
			set
			{
				Mask = SetBit(Mask, 2, value);
			}
		}

		private static bool GetBit(int LocalMask, int number)
		{
			return (LocalMask & number) != 0;
		}

		private static int SetBit(int value, int pos, bool flagState)
		{
			// Clears the bit, then sets it again only when requested. Example: value 3, pos 1,
			// false gives 3 & ~1 = 2; with true it gives 2 | 1 = 3.
			var val = value & ~pos;

			if (flagState == true)
				val |= pos;

			return val;
		}

		[XmlAttribute("disabled")]
        public int Disabled { get; set; }
        public bool ShouldSerializeDisabled() { return Disabled != 0; }

        [XmlAttribute("device")]
        public int Device { get; set; }
        public bool ShouldSerializeDevice() { return Device != 0; }

        [XmlArray("TimeIntervals")]
        [XmlArrayItem(ElementName = "Interval")]
        public virtual List<TimeInterval> TimeIntervals { get; set; }
        public bool ShouldSerializeTimeIntervals() { return TimeIntervals != null && TimeIntervals.Count > 0; }

        [XmlArray("Users")]
        [XmlArrayItem(ElementName = "User")]
        public virtual List<User> Users { get; set; }
        public bool ShouldSerializeUsers() { return Users != null && Users.Count > 0; }

        [XmlArray("ScUsers")]
        [XmlArrayItem(ElementName = "ScUser")]
        public virtual List<ScUser> ScUsers { get; set; }
        public bool ShouldSerializeScUsers() { return ScUsers != null && ScUsers.Count > 0; }

        [XmlIgnore]
        public virtual List<Acl> Acls { get; set; }

        [XmlIgnore]
        public virtual List<AceOrder> AceOrders { get; set; }

		[NotMapped]
		[XmlAttribute("groupid")]
		public int GroupId { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        [NotMapped]
        public bool IsBase
        {
            get
            {
                // GroupId 0 means the entry belongs to no named group.
                if (GroupId == 0)
                    return true;
                return false;
            }
        }

        [NotMapped]
        private NamedGroup mGroup = null;

        [JsonIgnore]
        [XmlIgnore]
        [NotMapped]
        public NamedGroup Group
        {
            get { return mGroup; }
            set
            {
                // Before switching groups, any entry with this uid is taken out of the old group's
                // list. The match is by uid, so it may remove a different instance that shares the
                // uid.
                if (mGroup != null && mGroup.Aces.Find(a => a.Uid == this.Uid) != null) //Said it is already here
                {
                    Ace ace = mGroup.Aces.Find(a => a.Uid == this.Uid);
                    mGroup.Aces.Remove(ace); //Remove it from there
                }

                mGroup = value;
                // GroupId is only updated when the new group does not already hold this uid. An
                // entry with uid 0 takes the GroupId but is not added to the list.
                if (mGroup.Aces.Find(a => a.Uid == this.Uid) == null)
                {
                    this.GroupId = mGroup.Id; //Add if need
                    if (this.Uid != 0)
                        mGroup.Aces.Add(this); //Add if need
                }
            }
        }

        private Key _key = null;

		[XmlIgnore]
		public virtual Key Key
		{
			get { return _key; }
			set
			{
				_key = value;
                // Setting Key keeps Type in step with the key's runtime class, and a null key
                // gives KeyType.Everything.
                Type = GetKeyType(value);
			}
		}

        [XmlElement("Key")]
        [NotMapped]
        [JsonIgnore]
        public KeyXmlWrapper DetailsWrapper
        {
            get 
            {
                // On write, the wrapper is refreshed from the current key each time it is read;
                // with no key it returns whatever it last held.
                if (_key != null)
                    _detailsWrapper.FillFrom(_key);
                return _detailsWrapper;
            }
            set 
            { 
                _detailsWrapper = value;
                // On read, Type must already be set: the "type" attribute is read before the Key
                // element, and CreateKeyByType uses it to pick the class that FillTo populates.
                // Assigning _key directly leaves Type unchanged.
                _key = CreateKeyByType(Type);
                _detailsWrapper.FillTo(_key);
            }
        }
        /// <summary>
        /// Everything entries have no key, so no Key element is written for them.
        /// </summary>
        public bool ShouldSerializeDetailsWrapper() { return Type != KeyType.Everything; }

        private KeyXmlWrapper _detailsWrapper = new KeyXmlWrapper();

        private static KeyType GetKeyType(Key key)
        {
            if (key == null)
                return KeyType.Everything;

            // Matches the exact runtime type against the map's values; Single throws if no entry
            // or more than one entry matches, so a subclass of a mapped key type is not found.
            return KeyTypeMap.Map.Single(p => p.Value == key.GetType()).Key;
        }
        private static Key CreateKeyByType(KeyType typeId)
        {
            if (typeId == KeyType.Everything)
                return null;

            // Everything maps to no key; other types are built with their parameterless
            // constructor.
            return Activator.CreateInstance(KeyTypeMap.Map[typeId]) as Key;
        }
    }

    /// <summary>
    /// Link row giving an entry's position (IndexNumber) within a particular list.
    /// </summary>
    public class AceOrder
    {
        public int Id { get; set; }

        public int IndexNumber { get; set; }

        public virtual Ace Ace { get; set; }

        public virtual Acl Acl { get; set; }
    }

    public class Acl
    {
        [XmlIgnore]
        public int Id { get; set; }

		[XmlAttribute("uid")]
		public int Uid { get; set; }

        [XmlIgnore]
        public virtual List<Ace> Aces { get; set; }

        [XmlIgnore]
        public virtual List<AceOrder> AcesOrder { get; set; }

        private List<UidRelationship> _uidRelationships;

        [NotMapped]
        [XmlElement("Ace")]
        public List<UidRelationship> AcesRelationship
        {
            get 
            {
                // Whenever Aces is non-null the uid list is rebuilt from it and replaces any
                // stored list, so XML always reflects the current entries.
                if (Aces != null)
                    _uidRelationships = Aces.Select(ace => new UidRelationship { Uid = ace.Uid }).ToList();

                return _uidRelationships;
            }
            set { _uidRelationships = value; }
        }

        /// <summary>
        /// Unlike the AcesRelationship getter, this does not rebuild from Aces. It returns the uid
        /// list as last assigned or built, such as the uids read from XML while Aces is still
        /// empty.
        /// </summary>
        public List<UidRelationship> GetRelationships()
        {
            return _uidRelationships;
        }

        public Acl()
        {
            Id = 0;
			Uid = 0;
            Aces = new List<Ace>();
            AcesOrder = new List<AceOrder>();
            _uidRelationships = new List<UidRelationship>();
            // Goes through the property setter, replacing the list assigned just above with a
            // fresh empty one.
            AcesRelationship = new List<UidRelationship>();
        }
    }
}
