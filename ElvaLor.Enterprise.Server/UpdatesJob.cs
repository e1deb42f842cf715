using System;
using NLog;
using ElvaLor.Enterprise.Framework.Updates;
using ElvaLor.Enterprise.Server.Updates;

namespace ElvaLor.Enterprise.Server
{
    /// <summary>
    /// Automatic update of one component: every run asks the updates manager to update the
    /// component as its configured mode says (see <see cref="IUpdatesManager.AutoUpdate"/>).
    /// </summary>
    public class UpdatesJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IUpdatesManager updatesManager;
        private readonly UpdateComponentName name;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatesJob"/> class.
        /// </summary>
        /// <param name="updatesManager">The updates manager.</param>
        /// <param name="name">The component this job updates.</param>
        public UpdatesJob(IUpdatesManager updatesManager, UpdateComponentName name)
        {
            this.updatesManager = updatesManager ?? throw new ArgumentNullException(nameof(updatesManager));
            this.name = name;
        }

        public void Do()
        {
            Logger.Trace("Begin auto update job for component {0}", name);

            // The run waits for the update to end, so the timed worker drops its next tick instead
            // of starting a second update of the same component.
            updatesManager.AutoUpdate(name).GetAwaiter().GetResult();

            Logger.Trace("Auto update job for component {0} completed", name);
        }
    }
}
