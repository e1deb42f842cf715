/*
 * Decides whether every client of an organization unit has been silent longer than the configured
 * Period, and builds a one-line message naming the unit. CacheNotEmpty walks the unit's clients
 * and compares each one's time since its last occurrence with its heartbeat setting and with
 * Period. No cache is kept, so ClearCache does nothing.
 */
using ElvaLor.Enterprise.Entities.Localization;
using System;

namespace ElvaLor.Enterprise.Entities
{
    public class OrgUnitConnectionControlRule : NotificationRule
    {
        public int OrgUnitID { get; set; }
        public virtual OrganizationUnit OrgUnit { get; set; }
        public int Period { get; set; }

        public virtual void Notify(Event evnt) { }

        //in oerder to save times of notification if Organization unit has more then 1 client, time must be global 
        //for all logic almost like a ClientConnectionControlRule.cs but it would have to consider that case
        //every client must have connection respond more often then Organization-defined period specifies
        public sealed override bool CacheNotEmpty()
        {
            var now = DateTime.Now;

            TimeSpan timeAfterOccurrencePlusPeriod = new TimeSpan();

            var clientsCount = OrgUnit.Clients.Count;
            // An empty unit never triggers.
            if (clientsCount == 0)
                return false;
            var countOfClietnsWitError = 0;

            foreach (var client in OrgUnit.Clients)
            {                
                var heartBeat = client.OrganizationUnit.NewStorage.GetStorage().GetSetting<int?>(Properties.Resources.Heartbeat, ClientType.Common);

                // Clients that have never reported are skipped but still counted in clientsCount,
                // so one such client keeps the rule from firing.
                if (client.ClientInfo.OccurrenceTime == null)
                    continue;
                TimeSpan elapsedTimeFromLastOccurrence = (TimeSpan)(now - client.ClientInfo.OccurrenceTime);
                double elapsedSeconds = elapsedTimeFromLastOccurrence.TotalSeconds;

                // A client heard from within twice its heartbeat is not counted as failing, which
                // also makes the final equality fail.
                var ocurrenceIsMoreThanTwiceHeartBeat = elapsedSeconds > (heartBeat * 2);
                if (ocurrenceIsMoreThanTwiceHeartBeat)
                {
                    timeAfterOccurrencePlusPeriod = TimeSpan.FromSeconds(Period) - ((TimeSpan)(DateTime.Now - client.ClientInfo.OccurrenceTime));                    
                    // Any silent client still inside Period ends the check at once; with Period
                    // 600 and 400 seconds of silence, 200 seconds remain, so no notice.
                    if (timeAfterOccurrencePlusPeriod.TotalSeconds > default(double))
                        return false;
                    else
                        countOfClietnsWitError++;
                }
            }
            if (countOfClietnsWitError == clientsCount)
                return true;
            else 
                return false;
        }

        public override void ClearCache(LogEntities context) { }
        public override string BuildBody()
        {
            var orgUnitName ="";
            // The default unit's stored name is replaced by its localized name.
            if (OrgUnit.Name == "DEFAULT_ORGANIZATION_UNIT") orgUnitName = Localization.Resources.DEFAULT_ORGANIZATION_UNIT;
            else orgUnitName=OrgUnit.Name;
            return Resources.Organization + orgUnitName + " " + Resources.OrganizationConnectionDescription + Period.ToString() + Resources.Seconds;
        }

        public override string GetCommonHeader()
        {
            return String.Empty;
        }
    }
}
