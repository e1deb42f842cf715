/*
 * Processes pending notifications and mails the resulting notices through the single configured
 * SMTP server. Before that it counts rows in three rule cache tables and, while any count is at
 * least 1000, logs their sizes with throttling. The throttle counter is an instance field, so it
 * persists between Do calls only when the same job instance is reused. Handler changes are saved
 * even when no SMTP server is configured.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NLog;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Server.Notifications;

namespace ElvaLor.Enterprise.Server
{
    internal class NotificationsJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Counts runs since the last size report while the caches stay large; 0 means the next
        /// large-cache run reports immediately.
        /// </summary>
        private int reportCounter = 0;

        public void Do()
        {
            Logger.Trace("Begin notifications processing job");
            using (var context = new LogEntities(true))
            {
                var eventRuleCachesCount = context.EventRuleCaches.Count();
                var clientLicenseRuleCachesCount = context.ClientLicenseRuleCaches.Count();
                var securityEventRuleCachesCount = context.SecurityEventRuleCaches.Count();

                if (eventRuleCachesCount >= 1000
                     || clientLicenseRuleCachesCount >= 1000
                     || securityEventRuleCachesCount >= 1000)
                {
                    // Trace: counter 0 logs and becomes 1, the next fourteen runs raise it to 15,
                    // and the sixteenth run logs again, so a report is written every 15 runs.
                    if ((reportCounter % 15) == 0)
                    {
                        Logger.Info(
                        $"Process Notifications. EventRuleCaches size={eventRuleCachesCount}; SecurityEventRuleCaches size={securityEventRuleCachesCount}; ClientLicenseRuleCaches size={clientLicenseRuleCachesCount}");
                        reportCounter = 1;
                    }
                    else
                    {
                        reportCounter++;
                    }
                }
                else
                {
                    // Dropping below the threshold resets the counter, so a new overflow is
                    // reported on its first run.
                    reportCounter = 0;
                }

                // All notifications are loaded, then ReadyToSend filters them in memory.
                var notifications = (from n in context.Notifications.ToList()
                                     where n.ReadyToSend()
                                     select n);

                var handler = new NotificationsHandler(context);
                var notices = handler.HandleNotifications(notifications);

                // SingleOrDefault throws when more than one SMTP row exists; with none, no mail is
                // sent.
                var smtpServer = context.SMTPServers.SingleOrDefault();
                if (smtpServer is not null)
                {
                    // Port.Value throws if the port is null.
                    var sender = new NotificationsSender(new MailSender(smtpServer.Server, (int)smtpServer.Port.Value, smtpServer.UserLogin, smtpServer.UserPassword, smtpServer.UseSSL, smtpServer.Email));
                    foreach (var notice in notices)
                    {
                        sender.Send(notice.Contacts, notice.Body, notice.Theme);
                    }
                }

                context.SaveChanges();
            }

            Logger.Trace("Notifications processing job completed");
        }
    }
}
