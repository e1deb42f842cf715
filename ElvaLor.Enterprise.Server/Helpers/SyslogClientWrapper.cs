/*
 * Sends events to a syslog server as RFC 5424 messages through Serilog, over TCP with TLS 1.2 and
 * octet-counting framing, or over UDP. The constructor builds the only Serilog logger, which all
 * three SendEvent overloads share. Each overload writes a message built by CreateSyslogMessage for
 * its event type. Construction and send failures go to the local NLog logger instead of being
 * thrown. Disposing the wrapper disposes the shared Serilog logger.
 */
using ElvaLor.Enterprise.Entities;

using NLog;

using ElvaLor.Enterprise.Server.Localization;
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Security.Authentication;

using Serilog;
using Serilog.Events;
using Serilog.Sinks.Syslog;

using LogLevel = NLog.LogLevel;

namespace ElvaLor.Enterprise.Server.Helpers
{
    public partial class SyslogClientWrapper : IDisposable
    {
        /// <summary>
        /// Local NLog logger for this class's own failures, separate from the syslog output.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Both sinks read the syslog MSGID from this property name, and ParseObject adds msgId
        /// under the same name, so the two uses must stay equal.
        /// </summary>
        private const string MsgIdPropertyName = "MsgID";
        /// <summary>
        /// Null when building the logger threw; the wrapper owns it and disposes it.
        /// </summary>
        private readonly Serilog.Core.Logger syslogLogger;

        public SyslogClientWrapper(string host, int port, SyslogProtocolType protocol)
        { 
            // Maps Serilog levels to syslog severities: Verbose and Debug both become Debug, and
            // Fatal becomes Critical. Any other level throws.
            Severity SeverityMapping(LogEventLevel level)
            {
                switch (level)
                {
                    case LogEventLevel.Verbose:
                        return Severity.Debug;
                    case LogEventLevel.Debug:
                        return Severity.Debug;
                    case LogEventLevel.Information:
                        return Severity.Informational;
                    case LogEventLevel.Warning:
                        return Severity.Warning;
                    case LogEventLevel.Error:
                        return Severity.Error;
                    case LogEventLevel.Fatal:
                        return Severity.Critical;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(level), level, null);
                }
            }

            try
            {
                var loggerConfiguration = new LoggerConfiguration();

                // Every protocol value other than TCP falls through to UDP.
                if (protocol == SyslogProtocolType.TCP)
                {
                    // Verbose is the minimum level, so every written event is forwarded and
                    // filtering is left to callers.
                    loggerConfiguration.WriteTo.TcpSyslog(host, port,
                        "SoftControl",
                        FramingType.OCTET_COUNTING,
                        SyslogFormat.RFC5424,
                        Facility.Local0,
                        SslProtocols.Tls12,
                        null,
                        null,
                        null,
                        LogEventLevel.Verbose,
                        MsgIdPropertyName,
                        null,
                        Dns.GetHostName(),
                        SeverityMapping,
                        null);
                }
                else
                {
                    // The UDP sink takes no framing or TLS arguments; app name, facility, host
                    // name and severity mapping match the TCP branch.
                    loggerConfiguration.WriteTo.UdpSyslog(host, port,
                        "SoftControl",
                        SyslogFormat.RFC5424,
                        Facility.Local0,
                        null,
                        null,
                        LogEventLevel.Verbose,
                        MsgIdPropertyName,
                        Dns.GetHostName(),
                        SeverityMapping,
                        null);
                }
                
                // If configuration throws, syslogLogger stays null. Every SendEvent overload checks for
                // that and logs a local error instead of sending.
                syslogLogger = loggerConfiguration.CreateLogger();
            }
            catch (Exception ex)
            {
                // The exception is logged but not rethrown, so the constructor still returns, with
                // syslogLogger left null.
                Logger.Error(ex, "Exception creating Syslog logger");
            }
        }

        /// <summary>
        /// Turns each public property with a non-null value into a scalar log property. For
        /// example, Name="x" and Id=null with msgId "42" yields Name and MsgID.
        /// </summary>
        private static IList<LogEventProperty> ParseObject(object obj, string msgId = null)
        {
            var result = new List<LogEventProperty>();
            var properties = obj.GetType().GetProperties();

            foreach (var prop in properties)
            {
                try
                {
                    var val = prop.GetValue(obj);
                    if (val != null)
                    {
                        // The value is wrapped as a scalar rather than destructured, so nested
                        // objects keep their own form.
                        result.Add(new LogEventProperty(prop.Name, new ScalarValue(val)));
                    }
                }
                catch
                {
                    //ignored
                }
            }
            if (msgId != null)
            { 
                result.Add(new LogEventProperty(MsgIdPropertyName, new ScalarValue(msgId)));
            }

            return result;
        }

        /// <summary>
        /// The three overloads differ only in the message builder they call and the text they log.
        /// </summary>
        public void SendEvent(Event evt)
        {
            if (syslogLogger == null)
            {
                Logger.Error("Error sending syslog events. sender == null");
                return;
            }
            try
            {
                syslogLogger.Write(CreateSyslogMessage(evt));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception sending Syslog Events");
            }
        }
        
        public void SendEvent(SecurityEvent evt)
        {
            if (syslogLogger == null)
            {
                Logger.Error("Error sending syslog secevents. sender == null");
                return;
            }
            try 
            {
                syslogLogger.Write(CreateSyslogMessage(evt));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception sending Syslog secEvents");
            }
        }
        
        public void SendEvent(EventLog evt)
        {
            if (syslogLogger == null)
            {
                Logger.Error("Error sending syslog winevents. sender == null");
                return;
            }
            try 
            { 
                syslogLogger.Write(CreateSyslogMessage(evt));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception sending Syslog winEvents");
            }
        }

        /// <summary>
        /// Because Dispose is implemented explicitly, callers must use a using statement or cast to
        /// IDisposable. The null check covers a failed constructor.
        /// </summary>
        void IDisposable.Dispose()
        {
            syslogLogger?.Dispose();
        }
    }
}
