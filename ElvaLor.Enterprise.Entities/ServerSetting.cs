/*
 * Stores server settings as key/value rows in the LogEntities context and reads them back as
 * strings. Each single-key operation runs under the helper's lock, and each write calls
 * SaveChanges at once. SyslogServerSettingsHelper builds typed syslog properties on top, parsing
 * stored strings and falling back to defaults when a key is missing or unparsable.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Microsoft.EntityFrameworkCore;

namespace ElvaLor.Enterprise.Entities 
{
    public class ServerSetting
    {
        public int ID { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class ServerSettingsHelper
    {
        /// <summary>
        /// Shared by every call on this helper; the lock below serializes access to it only within
        /// this instance.
        /// </summary>
        protected LogEntities Context;

        /// <summary>
        /// The lock is per helper instance, so two helpers over the same context do not block each
        /// other.
        /// </summary>
        protected object LockObj = new object();

        public ServerSettingsHelper(LogEntities context)
        {
            Context = context;
        }

        public bool ContainsSetting(string key)
        {
            lock (LockObj)
            {
                return Context.ServerSettings.Any(p => p.Key == key);
            }
        }

        public string GetServerSettingValue(string key)
        {
            lock (LockObj)
            {
                // SingleOrDefault returns null when the key is absent and throws if two rows share
                // the key.
                return Context.ServerSettings?.Where(p => p.Key == key).SingleOrDefault()?.Value;
            }
        }

        public void SetServerSettingValue(string key, string value)
        {
            lock (LockObj)
            {
                // Upsert: an existing row is updated in place, otherwise a new row is added; both
                // paths then save.
                var dbVal = Context.ServerSettings.Where(p => p.Key == key).SingleOrDefault();
                if (dbVal != null)
                {
                    dbVal.Value = value;
                }
                else
                {
                    Context.ServerSettings.Add(
                        new ServerSetting
                        {
                            Key=key,
                            Value=value
                        }
                    );
                }

                Context.SaveChanges();
            }
        }

        /// <summary>
        /// Each pair is written and saved separately, so a failure partway leaves the earlier keys
        /// already stored.
        /// </summary>
        public void SetSettings(Dictionary<string, string> settings)
        {
            foreach (string key in settings.Keys)
            {
                SetServerSettingValue(key, settings[key]);
            }
        }

        public Dictionary<string, string> GetSettings()
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            lock (LockObj)
            {
                // Dictionary.Add throws if two rows share a key.
                foreach (ServerSetting iSetting in Context.ServerSettings.ToList())
                {
                    map.Add(iSetting.Key, iSetting.Value);
                }
            }
            return map;
        }

        public void RemoveServerSetting(string key)
        {
            lock (LockObj)
            {
                // Every row with the key is removed, duplicates included; nothing is saved when
                // none match.
                var res = Context.ServerSettings.Where(p => p.Key == key);
                if(res.Any())
                {
                    Context.ServerSettings.RemoveRange(res);
                    Context.SaveChanges();
                }
            }
        }
    }

    public class SyslogServerSettingsHelper : ServerSettingsHelper
    {
        public SyslogServerSettingsHelper(LogEntities context) :base (context)
        { }

        public SyslogProtocolType SyslogProtocol
        {
            get
            {
                string value = GetServerSettingValue("SyslogProtocol");
                // Enum.TryParse fails on null, so a missing key gives UDP. It also accepts numeric
                // text such as "7", even when no member has that value.
                if (!Enum.TryParse(value, out SyslogProtocolType protocol))
                    return SyslogProtocolType.UDP;
                return protocol;
            }
            set
            {
                // Enum.GetName returns null for a value with no defined name; that null is stored,
                // and the getter then falls back to UDP.
                SetServerSettingValue("SyslogProtocol", Enum.GetName(typeof(SyslogProtocolType), value));
            }
        }

        public string SyslogHost
        {
            get
            {
                string value = GetServerSettingValue("SyslogHost");
                return value ?? "127.0.0.1";
            }
            set
            {
                SetServerSettingValue("SyslogHost", value);
            }
        }

        public int SyslogPort
        {
            get
            {
                string value = GetServerSettingValue("SyslogPort");
                if (!int.TryParse(value, out int port))
                    return 514;
                return port;
            }
            set
            {
                SetServerSettingValue("SyslogPort", value.ToString());
            }
        }
        public bool SyslogEventsEnabled
        {
            get
            {
                var setting = GetServerSettingValue("SyslogEventsEnabled");
                // Only the exact string "1" counts as enabled; "true" or "01" read as false.
                if (setting == null)
                    return false;
                if (setting.Equals("1"))
                    return true;
                return false;
            }
            set
            {
                // Flags are stored as "1" or "0" so the getters' exact comparison with "1"
                // round-trips.
                string val = (value == true) ? "1" : "0";
                SetServerSettingValue("SyslogEventsEnabled", val);
            }
        }
        public bool SyslogSecEventsEnabled
        {
            get
            {
                var setting = GetServerSettingValue("SyslogSecEventsEnabled");
                if (setting == null)
                    return false;
                if (setting.Equals("1"))
                    return true;
                return false;
            }
            set
            {
                string val = (value == true) ? "1" : "0";
                SetServerSettingValue("SyslogSecEventsEnabled", val);
            }
        }
        public bool SyslogWinEventsEnabled
        {
            get
            {
                var setting = GetServerSettingValue("SyslogWinEventsEnabled");
                if (setting == null)
                    return false;
                if (setting.Equals("1"))
                    return true;
                return false;
            }
            set
            {
                string val = (value == true) ? "1" : "0";
                SetServerSettingValue("SyslogWinEventsEnabled", val);
            }
        }
        public long EventLastID
        {
            get
            {
                var value = GetServerSettingValue("SyslogEventLastID");
                // -1 marks that no last ID has been stored or the stored text is not a valid long.
                if (!long.TryParse(value, out long res))
                    return -1;
                return res;
            }
            set
            {
                SetServerSettingValue("SyslogEventLastID", value.ToString());
            }
        }
        public long SecEventLastID
        {
            get
            {
                var value = GetServerSettingValue("SyslogSecEventLastID");
                if (!long.TryParse(value, out long res))
                    return -1;
                return res;
            }
            set
            {
                SetServerSettingValue("SyslogSecEventLastID", value.ToString());
            }
        }
        public long WinEventLastID
        {
            get
            {
                var value = GetServerSettingValue("SyslogWinEventLastID");
                if (!long.TryParse(value, out long res))
                    return -1;
                return res;
            }
            set
            {
                SetServerSettingValue("SyslogWinEventLastID", value.ToString());
            }
        }
    }
}
