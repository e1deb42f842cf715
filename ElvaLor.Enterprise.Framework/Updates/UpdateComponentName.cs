namespace ElvaLor.Enterprise.Framework.Updates
{
    /// <summary>
    /// Updatable components; stored as int in UpdatesInfo.ComponentName. SNS is the server itself.
    /// </summary>
    public enum UpdateComponentName
    {
        Server = 0,
        SNS = Server,
        UtilServer = 1,
        UtilWww = 2,
        AntiSpam = 3,
        BaseFull = 4,
        BaseDelta = 5,
        Modules = 6
    }
}
