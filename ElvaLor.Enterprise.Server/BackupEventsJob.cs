/*
 * Backs up new rows of the Events and SecurityEvents log tables to XML files, each under its own
 * backup policy from the shared server configuration. For each policy the job skips the run when
 * backup is off, already done today, or not yet due. Otherwise it loads every row whose ID is
 * above the policy's LastEventID, writes them to one file and advances LastEventID. The policy
 * changes are saved under Configuration.LockObj, because other code also writes to
 * Configuration.Current. Do runs both backups in sequence, each guarded on its own.
 */
using NLog;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ElvaLor.Enterprise.Server
{
    class BackupEventsJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Runs at most once per calendar day, and the policy is only changed after the XML file is
        /// written, so an exception while saving leaves LastEventID as it was and the same rows are
        /// tried again on a later run.
        /// </summary>
        public void BackupSecurityEvents()
        {
            var conf = Framework.Server.Configuration.Current;
            var policy = conf.BackupSecurityEventsPolicy;
            if (!policy.BackupTurnedOn)
            {
                return;
            }

            var now = System.DateTime.Now;

            // Subtracting TimeOfDay truncates both values to midnight, so this compares calendar
            // dates only.
            if (policy.LastBackupTime - policy.LastBackupTime.TimeOfDay >= now - now.TimeOfDay) // already backed up today
            {
                return;
            }

            // The due moment is the date of the last backup plus the span from DateTime's default
            // (year 1) to BackupTime, plus the period. For example, a last backup at 23:00 on day
            // 10, a BackupTime of 02:00 on the default date and a 1-day period give day 11 at
            // 02:00, so a run at 01:00 on day 11 returns here and a run at 03:00 goes on.
            if (policy.LastBackupTime - policy.LastBackupTime.TimeOfDay + (policy.BackupTime - default(System.DateTime)) +
                System.TimeSpan.FromDays(policy.BackupPeriodDays) > now) //not time for next loop yet
            {
                return;
            }

            List<SecurityEvent> items;
            using (var context = new LogEntities(false))
            {
                // Only rows added since the last successful backup are selected, because
                // LastEventID holds the highest ID already written.
                items = context.SecurityEvents.Where(p => p.ID > policy.LastEventID).ToList();
            }

            if (items.Count == 0)
            {
                Logger.Info("No Security Events to backup");
                // An empty run still records the backup time, so the day counts as done and the
                // next attempt waits a full period.
                lock (Framework.Server.Configuration.LockObj)
                {
                    policy.LastBackupTime = System.DateTime.Now;
                    Framework.Server.Configuration.Current.Save();
                }

                return;
            }

            var maxId = items.Max(p => p.ID);
            var minId = items.Min(p => p.ID);
            // For example, IDs 101 through 250 give a name of the day in dd-MM-yy followed by
            // "_SecurityEvents101-250.xml", so files from different runs do not share a name.
            string fpath = now.ToString("dd-MM-yy") + "_SecurityEvents" + minId + "-" + maxId + ".xml";

            fpath = Path.Combine(policy.BackupPath, fpath);

            Xml<List<SecurityEvent>>.Save(fpath, items);

            Logger.Info("SecurityEvents were backed up to file: " + fpath);

            lock (Framework.Server.Configuration.LockObj)
            {
                policy.LastEventID = maxId;
                policy.LastBackupTime = System.DateTime.Now;
                Framework.Server.Configuration.Current.Save();
            }
        }

        /// <summary>
        /// Same flow as BackupSecurityEvents, applied to the Events table and BackupEventsPolicy,
        /// with its own LastEventID and LastBackupTime.
        /// </summary>
        public void BackupEvents()
        {
            var conf = Framework.Server.Configuration.Current;
            var policy = conf.BackupEventsPolicy;
            if (!policy.BackupTurnedOn)
            {
                return;
            }

            var now = System.DateTime.Now;

            if (policy.LastBackupTime - policy.LastBackupTime.TimeOfDay >= now - now.TimeOfDay) // already backed up today
            {
                return;
            }

            if (policy.LastBackupTime - policy.LastBackupTime.TimeOfDay + (policy.BackupTime - default(System.DateTime)) +
                System.TimeSpan.FromDays(policy.BackupPeriodDays) > now) //not time for next loop yet
            {
                return;
            }

            List<Event> items;
            using (var context = new LogEntities(false))
            {
                items = context.Events.Where(p => p.ID > policy.LastEventID).ToList();
            }

            if (items.Count == 0)
            {
                Logger.Info("No Events to backup");
                lock (Framework.Server.Configuration.LockObj)
                {
                    policy.LastBackupTime = System.DateTime.Now;
                    Framework.Server.Configuration.Current.Save();
                }

                return;
            }

            var maxId = items.Max(p => p.ID);
            var minId = items.Min(p => p.ID);
            string fpath = now.ToString("dd-MM-yy") + "_Events" + minId + "-" + maxId + ".xml";

            fpath = Path.Combine(policy.BackupPath, fpath);

            Xml<List<Event>>.Save(fpath, items);

            Logger.Info("Events were backed up to file: " + fpath);

            lock (Framework.Server.Configuration.LockObj)
            {
                policy.LastEventID = maxId;
                policy.LastBackupTime = System.DateTime.Now;
                Framework.Server.Configuration.Current.Save();
            }
        }

        /// <summary>
        /// Each backup has its own try block, so a failure in the Events backup is logged and the
        /// SecurityEvents backup still runs.
        /// </summary>
        public void Do()
        {
            Logger.Trace("Begin BackupEvents job");

            try
            {
                BackupEvents();
            }
            catch (System.Exception e)
            {
                Logger.Error(e, "BackupEvents Exception");
            }

            try
            {
                BackupSecurityEvents();
            }
            catch (System.Exception e)
            {
                Logger.Error(e, "BackupSecurityEvents Exception");
            }


            Logger.Trace("BackupEvents job completed");
        }
    }
}
