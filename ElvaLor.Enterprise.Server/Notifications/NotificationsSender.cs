/*
 * Mails a notification text to each contact that has a mail address, retrying failed deliveries.
 * Send walks the contacts and skips any whose Mail is null. SendMail calls the injected
 * IMailSender, returns on the first success, and logs each failed attempt. If no mail sender was
 * supplied, each contact with an address only produces a warning.
 */
using System.Collections.Generic;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Server.Localization;
using System;
using NLog;

namespace ElvaLor.Enterprise.Server.Notifications
{
    internal class NotificationsSender
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IMailSender mailSender;

        public NotificationsSender(IMailSender mailSender)
        {
            this.mailSender = mailSender;
        }

        public void Send(IEnumerable<Contact> contacts, string body, string theme)
        {
            foreach (var contact in contacts)
                Send(contact, body, theme);
        }
        private void Send(Contact contact, string body, string theme)
        {
            if (contact.Mail != null)
                SendMail(contact.Mail, body, theme);
        }

        private void SendMail(string mail, string body, string theme)
        {
            if (mailSender == null)
            {
                Logger.Warn(Resources.SMTPServerSettingsMissing);
                return;
            }

            // The count runs from 3 down to 1, so there are at most three attempts with no delay
            // between them; after the last failure, one final error logs the address and body.
            for (var attempts = 3; attempts > 0; attempts--)
            {
                try
                {
                    mailSender.SendMail(mail, theme, Resources.EmailTitle, body);

                    Logger.Trace($"Email Notification to {mail} sent");
                    return;
                }
                catch (Exception e)
                {
                    Logger.Error(e, Resources.MailSendFail);
                }
            }

            Logger.Error(Resources.FinalFailSendMail, mail, body);
        }
    }
}
