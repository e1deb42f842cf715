/*
 * Immutable bundle of a report body, its theme and the contacts to send it to, built by
 * Notification.BuildNotice.
 */
using System.Collections.Generic;

namespace ElvaLor.Enterprise.Entities
{
    public class Notice
    {
        public IEnumerable<Contact> Contacts { get; private set; }
        public string Body { get; private set; }
        public string Theme { get; private set; }

        public Notice(string body, string theme, IEnumerable<Contact> contacts)
        {
            Contacts = contacts;
            Body = body;
            Theme = theme;
        }
    }
}
