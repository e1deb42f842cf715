using System;
using System.Collections.Generic;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Cryptography;
using System.Xml.Serialization;
using ElvaLor.Enterprise.Entities.DTO;
using ElvaLor.Enterprise.Entities.Domain.Tasks;
using ElvaLor.Enterprise.Framework.Updates;
using ElvaLor.Enterprise.Entities.Domain;
using NLog;
using ElvaLor.Enterprise.Entities.Domain.EventLog;
using ElvaLor.Enterprise.Entities.Domain.ClientTasks;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;

namespace ElvaLor.Enterprise.Entities
{
    /// <summary>
    /// The numeric values are part of the wire and storage format; do not renumber them.
    /// </summary>
    public enum DevicePermissions
    {
        /// <summary>
        /// Disallow device
        /// </summary>
        dpDisallow = 0,
        /// <summary>
        /// Allow device
        /// </summary>
        dpAllow = 1,
        /// <summary>
        /// Allow device only for trusted applications
        /// </summary>
        dpForTrusted = 2
    }

    /// <summary>
    /// The values are not consecutive; 1 is unused.
    /// </summary>
    public enum AclNumber
    {
        RestrictedApplication = 0,
        TrustedApplication = 2
    }

    /// <summary>
    /// The values are sparse and identify key kinds by number; keep them fixed.
    /// </summary>
    public enum KeyType
    {
        Everything = 0,
        Registry = 1,
        File = 5,
        LoadImage = 10,
        Network = 17,
        AccessRights = 29,
        AccessFlag = 30,
        Device = 40
    }

    public enum GroupId
    {
        Administrators = 544
    }

    /// <summary>
    /// Fixed numeric identifiers for the device classes.
    /// </summary>
    public enum Uids
    {
        USBUid = 113,
        CDUid = 115,
        LPTUid = 116,
        COMUid = 117
    }

    /// <summary>
    ///  			        
    /// NETWORK_ANY	        0	
    /// NETWORK_INBOUND	    1	Only applies to packets that are destined for a local or loopback address on the local system.
    /// NETWORK_OUTBOUND	2	Only applies to packets that originate from the local system.
    /// NETWORK_LOOPBACK	4	Applies to packets that have both source and destination addresses assigned to the local system.
    /// NETWORK_RELAY       8   Not SDK documented
    /// </summary>
    public enum NetworkDirection
    {
        /// <summary>
        /// Values are bit positions. Inbound and Outbound get 1 and 2 implicitly, so inserting a
        /// member before them would shift those values.
        /// </summary>
        Unknown = 0,
        Inbound,
        Outbound,
        Loopback = 4,
        Relay = 8
    }

    public enum NetworkPortType
    {
        Any = 0,
        Specific,
        Range
    }

    public enum NetworkAddressType
    {
        /// <summary>
        /// accept all IP
        /// </summary>
        Any = 0,
        /// <summary>
        /// Specific IP
        /// </summary>
        Specific,
        /// <summary>
        /// Range IP
        /// </summary>
        Range
    }

    /// <summary>
    /// Base shape of a rule key: its addresses and privileges.
    /// </summary>
    public interface IKey
    {
        int Id { get; set; }
        List<NetworkAddress> Addresses { get; set; }
        List<Privilege> Privileges { get; set; }
    }

    public enum NetworkProtocol
    {
        /// <summary>
        /// Values match IP protocol numbers: 6 for TCP, 17 for UDP.
        /// </summary>
        IP = 0,
        TCP = 6,
        UDP = 17
    }

    public interface IKeyWithOcd : IKeyWithName
    {
        int Open { get; set; }
        int Create { get; set; }
        int Delete { get; set; }
    }

    public interface IKeyWithName : IKey
    {
        string Name { get; set; }
        int VolumeType { get; set; }
    }

    public interface IAccessFlagKey : IKey
    {
        int DisableClipboard { get; set; }
        int DisableGlobalHooks { get; set; }
        int DisableThreads { get; set; }
    }


    public interface IAccessRightsKey : IKey
    {
        int GroupId { get; set; }
    }

    /// <summary>
    /// Protocol and Flow are plain ints, not the enums.
    /// </summary>
    public interface INetworkKey : IKey
    {
        int Protocol { get; set; }
        int Flow { get; set; }
    }

    public interface IDevicesKey : IKey
    {
        Guid DeviceClassGuid { get; set; }
        string DeviceID { get; set; }
        string CompatibleID { get; set; }
        int Permission { get; set; }
    }

    /// <summary>
    /// Key of a file rule.
    /// </summary>
    public interface IFileKey : IKeyWithOcd
    {
    }

    /// <summary>
    /// Key of a registry rule.
    /// </summary>
    public interface IRegitryKey : IKeyWithOcd
    {
    }

    /// <summary>
    /// Key of an image load rule.
    /// </summary>
    public interface ILoadImageKey : IKeyWithName
    {
    }
}
