using ElvaLor.Enterprise.Entities.Localization;
using System;

namespace ElvaLor.Enterprise.Entities
{
    public class ClientConnectionControlRule : NotificationRule
    {
        public int ClientID { get; set; }
        public virtual Client Client { get; set; }
        public int Period { get; set; }

        /// <summary>
        /// Connection rules take no events; they check the client's last contact time directly.
        /// </summary>
        public virtual void Notify(Event evnt) { }

        //We need to notify about absence of connection
        //only if the connection has been established before.
        //Only in this way we will not be able to get notifications
        //about clients, that will never connected as licensed yet.
        public sealed override bool CacheNotEmpty()
        {
            var now = DateTime.Now;

            // Holds how far the client is past the configured period; negative means overdue.
            TimeSpan timeAfterOccurrencePlusPeriod = new TimeSpan();
            var heartBeat = Client.OrganizationUnit.NewStorage.GetStorage().GetSetting<int?>(Properties.Resources.Heartbeat, ClientType.Common);

            // Elapsed time since the client last reported.
            if (Client.ClientInfo.OccurrenceTime == null)
                return false;
            TimeSpan elapsedTimeFromLastOccurrence = (TimeSpan)(now - Client.ClientInfo.OccurrenceTime);
            double elapsedSeconds = elapsedTimeFromLastOccurrence.TotalSeconds;

            // Silence of at most two heartbeats counts as normal. When the heartbeat setting is
            // null, the comparison is false, so no notice is raised.
            var ocurrenceIsMoreThanTwiceHeartBeat = elapsedSeconds > (heartBeat * 2);
            if (ocurrenceIsMoreThanTwiceHeartBeat)
            {
                // Example: Period 600 and 700 seconds of silence gives -100 seconds, so the rule
                // fires.
                timeAfterOccurrencePlusPeriod = TimeSpan.FromSeconds(Period) - ((TimeSpan)(DateTime.Now - Client.ClientInfo.OccurrenceTime));
                return timeAfterOccurrencePlusPeriod.TotalSeconds < default(double);
            }

            return false;
        }

        /// <summary>
        /// There is no cache; the condition is evaluated again on every check.
        /// </summary>
        public override void ClearCache(LogEntities context) { }
        public override string BuildBody()
        {
            return Resources.ClientName + Client.Name + " " + Resources.ClientConnectionDescription + Period.ToString() + Resources.Seconds;
        }

        public override string GetCommonHeader()
        {
            return String.Empty;
        }
    }
}
