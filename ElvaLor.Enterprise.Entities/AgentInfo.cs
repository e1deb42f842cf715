/*
 * Plain settable record describing one agent: its client type, identity, DNS name and IP, product
 * version, licence days left as text, machine id, and which settings it has and whether they are
 * applied.
 */
using System;
using ElvaLor.Enterprise.Framework;
namespace ElvaLor.Enterprise.Entities
{
    public class AgentInfo
    {
        public ClientType Type { get; set; }
        public Guid Guid { get; set; }
        public string AgentName { get; set; }
        public string FullDNS { get; set; }
        public string ClientIP { get; set; }
        public string ProductVersion { get; set; }
        public string DaysBeforeExpiration { get; set; }
        public string MachineGuid { get; set; }
        public ApplyStates SettingsState { get; set; }
        public int SettingsID { get; set; }
    }
}
