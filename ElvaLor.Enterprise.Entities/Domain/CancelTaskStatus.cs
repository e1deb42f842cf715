/*
 * Results of ClientTask.Cancel; Cancel itself never returns TaskNotFound.
 */
namespace ElvaLor.Enterprise.Entities.Domain
{
    public enum CancelTaskStatus
    {
        TaskCanceled = 0,
        TaskInProcess = 1,
        TaskAlreadyCompleted = 2,
        TaskWrongStatus = 3,
        TaskNotFound = 4
    }
}
