// Stand-in for the syslog sink package the server calls (not served by the registry): the
// enumerations its callers name, with the numbers RFC 5424 gives them.
namespace Serilog.Sinks.Syslog
{
    /// <summary>
    /// RFC 5424 severities.
    /// </summary>
    public enum Severity
    {
        Critical = 2,
        Error = 3,
        Warning = 4,
        Informational = 6,
        Debug = 7
    }

    /// <summary>
    /// RFC 5424 facilities.
    /// </summary>
    public enum Facility
    {
        Local0 = 16
    }

    /// <summary>
    /// How messages are delimited on a TCP stream (RFC 6587).
    /// </summary>
    public enum FramingType
    {
        OCTET_COUNTING
    }

    public enum SyslogFormat
    {
        RFC5424
    }
}
