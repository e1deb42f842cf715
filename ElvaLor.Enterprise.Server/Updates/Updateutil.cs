/*
 * Runs the external upd.exe for one component and turns its report into an update result. Run
 * builds the command line from the component's URLs, action, flags and optional proxy, then runs
 * the tool on a separate task until it exits. ReadUpdatesResult then parses the JSON at the end of
 * the last line of Reports/checks.log. An exception becomes a Failed result that carries its
 * message, while a missing or empty report yields null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;
using ElvaLor.Enterprise.Entities.Domain;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Framework.Updates;
using ElvaLor.Enterprise.Server.Properties;

namespace ElvaLor.Enterprise.Server.Updates
{
    public class Updateutil : IUpdateUtil
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public async Task<UtilUpdateResult> Run(UpdateComponent component, UpdateUtilAction action, UpdateUtilFlags flags,  string proxyUrl,int proxyPort, string proxyUser, string proxyPass)
        {
            try
            {
                Logger.Info("Begin update of component {0}...", component.Name);
                
                // DestinationDir is combined with AppDataFolder, so a relative value lands under
                // the app data folder.
                string outDir = Path.Combine(ConfigurationHelper.AppDataFolder,component.DestinationDir);

                string url = component.Url;

                if (url.LastOrDefault() != '/')
                {
                    url += '/';
                }

                url = component.AdditionalUrls.Aggregate(url, (current, u) => $"{current};{u}{(u.LastOrDefault() != '/' ? "/" : "")}");

                string strAction = string.Empty;
                string check = string.Empty;
                string dump = string.Empty;


                // Any other action leaves the /action value empty.
                if (action == UpdateUtilAction.Update)
                {
                    strAction = "u";
                }

                if (action == UpdateUtilAction.Retranslate)
                {
                    strAction = "r";
                }

                if ((flags & UpdateUtilFlags.Check) == UpdateUtilFlags.Check)
                {
                    check = "/check";
                }

                // /dump is added only when the Dump flag is clear.
                if ((flags & UpdateUtilFlags.Dump) == 0)
                {
                    dump = "/dump";
                }

                StringBuilder arguments = new StringBuilder();
                arguments.AppendFormat("/component {0} /action {1} /destination {2} /urls {3}  {4} {5}", component.Name, strAction, outDir, url, dump, check);

                // secureArgs follows the command line up to, but not including, the password, and
                // only it is logged.
                var secureArgs = arguments.ToString();

                // The port is sent only together with a URL, and the user only when both user and
                // password are non-empty.
                if (!string.IsNullOrEmpty(proxyUrl))
                {
                    arguments.AppendFormat(" /proxyserver {0} /proxyport {1}", proxyUrl, proxyPort);
                    secureArgs = arguments.ToString();

                    if (!string.IsNullOrEmpty(proxyUser) && !string.IsNullOrEmpty(proxyPass))
                    {
                        arguments.AppendFormat(" /proxyuser {0}", proxyUser);
                        secureArgs = arguments.ToString();
                        arguments.AppendFormat(" /proxypass {0}", proxyPass);
                    }
                }

                string args = arguments.ToString();
                //в лог вывалим команду без пароля
                Logger.Info("Update util command line: {0}", secureArgs);
                

                var startInfo = new ProcessStartInfo();
                startInfo.FileName = Path.Combine(ConfigurationHelper.UpdateUtilFolder, "upd.exe");
                startInfo.WorkingDirectory = ConfigurationHelper.UpdateUtilFolder;
                startInfo.Arguments = args;
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.StandardOutputEncoding = Encoding.UTF8;

                // The process runs on its own task. Standard output is read to the end before
                // WaitForExit, so a full output pipe cannot stall the child. The exit code is only
                // logged; the result comes from the report file.
                var task = new Task(() =>
                {
                    var prc = new Process {StartInfo = startInfo};

                    prc.Start();

                    string res = prc.StandardOutput.ReadToEnd();

                    prc.WaitForExit(int.MaxValue);

                    Logger.Info("Component {0} retranslation exit code {1}.", component.Name, prc.ExitCode);
                    Logger.Trace("Retranslation output: \n {0}", res);
                    Logger.Info("Retranslation of component {0} finished", component.Name);
                });

                task.Start();
                await task;
                Logger.Info("Update util finished. Read results...");
                return await ReadUpdatesResult();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Update util error");

                // Any exception in Run lands here, including one thrown while parsing the report.
                return new UtilUpdateResult
                {
                    Component = component.Name,
                    CurrentVersion = Properties.Resources.NoVersionInfo,
                    Error = ex.Message,
                    NewVersion = Properties.Resources.NoVersionInfo,
                    Result = ComponentUpdateStatus.Failed,
                    UpdateSize = 0
                };
            }
        }

        private static async Task<UtilUpdateResult> ReadUpdatesResult()
        {
            // The report path is under the tool folder, not the component's destination, so the
            // last line belongs to the most recent run of any component.
            var filePath = Path.Combine(ConfigurationHelper.UpdateUtilFolder, "Reports", "checks.log");
            if (!File.Exists(filePath))
            {
                Logger.Error("No update results file. Failed to get updates info");
                return null;
            }

            var lastString = File.ReadLines(filePath).LastOrDefault();

            if (lastString == null)
            {
                Logger.Error("checks.log is empty. No updates info");
                return null;
            }

            // Text before the first '{' is dropped; with no '{', IndexOf gives -1 and Substring
            // throws, which Run turns into a Failed result.
            string jsonResult = lastString.Substring(lastString.IndexOf('{'));

            return await Task.Factory.StartNew(() => JsonConvert.DeserializeObject<UtilUpdateResult>(jsonResult));
        }
    }
}
