/*
 * Settings of one notification and the steps that drive it: ReadyToSend checks the send period and
 * the rule's cache, BuildNotice produces the body, header and recipients, ClearCache empties the
 * rule's cache, and UpdateTime records the send time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElvaLor.Enterprise.Entities
{
    public class Notification
    {
        public virtual ICollection<Contact> Contacts { get; set; } = new List<Contact>();
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public bool ShowInConsole { get; set; }
        public TimeSpan SendPeriod { get; set; }
        public DateTime LastSendTime { get; set; }
        public string Theme { get; set; }

        public virtual NotificationRule NotificationRule { get; set; }

        public virtual OrganizationUnit OrganizationUnit { get; set; }

        public bool ReadyToSend()
        {
            // Ready once SendPeriod has passed since LastSendTime and the rule has something to
            // report; with a one-hour period and a last send at 10:00, it is not ready before
            // 11:00, and the rule is not consulted until then.
            return DateTime.Now >= LastSendTime + SendPeriod && NotificationRule.CacheNotEmpty();
        }

        public Notice BuildNotice(out string commonHeader)
        {
            var body = NotificationRule.BuildBody();
            // This call runs after BuildBody, so a rule that caches its header returns the header
            // from this build.
            commonHeader = NotificationRule.GetCommonHeader();
            return new Notice(body, Theme, Contacts.ToList());
        }

        public void ClearCache(LogEntities context)
        {
            NotificationRule.ClearCache(context);
        }

        public void UpdateTime()
        {
            LastSendTime = DateTime.Now;
        }
    }
}
