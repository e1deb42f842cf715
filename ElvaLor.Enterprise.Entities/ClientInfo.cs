/*
 * Detail record that Client works through. It holds status, network and certificate data, product
 * and licence details, settings apply state, storage type, tasks and extended statuses.
 */
using System;
using System.Collections.Generic;
using ElvaLor.Enterprise.Entities.Domain.Tasks;
using ElvaLor.Enterprise.Framework;

namespace ElvaLor.Enterprise.Entities
{
    public class ClientInfo
    {
        public int ID { get; set; }
        /// <summary>
        /// Compared by Client against resource status strings, not an enum.
        /// </summary>
        public string StatusStringID { get; set; }
        public DateTime? OccurrenceTime { get; set; }
        public string UserComments { get; set; }
        public string IP { get; set; }
        public string FullDNS { get; set; }
        public bool? NeedCertRefresh { get; set; }
        public DateTime? CertExpireDate { get; set; }
        public ProductVersion ProductVersion { get; set; }
        public LicenseDays DaysBeforeExpiration { get; set; }
        public Guid MachineGuid { get; set; }
        /// <summary>
        /// Stored as text; Client compares and sets it through ApplyStates values converted with
        /// ToString.
        /// </summary>
        public string ApplyState { get; set; }
        public ClientType Type { get; set; }
        public StorageType StorageType { get; set; }

        public virtual Client Client { get; set; }
        public virtual ICollection<ClientinfoClientTask> ClientTasks { get; set; }

        public virtual ICollection<ExtendedInfoStatus> ExInfoStatuses { get; set; }
        public bool? CertificateIssuedBy { get; set; }
    }
}
