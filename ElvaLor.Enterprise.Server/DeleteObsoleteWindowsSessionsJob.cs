/*
 * Deletes obsolete Windows sessions through a LogEntities call and logs how many were removed.
 */
using NLog;
using ElvaLor.Enterprise.Entities;

namespace ElvaLor.Enterprise.Server
{
    internal class DeleteObsoleteWindowsSessionsJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        public void Do()
        {
            Logger.Trace($"Begin deleting obsolete Windows sessions job...");
            int count;
            using (var context = new LogEntities(false))
            {
                // The returned count is used only for the log message.
                count = context.DeleteObsoleteWindowsSessions();
            }
            Logger.Trace($"Complete deleting {count} obsolete Windows sessions job");
        }
    }
}
