/*
 * Defines the access-control key entities, which build on Key (id, addresses, privileges) through
 * named variants and variants with open, create and delete values, plus KeyTypeMap, which links
 * each KeyType to its class. KeyXmlWrapper carries the union of all key properties, so any key can
 * be written to or read from one XML element shape. FillFrom copies an entity's public properties
 * into the wrapper by reflection and records their names. The ShouldSerialize methods then write
 * only those recorded properties, some also skipping default values, and FillTo copies matching
 * properties back into an entity.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
    public class AccessFlagKey : Key, IAccessFlagKey
    {
        public int DisableClipboard { get; set; }
        public int DisableGlobalHooks { get; set; }
        public int DisableThreads { get; set; }
    }

    public class AccessRightsKey : Key, IAccessRightsKey
    {
        public int GroupId { get; set; }
    }

    public class DeviceKey : KeyWithName, IDevicesKey
    {
        public Guid DeviceClassGuid { get; set; }
        public string DeviceID { get; set; }
        public string CompatibleID { get; set; }
        public int Permission { get; set; }
    }

    public class FileKey : KeyWithOcd, IFileKey
    {
    }
    
    /// <summary>
    /// Base of every key type. Addresses and Privileges are copied by name, like any other
    /// property, when a key passes through KeyXmlWrapper.
    /// </summary>
    public class Key : IKey
    {
        public int Id { get; set; }

        public virtual List<NetworkAddress> Addresses { get; set; }
        public virtual List<Privilege> Privileges { get; set; }
    }
    public class KeyWithName : Key, IKeyWithName
    {
        public string Name { get; set; }
        public int VolumeType { get; set; }
    }
    public class KeyWithOcd : KeyWithName, IKeyWithOcd
    {
        public int Open { get; set; }
        public int Create { get; set; }
        public int Delete { get; set; }
    }
    
    /// <summary>
    /// Each ShouldSerialize method below drops its attribute when the value is null, empty or 0. On
    /// read, an absent attribute gives back the same empty or zero value.
    /// </summary>
    public class NetworkAddress
    {
        [XmlIgnore]
        public int Id { get; set; }
        [XmlAttribute("address")]
        public string Address { get; set; }
        public bool ShouldSerializeAddress() => !string.IsNullOrEmpty(Address);
        [XmlAttribute("address_end")]
        public string AddressEnd { get; set; }
        public bool ShouldSerializeAddressEnd() => !string.IsNullOrEmpty(AddressEnd);
        [XmlAttribute("port")]
        public int Port { get; set; }
        public bool ShouldSerializePort() => Port != 0;
        [XmlAttribute("port_end")]
        public int PortEnd { get; set; }
        public bool ShouldSerializePortEnd() => PortEnd != 0;
        [XmlAttribute("log")]
        public int Log { get; set; }
        public bool ShouldSerializeLog() => Log != 0;
    }
    /// <summary>
    /// These empty subclasses let KeyXmlWrapper.Addresses tell entries apart: a NetworkSource is
    /// written as a source element and a NetworkTarget as a target element, and reading creates the
    /// matching subclass.
    /// </summary>
    public class NetworkSource : NetworkAddress
    {
    }
    public class NetworkTarget : NetworkAddress
    {
    }

    public class Privilege
    {
        [XmlIgnore]
        public int Id { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("allow")]
        public int Allow { get; set; }
    }

    static class KeyTypeMap
    {
        /// <summary>
        /// Maps each KeyType to its concrete entity class, for example KeyType.Network to
        /// NetworkKey, giving the Type of the Key subclass to create for that kind.
        /// </summary>
        static public Dictionary<KeyType, Type> Map = new Dictionary<KeyType, Type>
        {
            { KeyType.Registry, typeof(RegistryKey) },
            { KeyType.File, typeof(FileKey) },
            { KeyType.LoadImage, typeof(LoadImageKey) },
            { KeyType.Network, typeof(NetworkKey) },
            { KeyType.AccessRights, typeof(AccessRightsKey) },
            { KeyType.AccessFlag, typeof(AccessFlagKey) },
            { KeyType.Device, typeof(DeviceKey) },
        };
    }

    public class KeyXmlWrapper :
        IFileKey,
        IKeyWithOcd,
        IKeyWithName,
        IKey,
        IRegitryKey,
        ILoadImageKey,
        IAccessFlagKey,
        IAccessRightsKey,
        INetworkKey,
        IDevicesKey
    {
        /// <summary>
        /// Holds the names of the properties copied by the last FillFrom or FillTo. Every
        /// ShouldSerialize method checks this set, so a wrapper that was never filled writes none
        /// of its attributes or elements.
        /// </summary>
        readonly HashSet<string> _serializeMap = new HashSet<string>();

        private bool ShouldSerialize(string propertyName) => _serializeMap.Contains(propertyName);

        [XmlIgnore]
        public int Id { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("volume_type")]
        public int VolumeType { get; set; }
        [XmlAttribute("open")]
        public int Open { get; set; }
        [XmlAttribute("create")]
        public int Create { get; set; }
        [XmlAttribute("delete")]
        public int Delete { get; set; }
        [XmlAttribute("disable_clipboard")]
        public int DisableClipboard { get; set; }
        [XmlAttribute("disable_global_hooks")]
        public int DisableGlobalHooks { get; set; }
        [XmlAttribute("disable_threads")]
        public int DisableThreads { get; set; }
        [XmlAttribute("group_id")]
        public int GroupId { get; set; }
        [XmlElement("Privilege")]
        public List<Privilege> Privileges { get; set; }
        [XmlAttribute("protocol")]
        public int Protocol { get; set; }
        [XmlAttribute("flow")]
        public int Flow { get; set; }
        /// <summary>
        /// Both element names feed one list. The runtime type of each item decides whether it is
        /// written as source or target.
        /// </summary>
        [XmlElement(ElementName = "source", Type = typeof(NetworkSource))]
        [XmlElement(ElementName = "target", Type = typeof(NetworkTarget))]
        public List<NetworkAddress> Addresses { get; set; }
        [XmlAttribute("class_guid")]
        public Guid DeviceClassGuid { get; set; }
        [XmlAttribute("device_id")]
        public string DeviceID { get; set; }
        [XmlAttribute("compat_id")]
        public string CompatibleID { get; set; }
        [XmlAttribute("permission")]
        public int Permission { get; set; }

        public bool ShouldSerializeName() => ShouldSerialize(nameof(Name));
        /// <summary>
        /// VolumeType, Protocol, Flow, an empty Addresses list, an empty Guid and empty device ids
        /// are also dropped at their default value, even for key types that own them.
        /// </summary>
        public bool ShouldSerializeVolumeType() => VolumeType != default && ShouldSerialize(nameof(VolumeType));
        public bool ShouldSerializeOpen() => ShouldSerialize(nameof(Open));
        public bool ShouldSerializeCreate() => ShouldSerialize(nameof(Create));
        public bool ShouldSerializeDelete() => ShouldSerialize(nameof(Delete));
        public bool ShouldSerializeDisableClipboard() => ShouldSerialize(nameof(DisableClipboard));
        public bool ShouldSerializeDisableGlobalHooks() => ShouldSerialize(nameof(DisableGlobalHooks));
        public bool ShouldSerializeDisableThreads() => ShouldSerialize(nameof(DisableThreads));
        public bool ShouldSerializeGroupId() => ShouldSerialize(nameof(GroupId));
        public bool ShouldSerializePrivileges() => ShouldSerialize(nameof(Privileges));
        public bool ShouldSerializeProtocol() => ShouldSerialize(nameof(Protocol)) && Protocol != default;
        public bool ShouldSerializeFlow() => ShouldSerialize(nameof(Flow)) && Flow != default;
        public bool ShouldSerializeAddresses() => Addresses != null && Addresses.Count > 0 && ShouldSerialize(nameof(Addresses));
        public bool ShouldSerializeDeviceClassGuid() => DeviceClassGuid != Guid.Empty && ShouldSerialize(nameof(DeviceClassGuid));
        public bool ShouldSerializeDeviceID() => !String.IsNullOrEmpty(DeviceID) && ShouldSerialize(nameof(DeviceID));
        public bool ShouldSerializeCompatibleID() => !String.IsNullOrEmpty(CompatibleID) && ShouldSerialize(nameof(CompatibleID));
        public bool ShouldSerializePermission() => ShouldSerialize(nameof(Permission));

        /// <summary>
        /// Copies every public property of the concrete key, inherited ones included, into the
        /// property of the same name and type here. Returns false at the first property with no
        /// match, leaving earlier properties already copied and recorded. For a NetworkKey, the
        /// recorded names are Protocol, Flow, Id, Addresses and Privileges, so Name, Open and the
        /// device attributes stay out of the XML.
        /// </summary>
        public bool FillFrom(Key elem)
        {
            _serializeMap.Clear();
            foreach (var src in elem.GetType().GetProperties())
            {
                var dst = this.GetType().GetProperty(src.Name);
                if (dst == null || dst.PropertyType != src.PropertyType) return false;
                dst.SetValue(this, src.GetValue(elem));
                _serializeMap.Add(dst.Name);
            }
            return true;
        }

        /// <summary>
        /// Copies into elem each of its properties that has a same-named, same-typed match here,
        /// skips the others without error, and resets the serialize set to the names copied. For a
        /// FileKey this fills Open, Create, Delete, Name, VolumeType, Id, Addresses and Privileges,
        /// while values of other key kinds, such as Protocol, are not used.
        /// </summary>
        public void FillTo(Key elem)
        {
            _serializeMap.Clear();
            foreach (var dst in elem.GetType().GetProperties())
            {
                var src = this.GetType().GetProperty(dst.Name);
                if (src == null || src.PropertyType != dst.PropertyType) continue;
                dst.SetValue(elem, src.GetValue(this));
                _serializeMap.Add(src.Name);
            }
        }
    }

    public class LoadImageKey : KeyWithName, ILoadImageKey
    {
    }

    /// <summary>
    /// Protocol and Flow are plain ints copied to and from the protocol and flow attributes of
    /// KeyXmlWrapper.
    /// </summary>
    public class NetworkKey : Key, INetworkKey
    {
        public int Protocol { get; set; }
        public int Flow { get; set; }
    }
    public class RegistryKey : KeyWithOcd, IRegitryKey
    {
    }
}
