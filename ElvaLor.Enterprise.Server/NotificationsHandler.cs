using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using ElvaLor.Enterprise.Entities;

namespace ElvaLor.Enterprise.Server
{
    /// <summary>
    /// Turns the notifications that are due into notices for the mail sender. For each one the rule
    /// builds its notice, the header goes to the console sessions that may see the notification
    /// (when it is shown in the console), the rule's cache is cleared and the send time moves on.
    /// All changes are made on the given context; the caller saves them.
    /// </summary>
    public class NotificationsHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly LogEntities _context;

        private List<Session> _sessions;
        private CascadeAccessHelper _accessHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationsHandler"/> class.
        /// </summary>
        /// <param name="context">The context the notifications were loaded from. Rules read their
        /// caches through navigation properties, so it should load lazily.</param>
        public NotificationsHandler(LogEntities context)
        {
            _context = context;
        }

        /// <summary>
        /// Handles the notifications that are ready to send (see <see cref="Notification.ReadyToSend"/>).
        /// An inactive notification gives no notice and its collected items are dropped. A notice
        /// with an empty body (a rule with nothing to report, such as the disk space rule) is not
        /// returned either, but its period is restarted like the others. A notification that fails
        /// is logged and skipped, so the others are still sent.
        /// </summary>
        /// <param name="notifications">The notifications that are due.</param>
        /// <returns>One notice for each notification that has something to send.</returns>
        public IEnumerable<Notice> HandleNotifications(IEnumerable<Notification> notifications)
        {
            var notices = new List<Notice>();

            foreach (var notification in notifications.ToList())
            {
                try
                {
                    if (!notification.IsActive)
                    {
                        Logger.Trace("Notification '{0}' is inactive, its cache is cleared", notification.Name);
                        notification.ClearCache(_context);
                        continue;
                    }

                    var notice = notification.BuildNotice(out var header);

                    notification.ClearCache(_context);
                    notification.UpdateTime();

                    if (String.IsNullOrWhiteSpace(notice.Body))
                    {
                        Logger.Trace("Notification '{0}' has nothing to report", notification.Name);
                        continue;
                    }

                    if (notification.ShowInConsole)
                    {
                        AddConsoleNotifications(notification, String.IsNullOrWhiteSpace(header) ? notice.Body : header);
                    }

                    notices.Add(notice);
                    Logger.Info("Notification '{0}' is ready to send to {1} contact(s)", notification.Name, notice.Contacts.Count());
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed to handle notification '{0}'", notification.Name);
                }
            }

            return notices;
        }

        /// <summary>
        /// Queues the message for every open console session whose account may view the
        /// notification; the console fetches and removes it over <c>GET api/notifications/headers/{Guid}</c>.
        /// </summary>
        private void AddConsoleNotifications(Notification notification, string message)
        {
            if (_sessions == null)
            {
                _sessions = _context.Sessions.ToList();
                _accessHelper = new CascadeAccessHelper(_context);
            }

            message = message.Trim();

            foreach (var session in _sessions)
            {
                var orgUnit = session.SessionAccount?.OrganizationUnit;
                if (orgUnit == null || !_accessHelper.CheckNotificationAccess(orgUnit.ID, notification).CanView)
                {
                    continue;
                }

                _context.ConsoleNotifications.Add(new ConsoleNotification
                {
                    Message = message,
                    Session = session
                });
            }
        }
    }
}
