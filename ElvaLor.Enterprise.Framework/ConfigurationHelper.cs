using System;
using System.IO;
using System.Reflection;

namespace ElvaLor.Enterprise.Framework
{
    /// <summary>
    /// Provides common component folders
    /// </summary>
    public sealed class ConfigurationHelper
    {
        /// <summary>
        /// Runs once, on first use of the class; every value here is fixed for the life of the
        /// process.
        /// </summary>
        static ConfigurationHelper()
        {
            // A Windows service or systemd service uses the machine-wide data folder, so all users
            // share it; an interactive run uses the per-user local folder.
            AppDataFolder = Path.Combine
                (
                Environment.GetFolderPath( ( (Microsoft.Extensions.Hosting.WindowsServices.WindowsServiceHelpers.IsWindowsService()) || (Microsoft.Extensions.Hosting.Systemd.SystemdHelpers.IsSystemdService()) ) 
                    ? Environment.SpecialFolder.CommonApplicationData
                    : Environment.SpecialFolder.LocalApplicationData )
                    , "ElvaLor"
                );

            // This is the location of the assembly holding this class, which may differ from the
            // entry executable.
            var pathToExe = Assembly.GetExecutingAssembly().Location;
            ComponentFolder = Path.GetDirectoryName(pathToExe);

            // GetDirectoryName can return null for a root or empty path; UpdateUtilFolder then
            // stays null.
            if (ComponentFolder != null)
            {
                UpdateUtilFolder = Path.Combine(ComponentFolder, "Tools", "Updates");
            }

            // determining program version
            ProductVersion = Assembly.GetExecutingAssembly().GetName().Version; 
        }

        /// <summary>
        /// Determines current application data folder. Providing all possible components with common storage for all their files
        /// </summary>
        /// <value>
        /// Current component folder
        /// </value>
        public static string AppDataFolder { get; private set; }

		/// <summary>
		/// Determines current component folder
		/// </summary>
		/// <value>
		/// Current component folder
		/// </value>
        public static string ComponentFolder { get; private set; }

        /// <summary>
        /// Determines update utility folder
        /// </summary>
	    public static string UpdateUtilFolder { get; private set; }

        /// <summary>
        /// Determines product version
        /// </summary>
	    public static Version ProductVersion { get; private set; }

        /// <summary>
        /// Generates full filepath in <see cref="ConfigurationHelper.AppDataFolder"/>. If filename is already full, only return the filename.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>Generated full filepath</returns>
        public static string GenerateFilePathInAppData(string filename)
        {
            // A path counts as full only if GetFullPath returns it unchanged; a relative name such
            // as "a.xml" becomes AppDataFolder\a.xml.
            return Path.GetFullPath(filename) != filename ? Path.Combine(AppDataFolder, filename) : filename;
        }

        /// <summary>
        /// Determines, whether specified filepath exists in application data folder or current directory
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>Filepath if found</returns>
        public static string GetFilePath(string filename)
        {
            // Relative names resolve against the current directory here.
            string fullFilename = Path.GetFullPath(filename);

            if (fullFilename == filename)
            {
                return filename;
            }

            // The data folder takes priority over the current directory.
            string appDataPath = Path.Combine( AppDataFolder, filename );
            if (File.Exists( appDataPath ))
                return appDataPath;

            if (File.Exists(fullFilename))
                return fullFilename;

            // If neither exists, the data-folder path is returned so that a new file is created
            // there.
            return appDataPath;
        }
    }
}
