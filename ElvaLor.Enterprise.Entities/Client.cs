/*
 * Models a managed client and keeps its settings apply state in step with changes to status,
 * storage and organization unit. Every method reads or writes through ClientInfo, so ClientInfo
 * must be loaded before any of them runs. Approval, storage changes and some unit moves reset
 * ApplyState to waiting, and only the storage change and unit move depend on the client counting
 * as working. SetMainExStatusAsNoInfo seeds the extended status list by client type.
 * SetMainExStatusFromSettings later refreshes the protection or observation entry from the storage
 * in effect, once settings have applied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using ElvaLor.Enterprise.Entities.Domain.Tasks;
using ElvaLor.Enterprise.Entities.Properties;
using ElvaLor.Enterprise.Framework;

namespace ElvaLor.Enterprise.Entities
{
    public class Client
    {
        public Client()
        {
            IsUsed = true;
        }
        public int ID { get; set; }
        public Guid GUID { get; set; }
        public string Name { get; set; }
        public string AVBasesVersion { get; set; }
        public virtual ClientInfo ClientInfo { get; set; }
        public virtual ICollection<ClientLicenseRuleCache> ClientLicenseRuleCache { get; set; }
        public virtual ICollection<Event> Events { get; set; }
        public virtual OrganizationUnit OrganizationUnit { get; set; }
        public virtual Storage CustomStorage { get; set; }
        public bool IsLocalManagementDisabled { get; set; }
        public virtual NewStorage CustomNewStorage { get; set; }

        public bool IsUsed { get; set; }
        public long LastEventID { get; set; }

        public virtual ICollection<Account> Accounts { get; set; }

        /// <summary>
        /// Approving a client also resets ApplyState to waiting, whatever its previous status. Any
        /// other status only replaces StatusStringID.
        /// </summary>
        public void SetStatus(string status)
        {
            if (status == Resources.CLIENT_STATUS_APPROVED)
            {
                ClientInfo.ApplyState = ApplyStates.APPLY_STATE_WAITING.ToString();
            }
            ClientInfo.StatusStringID = status;
        }

        public void MoveToOrgUnit(OrganizationUnit orgUnit)
        {
            // Read before StorageType is overwritten on the next line, because the check below
            // needs the old value.
            bool wasCustomStorage = ClientInfo.StorageType == StorageType.CustomStorage;
            ClientInfo.StorageType = StorageType.OrgUnitsStorage;
            // Only active or inactive clients are made to wait for settings, and only when they leave
            // custom storage or the new unit's storage differs.
            if (IsWorkingClient() && (wasCustomStorage || NewSettingsAssigned(orgUnit)))
            {
                ClientInfo.ApplyState = ApplyStates.APPLY_STATE_WAITING.ToString();
            }
            // Reassigned only after NewSettingsAssigned has compared the old unit's storage with
            // the new one. Doing it first would make that method compare the target unit with
            // itself.
            OrganizationUnit = orgUnit;
        }

        /// <summary>
        /// Compares the storage Ids of the current and target units. Both OrganizationUnit and its
        /// NewStorage must be non-null.
        /// </summary>
        private bool NewSettingsAssigned(OrganizationUnit orgUnit)
        {
            return !(OrganizationUnit.NewStorage.Id == orgUnit.NewStorage.Id);
        }

        /// <summary>
        /// IsCustom decides StorageType, but the storage is kept in CustomNewStorage either way.
        /// Active or inactive clients are then set to wait for settings.
        /// </summary>
        public void SetNewStorage(NewStorage storage)
        {
            ClientInfo.StorageType = storage.IsCustom ? StorageType.CustomStorage : StorageType.OrgUnitsStorage;
            CustomNewStorage = storage;
            if (IsWorkingClient())
            {
                ClientInfo.ApplyState = ApplyStates.APPLY_STATE_WAITING.ToString();
            }
        }

        /// <summary>
        /// Only the active and inactive statuses count as working; any other StatusStringID returns
        /// false.
        /// </summary>
        public bool IsWorkingClient()
        {
            return ClientInfo.StatusStringID == Resources.CLIENT_STATUS_ACTVE
                   || ClientInfo.StatusStringID == Resources.CLIENT_STATUS_INACTIVE;
        }

        /// <summary>
        /// Deferred LINQ query over tasks that are starting, in process or canceling, so it is
        /// re-evaluated against ClientTasks each time it is enumerated.
        /// </summary>
        public IEnumerable<ClientinfoClientTask> GetNotCompletedTasks()
        {
            return ClientInfo.ClientTasks.Where(p => p.Status == ClientInfoTaskStatus.Starting || p.Status == ClientInfoTaskStatus.InProcess || p.Status == ClientInfoTaskStatus.Canceling);
        }

        /// <summary>
        /// Acts only when ExInfoStatuses is null, so an existing collection, even an empty one, is
        /// left untouched. SysWatch gets four entries, Dlp two, and every other type only the
        /// update entry, all in essNoInfo.
        /// </summary>
        public void SetMainExStatusAsNoInfo()
        {
            if (ClientInfo.ExInfoStatuses == null)
            {
                ClientInfo.ExInfoStatuses = new Collection<ExtendedInfoStatus>();
                ExStatusState state = ExStatusState.essNoInfo;
                var MainStatuses = ClientInfo.Type == ClientType.SysWatch
                        ? new ExStatusType[] { ExStatusType.estProtection, ExStatusType.estScan, ExStatusType.estProfile, ExStatusType.estUpdate }
                        : ClientInfo.Type == ClientType.Dlp ? new ExStatusType[] { ExStatusType.estObservation, ExStatusType.estUpdate }
                        : new ExStatusType[] { ExStatusType.estUpdate };
                foreach (ExStatusType type in MainStatuses)
                {
                    ClientInfo.ExInfoStatuses.Add(new ExtendedInfoStatus { Type = type, State = state });
                }
            }
        }
        /// <summary>
        /// Does nothing until ApplyState is OK. SysWatch refreshes its protection entry and every
        /// other type its observation entry. A missing entry changes nothing, and duplicate entries
        /// of that type make SingleOrDefault throw.
        /// </summary>
        public void SetMainExStatusFromSettings()
        {
            if (ClientInfo.ApplyState != ApplyStates.APPLY_STATE_OK.ToString())
                return;
            bool isSysWatch = ClientInfo.Type == ClientType.SysWatch;
            ExStatusType type = isSysWatch ? ExStatusType.estProtection : ExStatusType.estObservation;
            var exInfo = ClientInfo.ExInfoStatuses.SingleOrDefault(p => p.Type == type);
            if (exInfo != null)
            {
                // Custom-storage clients take settings from CustomNewStorage, others from their
                // unit's storage.
                NewStorage storage = ClientInfo.StorageType == StorageType.CustomStorage ? CustomNewStorage : OrganizationUnit.NewStorage;
                exInfo.State = isSysWatch ? ExtendedInfoStatus.GetProtectionFromSettings(storage.GetStorage().Settings) :
                    ExtendedInfoStatus.GetObservationFromSettings(storage.GetStorage().Settings);
            }
        }

        /// <summary>
        /// NotMapped keeps IsOnline out of the database, so its value is never persisted.
        /// </summary>
        [NotMapped]
        public bool IsOnline { get; set; }
    }
}
