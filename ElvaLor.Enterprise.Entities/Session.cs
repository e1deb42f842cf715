/*
 * Defines two persistence shapes with no behaviour. A session keyed by Guid links an account, a
 * client IP, start and last-request times and its console notifications through virtual navigation
 * properties. An SMTP server record holds host, optional port, login, password, sender email and
 * an SSL flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations.Schema;
using ElvaLor.Enterprise.Cryptography;

namespace ElvaLor.Enterprise.Entities 
{
    public class Session
    {
        public Guid SessionId { get; set; }

        public virtual Account SessionAccount { get; set; }

        public string SessionIp { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime LastRequestTime { get; set; }

        public virtual ICollection<ConsoleNotification> ConsoleNotifications { get; set; }
    }

    public class SMTPServer
    {
        public int ID { get; set; }

        public string Server { get; set; }

        /// <summary>
        /// Nullable short, so a port can be absent and values above 32767 cannot be stored.
        /// </summary>
        public short? Port { get; set; }

        public string UserLogin { get; set; }

        public string UserPassword { get; set; }

        public string Email { get; set; }

        public bool UseSSL { get; set; }
    }
}
