/*
 * Integer codes for client message kinds; Unknown, zero, is the default.
 */
namespace ElvaLor.Enterprise.Server.WcfWebSocket
{
    public enum ClientMessageType : int
    {
        Unknown = 0,
        SendGuid = 1,
        SetBuffer = 2,
        AppendBuffer = 3,
    }
}
