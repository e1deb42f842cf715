/*
 * A ClientTask whose hashes are kept in one string.
 */
namespace ElvaLor.Enterprise.Entities.Domain.ClientTasks
{
    public class ProfileInfoTask : ClientTask
    {
        public string Hashes { get; set; }
    }
}
