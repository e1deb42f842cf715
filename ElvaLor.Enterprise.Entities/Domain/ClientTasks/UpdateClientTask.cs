/*
 * A ClientTask with three nullable switches: UpdateModules, UpdateAVBD and RebootClients.
 */
using System;

namespace ElvaLor.Enterprise.Entities.Domain.ClientTasks
{
    public class UpdateClientTask : ClientTask
    {
        public Boolean? UpdateModules { get; set; }
        public Boolean? UpdateAVBD   { get; set; }
        public Boolean? RebootClients { get; set; }
    }
}
