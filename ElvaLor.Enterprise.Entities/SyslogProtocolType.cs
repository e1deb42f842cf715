/*
 * Syslog transport: UDP is 0, the default, and TCP is 1.
 */
namespace ElvaLor.Enterprise.Entities
{
    public enum SyslogProtocolType
    {
        UDP = 0,
        TCP
    }
}
