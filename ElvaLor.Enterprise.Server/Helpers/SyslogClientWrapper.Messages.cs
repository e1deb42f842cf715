using ElvaLor.Enterprise.Entities;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;

using Serilog.Events;
using Serilog.Parsing;

namespace ElvaLor.Enterprise.Server.Helpers
{
    /// <summary>
    /// Builds the Serilog events that the sinks turn into RFC 5424 messages: the record's stored
    /// columns become the structured data, the message id becomes the MSGID, and the record's
    /// own occurrence time (with its recorded offset) becomes the timestamp.
    /// </summary>
    public partial class SyslogClientWrapper
    {
        private const string EventMsgId = "EVENT";
        private const string SecurityEventMsgId = "SECEVENT";
        private const string WinEventMsgId = "WINEVENT";

        private static readonly MessageTemplate EventTemplate =
            new MessageTemplateParser().Parse("Event {Disc:l} #{ID} (importance {Importance}) from client {ClientID}");

        private static readonly MessageTemplate SecurityEventTemplate =
            new MessageTemplateParser().Parse("Security event {Action} #{ID}");

        private static readonly MessageTemplate WinEventTemplate =
            new MessageTemplateParser().Parse("Windows event {EventID} #{ID} (level {LevelID}) from client {ClientID}");

        /// <summary>
        /// Importance 0 (trivial) is Information, 1 (high) Warning and 2 (critical) Fatal, which
        /// the severity mapping sends as syslog Critical.
        /// </summary>
        private LogEvent CreateSyslogMessage(Event evt)
        {
            LogEventLevel level;
            switch (evt.Importance)
            {
                case 1:
                    level = LogEventLevel.Warning;
                    break;
                case 2:
                    level = LogEventLevel.Fatal;
                    break;
                default:
                    level = LogEventLevel.Information;
                    break;
            }

            return new LogEvent(WithOffset(evt.OccurrenceTime, evt.TimeZoneFlag), level, null, EventTemplate,
                RecordFields(evt, EventMsgId));
        }

        /// <summary>
        /// Unauthorized requests and missing permissions are Warning, request errors Error, every
        /// other action Information.
        /// </summary>
        private LogEvent CreateSyslogMessage(SecurityEvent evt)
        {
            LogEventLevel level;
            switch (evt.Action)
            {
                case SecurityEventAction.UnauthorizedRequest:
                case SecurityEventAction.InsufficientPermissions:
                    level = LogEventLevel.Warning;
                    break;
                case SecurityEventAction.RequestError:
                    level = LogEventLevel.Error;
                    break;
                default:
                    level = LogEventLevel.Information;
                    break;
            }

            return new LogEvent(WithOffset(evt.OccurenceTime, evt.TimeZoneFlag), level, null, SecurityEventTemplate,
                RecordFields(evt, SecurityEventMsgId));
        }

        /// <summary>
        /// LevelID is the Windows event level: 1 Critical, 2 Error, 3 Warning, 4 Information,
        /// 5 Verbose; 0 (LogAlways) and unknown levels are Information.
        /// </summary>
        private LogEvent CreateSyslogMessage(EventLog evt)
        {
            LogEventLevel level;
            switch (evt.LevelID)
            {
                case 1:
                    level = LogEventLevel.Fatal;
                    break;
                case 2:
                    level = LogEventLevel.Error;
                    break;
                case 3:
                    level = LogEventLevel.Warning;
                    break;
                case 5:
                    level = LogEventLevel.Verbose;
                    break;
                default:
                    level = LogEventLevel.Information;
                    break;
            }

            return new LogEvent(WithOffset(evt.OccurrenceTime, evt.TimeZoneBias), level, null, WinEventTemplate,
                RecordFields(evt, WinEventMsgId));
        }

        /// <summary>
        /// The stored time is UTC whatever its Kind (as in the entities' time wrappers), shown at
        /// the record's offset in minutes. A missing offset, or one outside +-14 hours, leaves it
        /// in UTC.
        /// </summary>
        private static DateTimeOffset WithOffset(DateTime time, int? offsetMinutes)
        {
            var utc = new DateTimeOffset(DateTime.SpecifyKind(time, DateTimeKind.Utc));
            if (offsetMinutes == null || Math.Abs(offsetMinutes.Value) > 14 * 60)
            {
                return utc;
            }

            return utc.ToOffset(TimeSpan.FromMinutes(offsetMinutes.Value));
        }

        /// <summary>
        /// ParseObject's properties restricted to the record's stored scalar columns: computed
        /// [NotMapped] helpers (XML wrappers, which would report "now" for a missing time) and
        /// navigation properties are left out. The message id property is kept.
        /// </summary>
        private static IEnumerable<LogEventProperty> RecordFields(object record, string msgId)
        {
            var type = record.GetType();
            return ParseObject(record, msgId).Where(p =>
            {
                if (p.Name == MsgIdPropertyName)
                {
                    return true;
                }

                var prop = type.GetProperty(p.Name);
                return prop != null
                    && prop.GetCustomAttribute<NotMappedAttribute>() == null
                    && IsScalar(prop.PropertyType);
            }).ToList();
        }

        private static bool IsScalar(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan)
                || type == typeof(Guid);
        }
    }
}
