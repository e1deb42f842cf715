/*
 * Codes for server message kinds; Unknown, zero, is the default value.
 */
namespace ElvaLor.Enterprise.Server.WcfWebSocket
{
    public enum ServerMessageType
    {
        Unknown = 0,
        QueryExProfileInfo = 1,
        QueryVideoDlp = 2
    }
}
