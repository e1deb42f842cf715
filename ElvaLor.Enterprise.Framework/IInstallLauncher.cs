namespace ElvaLor.Enterprise.Framework
{
    /// <summary>
    /// Starts an installer package with its command line.
    /// </summary>
    public interface IInstallLauncher
    {
        bool Run(string msiPath, string commands);
    }
}
