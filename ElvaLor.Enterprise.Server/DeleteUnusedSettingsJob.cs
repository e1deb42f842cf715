/*
 * Periodic cleanup on one LogEntities context: old saved-image tasks, unused storages or unused
 * clients, then account policy management. Client deletion is skipped in any run that deleted a
 * storage, so at most one of the two deletions happens per run. Changes are saved before account
 * policies are processed.
 */
using System.Diagnostics.CodeAnalysis;
using NLog;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Server.SecurityEventsLog;

namespace ElvaLor.Enterprise.Server
{
    /// <summary>
    /// Removes unused clients, Storages and Internal links
    /// </summary>
    internal class DeleteUnusedSettingsJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Injected accumulator for security events, held for the lifetime of the job.
        /// </summary>
        private readonly ISecurityEventsAccumulator securityEventsAccumulator;

        public DeleteUnusedSettingsJob(ISecurityEventsAccumulator securityEventsAccumulator)
        {
            this.securityEventsAccumulator = securityEventsAccumulator;
        }

        /// <summary>
        /// Removes unused clients, storages, internal links and client connection logs
        /// </summary>
        public void Do()
        {
            Logger.Trace($"Begin deleting unused settings and clients job...");
            using (var context = new LogEntities(false))
            {
                var savedImagesProcessor = new SavedImagesProcessor(context);
                savedImagesProcessor.CleanOldTasks();

                // When a storage was removed, client deletion waits for a later run.
                var isStorageDeleted = context.DeleteUnusedStorages();
                if (!isStorageDeleted)
                {
                    context.DeleteUnusedClients();
                }

                // Saving before the policy helper runs means it works on a context that already
                // has the deletions committed.
                context.SaveChanges();

                var accountPolicyHelper = new AccountPoliciesHelper(context);
                accountPolicyHelper.ManageAccountPolicies();
            }

            Logger.Trace($"Complete deleting unused settings and clients job");
        }
    }
}
