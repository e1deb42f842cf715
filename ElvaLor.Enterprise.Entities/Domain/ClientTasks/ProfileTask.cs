/*
 * A ClientTask with an optional OnlyClean switch that may be null.
 */
using System;

namespace ElvaLor.Enterprise.Entities.Domain.ClientTasks
{
    public class ProfileTask : ClientTask
    {
        public Boolean? OnlyClean { get; set; }
    }
}
