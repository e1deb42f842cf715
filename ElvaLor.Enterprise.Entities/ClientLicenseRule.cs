/*
 * Collects clients whose license is close to expiry and turns them into a report. Notify adds a
 * cache row when the given days value is within DaysBeforeExpiration. BuildBody re-checks each
 * cached client against its current ClientInfo, drops unused and duplicate clients, and keeps the
 * header it built so GetCommonHeader can return it afterwards. ClearCache removes the cached rows
 * through the supplied context.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElvaLor.Enterprise.Entities
{
    public class ClientLicenseRule : NotificationRule
    {
        private string _commonHeader;

        public virtual ICollection<ClientLicenseRuleCache> ClientLicenseRuleCaches { get; set; } =
            new List<ClientLicenseRuleCache>();

        public int? DaysBeforeExpiration { get; set; }

        public void Notify(Client client, string daysBeforeExpiration)
        {
            // DaysBeforeExpiration.Value throws when the threshold is unset, so the rule needs it
            // configured before Notify runs.
            if (NeedNotify(daysBeforeExpiration, DaysBeforeExpiration.Value))
                ClientLicenseRuleCaches.Add(new ClientLicenseRuleCache
                {
                    Client = client,
                    ClientLicenseRule = this
                });
        }

        public sealed override bool CacheNotEmpty()
        {
            return ClientLicenseRuleCaches.Any();
        }

        public override void ClearCache(LogEntities context)
        {
            foreach (var cache in ClientLicenseRuleCaches.ToList())
                context.ClientLicenseRuleCaches.Remove(cache);
        }

        public override string BuildBody()
        {
            // The filter uses each client's current DaysBeforeExpiration, not the value passed to
            // Notify, so a client whose value has moved out of range since then is left out.
            var clients = ClientLicenseRuleCaches.Select(p => p.Client)
                .Distinct()
                .Where(c => c.IsUsed)
                .Where(p => NeedNotify(p.ClientInfo.DaysBeforeExpiration, DaysBeforeExpiration.Value)).ToList();
            _commonHeader = BuildCommonHeader(clients.Count);
            var result = _commonHeader;
            foreach (var client in clients)
            {
                var daysBeforeExpiration = Localization.Resources.ResourceManager.GetString(client.ClientInfo.DaysBeforeExpiration) ?? client.ClientInfo.DaysBeforeExpiration;
                result +=
                    Localization.Resources.ClientName + ": " + client.Name + Environment.NewLine +
                    Localization.Resources.DaysBeforeExpiration + ": " + daysBeforeExpiration + Environment.NewLine + Environment.NewLine;
            }

            return result;
        }

        public override string GetCommonHeader()
        {
            if (_commonHeader == null)
                return String.Empty;
            return _commonHeader;
        }

        protected static bool NeedNotify(string daysBeforeExpiration, int barrierDays)
        {
            // With barrierDays 7, "LICENSE_EXPIRED" gives 0 and is reported, "5" is reported, "10"
            // is not, and an unparsable string gives -1, which is never reported.
            var days = GetDaysBeforeExpiration(daysBeforeExpiration);
            var notEmpty = days >= 0;
            var rightNow = days <= barrierDays;
            return notEmpty && rightNow;
        }

        private static int GetDaysBeforeExpiration(string daysBeforeExpiration)
        {
            try
            {
                return Equals("LICENSE_EXPIRED", daysBeforeExpiration) ? 0 : int.Parse(daysBeforeExpiration);
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
