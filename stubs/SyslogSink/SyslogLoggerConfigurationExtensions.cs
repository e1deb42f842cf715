// Stand-in for the syslog sink package the server calls (not served by the registry): the two
// configuration methods SyslogClientWrapper calls, adding a sink that sends each event as an
// RFC 5424 message over UDP, or over TCP (TLS unless SslProtocols.None) with octet counting.
using System;
using System.Net.Security;
using System.Security.Authentication;
using Serilog.Configuration;
using Serilog.Events;
using Serilog.Formatting;

namespace Serilog.Sinks.Syslog
{
    public static class SyslogLoggerConfigurationExtensions
    {
        public static LoggerConfiguration UdpSyslog(this LoggerSinkConfiguration config, string host, int port, string appName,
            SyslogFormat format, Facility facility, object batchConfig, string outputTemplate, LogEventLevel restrictedToMinimumLevel,
            string messageIdPropertyName, string sourceHost, Func<LogEventLevel, Severity> severityMapping, ITextFormatter formatter)
        {
            var messageFormatter = new Rfc5424Formatter(appName, facility, messageIdPropertyName, sourceHost, severityMapping, formatter);
            return config.Sink(new SyslogSink(messageFormatter, new UdpSyslogTransport(host, port)), restrictedToMinimumLevel);
        }

        public static LoggerConfiguration TcpSyslog(this LoggerSinkConfiguration config, string host, int port, string appName,
            FramingType framingType, SyslogFormat format, Facility facility, SslProtocols secureProtocols, object certProvider,
            RemoteCertificateValidationCallback certValidationCallback, string outputTemplate, LogEventLevel restrictedToMinimumLevel,
            string messageIdPropertyName, object batchConfig, string sourceHost, Func<LogEventLevel, Severity> severityMapping,
            ITextFormatter formatter)
        {
            var messageFormatter = new Rfc5424Formatter(appName, facility, messageIdPropertyName, sourceHost, severityMapping, formatter);
            return config.Sink(new SyslogSink(messageFormatter, new TcpSyslogTransport(host, port, secureProtocols, certValidationCallback)), restrictedToMinimumLevel);
        }
    }
}
