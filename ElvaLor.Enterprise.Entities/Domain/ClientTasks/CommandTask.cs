/*
 * A ClientTask that also carries a command string.
 */
namespace ElvaLor.Enterprise.Entities.Domain.ClientTasks
{
    public class CommandTask : ClientTask
    {
        public string Command { get; set; }
    }
}
