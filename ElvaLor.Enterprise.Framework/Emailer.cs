/*
 * Sends one plain mail asynchronously: the message and an SmtpClient are built per call, and the
 * caller learns the outcome only through onCompletion.
 */
using System.Net;
using System.Net.Mail;
using System.Text;

namespace ElvaLor.Enterprise.Framework
{
    public static class Emailer
    {
        public static void Send( string to, string subject, string body, string from, string title, string server, string passwd, Encoding enc, bool ssl, SendCompletedEventHandler onCompletion )
        {
            MailMessage m = new MailMessage();
            m.Subject = subject;
            m.Body = body;
            m.BodyEncoding = enc;
            m.From = new MailAddress( from, title );
            m.To.Add( new MailAddress( to ) );

            // The from address doubles as the SMTP login, paired with passwd.
            var sc = new SmtpClient
            {
                Host = server,
                EnableSsl = ssl,
                Credentials = new NetworkCredential( @from, passwd )
            };

            sc.SendCompleted += onCompletion;
            // Returns before delivery; send errors reach the handler through its event args.
            sc.SendAsync( m, null );
        }
    }
}
