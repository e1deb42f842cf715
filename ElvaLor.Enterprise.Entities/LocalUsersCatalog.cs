/*
 * Local user record with an optional client link, since ClientId may be null, and SID and name
 * strings capped by MaxLength at 96 or 64 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace ElvaLor.Enterprise.Entities
{
    public class LocalUsersCatalog
    {
        public long ID { get; set; }
        public int? ClientId { get; set; }
        public virtual Client Client { get; set; }

        [MaxLength(96)]
        public string ComputerSID { get; set; }

        [MaxLength(64)]
        public string SamAccountName { get; set; }

        [MaxLength(64)]
        public string UserDisplayName { get; set; }

        [MaxLength(96)]
        public string UserSID { get; set; }
    }
}
