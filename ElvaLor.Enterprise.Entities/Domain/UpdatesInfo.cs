using ElvaLor.Enterprise.Entities.Domain.Tasks;
using ElvaLor.Enterprise.Framework.Updates;
using System;
using System.Xml.Serialization;
using ElvaLor.Enterprise.Entities.Properties;
using System.ComponentModel.DataAnnotations.Schema;

namespace ElvaLor.Enterprise.Entities.Domain
{
    /// <summary>
    /// Represents information about installed updates software
    /// </summary>
    public class UpdatesInfo
    {
        public int Id { get; set; }
        /// <summary>
        /// Update status
        /// </summary>
        public ComponentUpdateStatus Status { get; set; }
        /// <summary>
        /// Name of update component
        /// </summary>
        public UpdateComponentName ComponentName { get; set; }
        /// <summary>
        /// Size in bytes of updates
        /// </summary>
        public int? UpdatesSize { get; set; }
        /// <summary>
        /// New version of updates software
        /// </summary>
        public string NewVersion { get; set; }
        /// <summary>
        /// Current version of updates. If no updates or errors sent "-1.-1." 
        /// </summary>
        public string CurrentVersion { get; set; }
        /// <summary>
        /// Last action message
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Time of last download/update or null if no
        /// </summary>
        public DateTime? LastUpdate { get; set; }
        /// <summary>
        /// Time client last time checks for new updates
        /// </summary>
        public DateTime? LastUpdateCheck { get; set; }

        /// <summary>
        /// Shallow copy: every property is copied as is, and any reference-type members are shared
        /// between the copies.
        /// </summary>
        public UpdatesInfo Clone()
        {
            return (UpdatesInfo)this.MemberwiseClone();
        }
    }
}
