// Stand-in for the syslog sink package the server calls (not served by the registry): writes a
// Serilog event as one RFC 5424 message.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Serilog.Events;
using Serilog.Formatting;

namespace Serilog.Sinks.Syslog
{
    internal class Rfc5424Formatter
    {
        /// <summary>
        /// SD-ID for the event's properties; 32473 is the enterprise number RFC 5612 reserves for
        /// documentation and examples.
        /// </summary>
        private const string StructuredDataId = "fields@32473";

        private readonly string appName;
        private readonly Facility facility;
        private readonly string messageIdPropertyName;
        private readonly string hostName;
        private readonly Func<LogEventLevel, Severity> severityMapping;
        private readonly ITextFormatter formatter;
        private readonly int processId = Environment.ProcessId;

        public Rfc5424Formatter(string appName, Facility facility, string messageIdPropertyName, string hostName,
            Func<LogEventLevel, Severity> severityMapping, ITextFormatter formatter)
        {
            this.appName = appName;
            this.facility = facility;
            this.messageIdPropertyName = messageIdPropertyName;
            this.hostName = hostName;
            this.severityMapping = severityMapping;
            this.formatter = formatter;
        }

        public string Format(LogEvent logEvent)
        {
            var severity = severityMapping != null ? severityMapping(logEvent.Level) : DefaultSeverity(logEvent.Level);
            int priority = (int)facility * 8 + (int)severity;

            string messageId = "-";
            if (messageIdPropertyName != null && logEvent.Properties.TryGetValue(messageIdPropertyName, out var id))
                messageId = Header(id is ScalarValue scalar ? scalar.Value?.ToString() : id.ToString(), 32);

            var data = logEvent.Properties.Where(p => p.Key != messageIdPropertyName).ToList();
            string structuredData = data.Count == 0 ? "-"
                : "[" + StructuredDataId + string.Concat(data.Select(p => $" {ParamName(p.Key)}=\"{ParamValue(p.Value)}\"")) + "]";

            string message;
            if (formatter != null)
            {
                using var writer = new StringWriter();
                formatter.Format(logEvent, writer);
                message = writer.ToString();
            }
            else
            {
                message = logEvent.RenderMessage();
            }

            return $"<{priority}>1 {logEvent.Timestamp:yyyy-MM-ddTHH:mm:ss.ffffffzzz} {Header(hostName, 255)} {Header(appName, 48)} {processId} {messageId} {structuredData} {message}";
        }

        private static Severity DefaultSeverity(LogEventLevel level)
        {
            switch (level)
            {
                case LogEventLevel.Fatal: return Severity.Critical;
                case LogEventLevel.Error: return Severity.Error;
                case LogEventLevel.Warning: return Severity.Warning;
                case LogEventLevel.Information: return Severity.Informational;
                default: return Severity.Debug;
            }
        }

        /// <summary>
        /// Header fields are printable US-ASCII without spaces, "-" when empty.
        /// </summary>
        private static string Header(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value))
                return "-";
            var text = new string(value.Where(c => c > 32 && c < 127).Take(maxLength).ToArray());
            return text.Length == 0 ? "-" : text;
        }

        private static string ParamName(string name)
        {
            var text = new string(name.Where(c => c > 32 && c < 127 && c != '=' && c != ']' && c != '"' && c != ' ').Take(32).ToArray());
            return text.Length == 0 ? "_" : text;
        }

        private static string ParamValue(LogEventPropertyValue value)
        {
            string text = value is ScalarValue scalar ? Convert.ToString(scalar.Value, System.Globalization.CultureInfo.InvariantCulture) : value.ToString();
            var sb = new StringBuilder();
            foreach (char c in text ?? string.Empty)
            {
                if (c == '"' || c == '\\' || c == ']')
                    sb.Append('\\');
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
