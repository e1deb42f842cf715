/*
 * Sends mail synchronously through one SmtpClient that the constructor configures with host, port,
 * SSL flag and login; every SendMail call reuses it together with the fixed from address.
 */
using System.Net;
using System.Net.Mail;
using System.Text;

namespace ElvaLor.Enterprise.Framework
{
    public class MailSender : IMailSender
    {
        readonly SmtpClient smtp;

        readonly string from;

        public MailSender(string host, int port, string userLogin, string userPassword, bool useSSL, string from)
        {
            smtp = new SmtpClient(host, port)
            {
                EnableSsl = useSSL,
                Credentials = new NetworkCredential(userLogin, userPassword)
            };

            this.from = from;
        }

        public void SendMail(string to, string subject, string title, string body)
        {
            // The body is UTF-8 and title becomes the sender's display name; any SMTP failure from
            // Send reaches the caller.
            smtp.Send(new MailMessage
            {
                Subject = subject,
                Body = body,
                BodyEncoding = Encoding.UTF8,
                From = new MailAddress(from, title),
                To = { new MailAddress(to) }
            });
        }
    }
}
