namespace ElvaLor.Enterprise.Framework.Updates
{
    /// <summary>
    /// State of a component's last update; stored as int in UpdatesInfo.Status.
    /// </summary>
    public enum ComponentUpdateStatus
    {
        Unknown = 0,
        Updated = 1,
        Failed = 2,
        Restart = 3,
        UpdatedSuccessfully = 4,
        UpdatedFailed = 5
    }
}
