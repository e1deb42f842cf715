/*
 * Starts msiexec for an MSI package and reports whether the process could be started. When no
 * command line is given it builds a default install command with verbose logging to the temp
 * folder. Failures are logged and turned into false.
 */
using System;
using System.Diagnostics;
using System.IO;

using NLog;

namespace ElvaLor.Enterprise.Framework
{
    public class InstallLauncher : IInstallLauncher
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///  Run specified MSI, using specified commands
        /// </summary>
        /// <param name="msiPath">Path to .msi file</param>
        /// <param name="commands">Command line infomation</param>
        /// <returns>True, if install was successful</returns>
        public bool Run( string msiPath, string commands )
        {
            try
            {
                // creating start information structure
                var startInfo = new ProcessStartInfo
                {
                    FileName = "msiexec",
                };
                
                if ( String.IsNullOrWhiteSpace(commands) )
                {
                    // use default command line
                    string logPath = string.Format("{0}{1}", Path.GetTempPath(), "update_installation_log.txt");
                    // Quotes are stripped from both paths so they cannot close the surrounding
                    // quotes, and a null msiPath becomes an empty quoted argument. logPath is
                    // built by plain concatenation because GetTempPath ends with a separator.
                    commands = string.Format( "-i \"{0}\" /l*vx \"{1}\"", (msiPath ?? string.Empty).Replace("\"", string.Empty), logPath.Replace("\"", string.Empty) );

                    Logger.Info("Launch installer with default command line: {0}", commands);
                }
                else
                {
                    Logger.Info("Launch installer with provided command line: {0}", commands);
                }
                
                startInfo.Arguments = commands;
                startInfo.WorkingDirectory = ConfigurationHelper.ComponentFolder;
                startInfo.UseShellExecute = false;

                var process = new Process();

                process.StartInfo = startInfo;

                // True only means msiexec started; the method does not wait for the installation
                // to finish.
                return process.Start();
            }
            catch(Exception ex)
            {
                Logger.Error(ex, "Failed to launch installer");
                return false;
            }
        }
    }
}
