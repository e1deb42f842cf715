/*
 * Four string fields naming a local user and its computer.
 */
namespace ElvaLor.Enterprise.Entities.DTO
{
    public class LocalUsersDTO
    {
        public string ComputerSID;
        public string SamAccountName;
        public string UserDisplayName;
        public string UserSID;
    }
}
