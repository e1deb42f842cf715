/*
 * A ClientTask naming a client state; the state starts as NotDefined (-1), not 0.
 */
namespace ElvaLor.Enterprise.Entities.Domain.ClientTasks
{
    public enum ClientState
    {
        NotDefined = -1,
        NormallState = 0,
        EmergencyState = 1
    }

    public class EmergencyModeTask : ClientTask
    {
        public ClientState ClientState { get; set; } = ClientState.NotDefined;
    }
}
