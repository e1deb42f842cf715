/*
 * Exposes an HTTP API under api/storage for reading, creating and retiring settings storages, for
 * serving a client-specific XML storage to agents, for tracking agents' settings apply state and
 * for managing named groups. Read endpoints query Context and convert each entity with GetStorage
 * before handing it to GenerateAResponse. Write endpoints change entities and call SaveChanges;
 * storage creation, deletion and resubmission also record a security event through secAccumulator.
 * GetAgentStorageById is the main pipeline: it trims and rewrites a storage's ACLs and settings
 * for the requesting client type through local functions, adds server-derived settings, and
 * returns the result serialized as XML. Each action is gated by CustomAuthorize with a role
 * permission.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Properties;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Server.SecurityEventsLog;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Server.Certificates;
using Newtonsoft.Json;
using System.Xml;
using ElvaLor.Enterprise.Framework.Server;
// ReSharper disable PossibleLossOfFraction

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    /// <summary>
    /// The int constraints on the id segments below mean non-numeric segments such as custom,
    /// default or defaultid can never bind to an {id:int} route.
    /// </summary>
    [Route("api/storage")]
    public class StoragesController : BaseController
    {
        /// <summary>
        /// The accumulator goes to the base class; the actions below log security events through
        /// secAccumulator.
        /// </summary>
        public StoragesController(ISecurityEventsAccumulator secAccumulator) : base(secAccumulator)
        {
        }

        [HttpGet("")]
        [CustomAuthorize(RolePermissions.SettingsAcl)]
        public IActionResult GetStoragesList()
        {
            Logger.Trace("Geting all storages...");
            // Unlike the other list endpoints, an empty result here is returned as an empty list,
            // not a 404.
            var data = Context.ActualStorages.ToList();
            Logger.Trace(String.Format("Return settings count = {0}", data.Count));

            return GenerateAResponse(data.Select(p=>p.GetStorage()).ToList());
        }

        [HttpGet("custom")]
        [CustomAuthorize(RolePermissions.SettingsAcl)]
        public IActionResult GetCustomStoragesList()
        {
            Logger.Trace("Geting all custom storages...");
            // Only custom storages are kept; when there are none the caller gets STORAGE_NOT_FOUND
            // instead of an empty list.
            var data = Context.ActualStorages.Where(p=> p.IsCustom == true).ToList();
            if (!data.Any())
                return GenerateAResponse(404, "STORAGE_NOT_FOUND");
            return GenerateAResponse(data.Select(p => p.GetStorage()).ToList());
        }
        [HttpGet("extended")]
        [CustomAuthorize(RolePermissions.SettingsAcl)]
        public IActionResult GetStoragesWithDependenciesList()
        {
            Logger.Trace("Geting all storages with dependencies...");
            // Reads NewStorages rather than ActualStorages, the same set
            // GetStorageWithDependenciesById queries.
            var data = Context.NewStorages.ToList();
            if (!data.Any())
                return GenerateAResponse(404, "STORAGE_NOT_FOUND");

            return GenerateAResponse(data.Select(p => p.GetStorage()).ToList());
        }

        [HttpGet("withorgunits")]
        [CustomAuthorize(RolePermissions.SettingsAcl)]
        public IActionResult GetStoragesListWithOrgUnits()
        {
            Logger.Trace("Getting all active storages. Include organization units");
            
            // Include eager-loads the OrganizationUnits navigation in the same query, so it is
            // filled before GetStorage runs on each entity.
            var data = Context.ActualStorages.Include(p=>p.OrganizationUnits).ToList();
            if (!data.Any())
                return GenerateAResponse(404, "STORAGE_NOT_FOUND");

            return GenerateAResponse(data.Select(p => p.GetStorage()).ToList());
        }
        [HttpGet("defaultid")]
        [CustomAuthorize(RolePermissions.SettingsAcl)]
        public IActionResult GetDefaultStorageId()
        {
            Logger.Trace("Get default storage id");
            // Projecting to Id makes SingleOrDefault return 0 when no storage has the default
            // name, which is why the next check tests for 0; more than one match throws.
            var data = Context.ActualStorages.Where(p => p.Name == Resources.DefaultStorageName).Select(defStorage => defStorage.Id).SingleOrDefault();
            if (data == 0)
                return GenerateAResponse(404, "STORAGE_NOT_FOUND");
            return GenerateAResponse(data);
        }
        
        [HttpGet("default")]
        [CustomAuthorize(RolePermissions.SettingsAcl)]
        public IActionResult GetDefaultStorage()
        {
            Logger.Trace("Return default storage");
            // Uses the same Context.GetDefaultStorage helper that DeleteStorage uses to pick the
            // fallback storage.
            var storageNew = Context.GetDefaultStorage();
            return GenerateAResponse(storageNew.GetStorage());
        }
        [HttpGet("{id:int}")]
        [CustomAuthorize(RolePermissions.SettingsAcl)]
        public IActionResult GetStorageById(int id)
        {
            Logger.Trace("Id = {0}", id);
            // SingleOrDefault gives null when the id is absent, which becomes a 404, and throws if
            // several rows share the id.
            var storageNew = Context.ActualStorages.SingleOrDefault(p => p.Id == id);
            if (storageNew == null)
                return GenerateAResponse(404, "STORAGE_NOT_FOUND");
            return GenerateAResponse(storageNew.GetStorage());
        }

        [HttpGet("all/{agentId:int}")]
        [CustomAuthorize(RolePermissions.SettingsAcl, RolePermissions.AgentsAll)]
        public IActionResult GetStoragesIdByAgentId(int agentId)
        {

            // The read is untracked, and the Include chain loads the organization unit's storage
            // and the client's custom storage in one query; only clients with IsUsed true are
            // matched.
            var client = Context.Clients.AsNoTracking().Include(p => p.OrganizationUnit).ThenInclude(p => p.NewStorage).Include(p=>p.CustomNewStorage).SingleOrDefault(p => p.ID == agentId && p.IsUsed == true);
            if (client == null)
            {
                Logger.Error("Client not found: {0}", agentId);
                return GenerateAResponse(404, "AGENT_NOT_FOUND");
            }
            
            // CustomSettingsId falls back to -1 when no custom storage is assigned, e.g. unit
            // storage 3 and no custom storage gives NouId 3, CustomSettingsId -1.
            return GenerateAResponseSimpleType(new {NouId= client.OrganizationUnit.NewStorage.Id, CustomSettingsId = client.CustomNewStorage?.Id??-1});
        }

        [HttpGet("extended/{id:int}")]
        [CustomAuthorize(RolePermissions.SettingsAcl)]
        public IActionResult GetStorageWithDependenciesById(int id)
        {
            Logger.Trace("Id = {0}", id);
            var storageNew = Context.NewStorages.SingleOrDefault(p => p.Id == id);
            if (storageNew == null)
                return GenerateAResponse(404, "STORAGE_NOT_FOUND");
            return GenerateAResponse(storageNew.GetStorage());
        }

        [HttpGet("agent/{Guid}/{id:int}")]
        [CustomAuthorize(RolePermissions.SettingsAcl)]
        public IActionResult GetAgentStorageById(Guid guid, int id)
        {
            // The agent is resolved first, so an unknown guid gives AGENT_NOT_FOUND even when the
            // storage id is valid.
            var client = Context.FindClient(guid);
            if (client == null)
                return GenerateAResponse(404, "AGENT_NOT_FOUND");
            Logger.Trace("Id = {0}", id);
            // AsNoTracking: every change below is made on the converted Storage, and nothing in
            // this action calls SaveChanges.
            var storageNew = Context.ActualStorages.AsNoTracking().FirstOrDefault(p => p.Id == id);
            var storage = storageNew?.GetStorage();
            if (storage == null)
                return GenerateAResponse(404, "STORAGE_NOT_FOUND");

            if (ClientType.Desktop == client.ClientInfo.Type)
            {
                // All is true for an empty Acls list too, so a desktop client gets both Acls and
                // Aces nulled when there are no ACLs or none holds an ACE.
                if (storage.Acls.All(acl => acl.Aces == null || acl.Aces.Count == 0))
                {
                    storage.Acls = null;
                    storage.Aces = null;
                }
            }

            // Module identities are dropped either when the server is configured for the old
            // protocol or when the per-client UseNewSettingsProtocol setting below is not 1; both
            // must allow them.
            if (Framework.Server.Configuration.Current.UseOldSettingsProtocol == true)
            {
                storage.ModuleIdentities = null;
            }
            
            // A missing setting yields null, which also fails the check and removes
            // ModuleIdentities.
            var use = storage.GetSetting<int?>("UseNewSettingsProtocol", client.ClientInfo.Type);
            if (use != 1)
            {
                storage.ModuleIdentities = null;
            }

            // Runs before the client-type filter below, so settings stored with ClientType 0 get a
            // real client type before being kept or dropped.
            MarkLegacySettings(storage.Settings);

            if (ClientType.Desktop == client.ClientInfo.Type)
            {
                storage.SortAceByOrder(false);
            }

            // Keeps only settings meant for every client type or for this agent's type; settings
            // added after this line skip the filter.
            storage.Settings = storage.Settings.Where(k=>k.ClientType == (int)ClientType.All || k.ClientType == (int)client.ClientInfo.Type).ToList();

            storage.AddSetting("SettingsName",storageNew.Name,client.ClientInfo.Type);

            ModifyIpToUri(storage.Settings);
            ModifyLicense(storage.Settings, client.ClientInfo.Type);
            AddWebServerSettings();

            // EnableWebSocket is added as 0 only when the storage has no such setting, so a stored
            // value always wins.
            if (storage.Settings.All(p=>p.Key != Resources.EnableWebSocket))
            {
                storage.AddSetting<int?>(Resources.EnableWebSocket, 0, client.ClientInfo.Type);
            }
            // Both the current CA and the new CA are offered; each is added only if a PEM string
            // exists.
            AddCertificates(true);
            AddCertificates(false);

            EscapeDriveLetters(storage.Aces);

            // For ACEs keyed by a FileKey, the details are copied into a fresh FileKey whose name
            // is escaped; the Key is replaced only when escaping changed the name, and ace.Name is
            // escaped as well.
            void EscapeDriveLetters(IEnumerable<Ace> aces)
            {
                if (aces != null)
                    foreach (var ace in aces.Where(u=>u.Key is FileKey))
                    {
                        var newKey = new FileKey();
                        ace.DetailsWrapper.FillTo(newKey);

                        newKey.Name = EscapeDriveLetter(newKey.Name);
                        if (ace.DetailsWrapper.Name != newKey.Name)
                            ace.Key = newKey;
                        ace.Name = EscapeDriveLetter(ace.Name);
                    }
            }

            // Legacy rows with ClientType 0 become Defender when IsDlp is set, All when the key
            // starts with "Enterprise", and Desktop otherwise.
            void MarkLegacySettings(IEnumerable<Setting> settings)
            {
                //Set client type value for settings if legacy server
                foreach (var setting in settings.Where(p => p.ClientType == 0))
                {
                    setting.ClientType = setting.IsDlp ? (int)ClientType.Defender : setting.Key.StartsWith("Enterprise") ? (int)ClientType.All : (int)ClientType.Desktop;
                }
            }

            // Each setting whose key starts with Resources.ServerTarget has its value rebuilt by
            // ServerUriBuilder.Build using the configured host port.
            void ModifyIpToUri(IEnumerable<Setting> settings)
            {
                //convert all server settings into uri for new client
                var serverUriSettings = settings.Where(p => p.Key.StartsWith(Resources.ServerTarget));
                foreach (var setting in serverUriSettings)
                {
                    setting.Value = ServerUriBuilder.Build(setting.Value, Framework.Server.Configuration.Current.Host.Port);
                }
            }
            // Desktop, Defender and Syscmd each map to their own license key; any other client
            // type leaves the settings untouched.
            void ModifyLicense(List<Setting> settings, ClientType clientType)
            {
                string licenseKey;

                switch (clientType)
                {
                    case ClientType.Desktop:
                        licenseKey = Resources.SwLicense;
                        break;
                    case ClientType.Defender:
                        licenseKey = Resources.DlpLicense;
                        break;
                    case ClientType.Syscmd:
                        licenseKey = Resources.SysCmdLicense;
                        break;
                    default:
                        return;
                }
                
                // ToArray captures the matches before RemoveAll below; a deferred query evaluated
                // after the removal would find nothing, and First would throw.
                var licenses = settings.Where(p => p.Type == (int)SettingType.String && p.Key == licenseKey).ToArray();
                if (!licenses.Any())
                    return;

                var license = licenses.First().Value;

                // Every per-type license entry is removed and replaced by one generic License
                // setting carrying the first match's value and storage, flagged IsDlp only for
                // Defender.
                settings.RemoveAll(p=>p.Key == Resources.DlpLicense || p.Key == Resources.SwLicense || p.Key == Resources.SysCmdLicense);
                settings.Add(new Setting
                {
                    Key = Resources.License,
                    Type = (int)SettingType.String,
                    Value = license, 
                    IsDlp = clientType == ClientType.Defender,
                    ClientType = (int)clientType, 
                    Storage = licenses.First().Storage
                });
            }

            // Wraps a drive-letter path in markers, e.g. C:\Data becomes C:\#Data after Insert(3)
            // and then #C:\#Data after Insert(0).
            string EscapeDriveLetter(string path)
            {
                if (path == null)
                    return null;
                // Paths shorter than 4 characters, such as C:\ alone, are returned unchanged.
                if (path.Length < 4)
                    return path;
                // An already escaped path starts with #, so repeated calls do not escape it twice.
                if (path.StartsWith(@"#"))
                    return path;
                // Only paths with a colon at index 1 and a backslash at index 2 are escaped; UNC
                // paths such as \\srv\share pass through for UnescapeNetworkPaths.
                if (path[1] != ':' || path[2] != '\\')
                    return path;
                return path.Insert(3, @"#").Insert(0, @"#");
            }

            void AddCertificates(bool isCurrentCa)
            {
                var ca = CertificatesManager.GetCaAsPemString(isCurrentCa);
                if (!string.IsNullOrEmpty(ca))
                {
                    // The current CA is stored under Enterprise.Server.Cert and the other under
                    // Enterprise.Server.Cert.New, both for all client types.
                    storage.AddSetting($@"Enterprise.Server.Cert{(isCurrentCa ? string.Empty : ".New")}", ca, ClientType.All);
                }
            }

            void AddWebServerSettings()
            {
                storage.AddSetting<int?>("Enterprise.Client.Updates.Port", Framework.Server.Configuration.Current.UpdatesHost.Port, ClientType.All);
            }

            // Strips the two leading backslashes from each ACE whose details name starts with \\,
            // e.g. \\srv\share becomes srv\share, then sets Device to 5 and copies the stripped
            // name into ace.Name.
            void UnescapeNetworkPaths()
            {
                if (storage.Aces != null)
                    foreach (var ace in storage.Aces.Where(a => a.DetailsWrapper?.Name?.StartsWith(@"\\") ?? false))
                    {
                        var details = ace.DetailsWrapper;
                        details.Name = ace.DetailsWrapper.Name.Substring(2);
                        ace.DetailsWrapper = details;
                        ace.Device = 5;
                        ace.Name = ace.DetailsWrapper.Name;
                    }
            }

            // Desktop agents also receive the server's account policy values, each converted to an
            // int with Convert.ToInt32.
            if (client.ClientInfo.Type == ClientType.Desktop)
            {
                var pol = Framework.Server.Configuration.Current.AccountPolicy;
                storage.AddSetting<int?>("LoginUsingSoftControl",Convert.ToInt32(pol.OsAuthPolicy.LoginUsingSoftControl ), client.ClientInfo.Type);
                storage.AddSetting<int?>("Notify/ID/10", Convert.ToInt32( pol.OsAuthPolicy.LastLoginNotification), client.ClientInfo.Type);
                storage.AddSetting<int?>("TwoFactorAuth", Convert.ToInt32(pol.TwoFactorAuth), client.ClientInfo.Type);
                storage.AddSetting<int?>("MinPasswordLength", Convert.ToInt32(pol.MinPasswordLength), client.ClientInfo.Type);
            }

            storage.NeedSerializeSettings = false;

            // Runs after EscapeDriveLetters; the two touch disjoint paths, since escaping needs a
            // colon at index 1.
            UnescapeNetworkPaths();

            // The storage reaches the client as an XML string wrapped in StorageString.
            return GenerateAResponse(new StorageString {Storage=Xml<Storage>.ToString(storage)});
        }

        [HttpPost(@"")]
        [CustomAuthorize(RolePermissions.SettingsAdd)]
        public IActionResult CreateNewStorage()
        {
            // Buffering lets the body be read here and again later; the position is reset before
            // reading and again afterwards so later readers start at the beginning.
            Request.EnableBuffering();
            Request.Body.Position = 0;
            var json = new StreamReader(Request.Body).ReadToEndAsync().Result;

            // Object references are preserved in the JSON, and embedded type names are resolved
            // through ProgramTypesBinder.
            var storage = JsonConvert.DeserializeObject < Storage>(json,new JsonSerializerSettings 
            { PreserveReferencesHandling = PreserveReferencesHandling.Objects, TypeNameHandling = TypeNameHandling.Auto,ReferenceLoopHandling = ReferenceLoopHandling.Serialize, SerializationBinder = new ProgramTypesBinder()});
            Request.Body.Position = 0;
            
            // Names must be unique among ActualStorages; a clash returns 409 before anything is
            // written.
            if (Context.ActualStorages.Any(p => p.Name == storage.Name))
            {
                Logger.Trace("Settings already exist: name = {0}", storage.Name);
                return GenerateAResponse(409, "STORAGE_ALREADY_EXIST");
            }

            Logger.Trace("Create new settings: name = {0}", storage.Name);

            // A new storage starts with no organization units, and its server-local creation time
            // is both saved and logged.
            storage.OrganizationUnits = null;
            storage.Created = DateTime.Now;
            Context.NewStorages.Add(new NewStorage(storage));
            // Saving comes before logging, so a failed save throws before any SettingsCreated
            // event is recorded.
            Context.SaveChanges();

            secAccumulator.LogEvent(new SecurityEvent
            {
                OrganizationUnitId = null,
                Action = SecurityEventAction.SettingsCreated,
                SettingsName = storage.Name,
                SettingsCreationTime = storage.Created
            }, GetSecAccumData());

            return GenerateAResponse();
        }

        [HttpDelete("{id:int}")]
        [CustomAuthorize(RolePermissions.SettingsDelete)]
        public IActionResult DeleteStorage(int id)
        {
            Logger.Trace("Delete storage id ={0}", id);
            // The default storage is read up front; it is both protected from deletion and used as
            // the fallback for organization units.
            var defaultStorage = Context.GetDefaultStorage();
            var storageNew = Context.NewStorages.Include(s => s.OrganizationUnits).SingleOrDefault(p => p.Id == id);

            if (storageNew == null)
                return GenerateAResponse(404, "STORAGE_NOT_FOUND");
            // The null-conditional means that when no default storage exists, no id matches and
            // deletion proceeds.
            if (storageNew.Id == defaultStorage?.Id)
                return GenerateAResponse(400, "FORBIDDEN_ACTION");
            // Clients of a deleted custom storage fall back to their organization's storage; for a
            // regular storage, each organization unit is moved to the default storage.
            if (storageNew.IsCustom)
            {
                var clients = Context.Clients.Include(p => p.ClientInfo).Include(p => p.CustomNewStorage)
                    .Where(p => p.CustomNewStorage.Id == id && p.IsUsed == true);
                foreach (var client in clients)
                {
                    client.CustomNewStorage = null;
                    client.ClientInfo.StorageType = StorageType.Organization;
                }
            }
            else
            {
                if (storageNew.OrganizationUnits != null)
                    foreach (var orgUnit in storageNew.OrganizationUnits.ToList())
                    {
                        orgUnit.NewStorage = defaultStorage;
                    }
            }

            // The row is kept and only flagged unused; one SaveChanges commits this flag together
            // with the reassignments above.
            storageNew.IsUsed = false;
            Context.SaveChanges();

            secAccumulator.LogEvent(new SecurityEvent
            {
                OrganizationUnitId = null,
                Action = SecurityEventAction.SettingsDeleted,
                SettingsName = storageNew.Name,
            }, GetSecAccumData());

            return GenerateAResponse();
        }

        [HttpGet("orgunits/{id:int}")]
        [CustomAuthorize(RolePermissions.SettingsAcl)]
        public IActionResult GetOrgUnitsNamesByStorageId(int id)
        {
            var names = new List<string>();
            var storageNew = Context.NewStorages.Include(s => s.OrganizationUnits).SingleOrDefault(p => p.Id == id);
            if (storageNew == null)
                return GenerateAResponse(404, "STORAGE_NOT_FOUND", names);

            if (storageNew.OrganizationUnits == null)
                return GenerateAResponse(names);

            return GenerateAResponse(storageNew.OrganizationUnits.Select(p => p.Name).ToList());
        }

        [HttpPost(@"localsettings/{Guid}")]
        [CustomAuthorize(RolePermissions.AgentsSettingsUpdate)]
        public IActionResult PutLocalSettingsStatus(Guid guid)
        {
            Logger.Trace("Putting local settings status");

            var client = Context.FindClient(guid);
            if (client == null)
            {
                return GenerateAResponse(404, "AGENT_NOT_FOUND");
            }


            // Defender agents are refused before any state changes.
            if (client.ClientInfo.Type == ClientType.Defender)
            {
                return GenerateAResponse(403, "AGENT_TYPE_NOT_ALLOWED");
            }

            // A Pending state becomes Override; any other state is left as it is.
            if (client.ClientInfo.ApplyState == ApplyStates.Pending.ToString())
            {
                client.ClientInfo.ApplyState = ApplyStates.Override.ToString();
            }

            Context.SaveChanges();

            // Status is 1 only when the state is Applied, so a client that was Pending gets 0
            // after this call.
            var settingsAreApplied = client.ClientInfo.ApplyState == ApplyStates.Applied.ToString();

            return GenerateAResponse(new {Status = Convert.ToInt32(settingsAreApplied)});
        }

        [HttpPut("resubmit")]
        [CustomAuthorize(RolePermissions.AgentsSettingsResubmit)]
        public IActionResult PutStatusForResubmit([FromBody] int[] idList)
        {
            Logger.Trace(String.Format("Clients count = {0}", idList.Length));
            // An empty id list is answered with AGENT_NOT_FOUND; ids with no used client are
            // skipped without error.
            if (!idList.Any())
                return GenerateAResponse(404, "AGENT_NOT_FOUND");
            
            var clients = Context.Clients.Where(p => idList.Contains(p.ID) && p.IsUsed == true).Include(p => p.ClientInfo);

            foreach (var client in clients)
            {
                // Only desktop clients in Override move back to Applied, yet a SettingsResubmitted
                // event is logged for every matched client, before the single SaveChanges below.
                if (client.ClientInfo.Type == ClientType.Desktop)
                {
                    if (client.ClientInfo.ApplyState == ApplyStates.Override.ToString())
                        client.ClientInfo.ApplyState = ApplyStates.Applied.ToString();
                }

                secAccumulator.LogEvent(new SecurityEvent
                {
                    Action = SecurityEventAction.SettingsResubmitted,
                    OrganizationUnitId = null,
                    ClientName = client.Name
                }, GetSecAccumData());
            }

            Context.SaveChanges();
            return GenerateAResponse();
        }

        [HttpGet("groups")]
        [CustomAuthorize(RolePermissions.SettingsAcl)]
        public IActionResult GetGroups()
        {
            Logger.Trace("Getting all named groups ...");
            var groups = Context.Groups.ToList();

            Logger.Trace("Return groups count = " + groups.Count);
            return GenerateAResponse(groups);
        }

        [HttpGet("groups/{id:int}")]
        [CustomAuthorize(RolePermissions.SettingsAcl)]
        public IActionResult GetGroupById(int id)
        {
            var group = Context.Groups.SingleOrDefault(p => p.Id == id);
            if (group == null)
                return GenerateAResponse(404, "GROUP_NOT_FOUND");
            return GenerateAResponse(group);
        }

        [HttpPost("createnewgroup")]
        [CustomAuthorize(RolePermissions.SettingsAdd)]
        public IActionResult PostNewGroup([FromBody] Group group)
        {
            Logger.Trace("Create new named group: name = {0}", group.Name);
            // The request body is stored as given.
            Context.Groups.Add(group);
            Context.SaveChanges();
            Logger.Trace("New named group added successfully");
            return GenerateAResponse();
        }

        [HttpPut("updategroup")]
        [CustomAuthorize(RolePermissions.SettingsAdd)]
        public IActionResult PutGroup([FromBody] Group group)
        {
            Logger.Trace("Updating named group id = {0}", group.Id);

            var existingGroup = Context.Groups.SingleOrDefault(p => p.Id == group.Id);
            if (existingGroup == null)
                return GenerateAResponse(404, "GROUP_NOT_FOUND");


            // Only Data is copied from the request; other fields of the posted group are ignored.
            existingGroup.Data = group.Data;

            Context.SaveChanges();
            Logger.Trace("Named group updated successfully");
            return GenerateAResponse();
        }

        [HttpDelete("deletegroup/{id:int}")]
        [CustomAuthorize(RolePermissions.SettingsDelete)]
        public IActionResult DeleteGroup(int id)
        {
            var group = Context.Groups.SingleOrDefault(p => p.Id == id);
            if (group == null)
                return GenerateAResponse(404, "GROUP_NOT_FOUND");

            Logger.Trace("Delete named group: name = {0}", group.Name);
            Context.Groups.Remove(group);
            Context.SaveChanges();
            return GenerateAResponse();
        }

        [HttpGet(@"administratorsace")]
        [CustomAuthorize(RolePermissions.SettingsAcl)]
        public IActionResult GetAdministratorsAce()
        {
            Logger.Trace("Return administrators ace");
            // Returns null when there is no default storage or no ACE named Administrators;
            // duplicate names make SingleOrDefault throw.
            var ace = Context.ActualStorages.SingleOrDefault(p => p.Name == Resources.DefaultStorageName)?.GetStorage()?.Aces.SingleOrDefault(a => a.Name == "Administrators");
           
            return GenerateAResponse(ace);
        }

        /// <summary>
        /// Carries the XML-serialized storage returned by GetAgentStorageById.
        /// </summary>
        public class StorageString
        {
            public string Storage;
        }
    }
}
