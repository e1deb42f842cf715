/*
 * Serves update files from each configured component's destination folder under the application
 * data directory, and exposes authorized endpoints that hand checking, downloading, installing,
 * history and settings reads to the injected updates manager. File requests map the component name
 * to its entry in the current configuration's UpdatesConfig.Components, join up to ten route
 * segments into a path, and refuse any path that resolves outside that component's folder. A
 * settings change replaces the matching component entry in the shared configuration, saves it
 * under the configuration lock, then calls the reschedule callback. SplitFileInParts cuts one file
 * into numbered .part files of at most 170,000,000 bytes in the component's destination folder.
 */
#pragma warning disable 1591

using Microsoft.AspNetCore.Mvc;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Framework.Updates;
using ElvaLor.Enterprise.Server.Updates;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Entities.Domain;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    [Route("api/updates")]
    public class UpdatesController : BaseController
    {
        /// <summary>
        /// Used by the info, request, semaphore, download, install, history and settings-read
        /// endpoints; file serving, splitting and settings writes go to the configuration directly.
        /// </summary>
        private readonly IUpdatesManager updatesManager;

        /// <summary>
        /// Called after settings are saved; it may be null, which is why PutSettings invokes it
        /// with the null-conditional operator.
        /// </summary>
        private readonly Action onRescheduleUpdates;

        public UpdatesController(IUpdatesManager updatesManager, Action onRescheduleUpdates)
        {
            this.updatesManager = updatesManager;
            this.onRescheduleUpdates = onRescheduleUpdates;
            Logger.Debug("Updates manager is {0}", this.updatesManager == null ? "null" : "not null");
        }

        /// <summary>
        /// Same handler as GetFile without the SFC prefix, so api/updates/{component}/... and
        /// api/updates/SFC/{component}/... resolve to the same file.
        /// </summary>
        [HttpGet("{component}/{filepath1}/{filepath2?}/{filepath3?}/{filepath4?}/{filepath5?}/{filepath6?}/{filepath7?}/{filepath8?}/{filepath9?}/{filepath10?}")]
        public IActionResult GetFileSfc(string component, string filepath1, string filepath2 = "", string filepath3 = "", string filepath4 = "", string filepath5 = "", string filepath6 = "", string filepath7 = "", string filepath8 = "", string filepath9 = "", string filepath10 = "")
        {
            return GetFile(component, filepath1, filepath2, filepath3, filepath4, filepath5, filepath6, filepath7, filepath8, filepath9, filepath10);
        }

        [HttpGet("SFC/{component}/{filepath1}/{filepath2?}/{filepath3?}/{filepath4?}/{filepath5?}/{filepath6?}/{filepath7?}/{filepath8?}/{filepath9?}/{filepath10?}")]
        public IActionResult GetFile(string component, string filepath1, string filepath2 = "", string filepath3 = "", string filepath4 = "", string filepath5 = "", string filepath6 = "", string filepath7 = "", string filepath8 = "", string filepath9 = "", string filepath10 = "")
        {
            try
            {
                // Unused trailing segments keep their empty defaults, which Path.Combine skips, so
                // segments "win" and "setup.exe" yield win/setup.exe with the platform separator.
                var parts = new[] { filepath1, filepath2, filepath3, filepath4, filepath5, filepath6, filepath7, filepath8, filepath9, filepath10 };
                var filePath = Path.Combine(parts);

                Logger.Trace("Update file requsted: {0}", filePath);

                UpdateComponentName componentName;
                // Case-insensitive match against the enum, so an unknown name returns 400 before
                // any disk access; a numeric string also parses and then only matches a configured
                // component with that value.
                if (!Enum.TryParse(component, true, out componentName))
                {
                    string errmsg = $"Wrong component name: {component}";
                    Logger.Error(errmsg);
                    return GenerateAResponse(400, errmsg);
                }

                // SingleOrDefault throws if two configured entries share the name, and the catch
                // below turns that into a 500.
                var uc = ElvaLor.Enterprise.Framework.Server.Configuration.Current.UpdatesConfig.Components.SingleOrDefault(p => p.Name == componentName);
                if (uc == null)
                {
                    string errmsg = "Component not found: " + component;
                    Logger.Error(errmsg);
                    return GenerateAResponse(404, errmsg);
                }

                var path = ConfigurationHelper.GenerateFilePathInAppData(Path.Combine(uc.DestinationDir, filePath));
                var baseDir = ConfigurationHelper.GenerateFilePathInAppData(uc.DestinationDir);

                // Containment is checked before existence: a ".." segment, or a rooted segment
                // that makes Path.Combine drop everything before it, resolves outside baseDir and
                // gets the same 404 as a missing file.
                if (!IsInsideFolder(baseDir, path) || !System.IO.File.Exists(path))
                {
                    string errmsg = "File not found: " + filePath;
                    Logger.Error(errmsg);
                    return GenerateAResponse(404, errmsg);
                }
                // Not disposed here; FileStreamResult takes the stream and closes it after writing
                // the response.
                var result = System.IO.File.OpenRead(path);

                Logger.Trace(string.Format("Return update file {0}, size = {1}", Path.GetFileName(filePath), result.Length));

                return new FileStreamResult(result, "application/octet-stream") { FileDownloadName = Path.GetFileName(filePath) };
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to give updates for client");
                return GenerateAResponse(500, "Failed to give updates for client");
            }
        }

        [HttpGet("ActualInfo")]
        [CustomAuthorize(RolePermissions.ViewUpdates)]
        public IActionResult GetUpdatesInfo()
        {
            Logger.Trace("Updates info requested");
            var ans = updatesManager.GetAvailableUpdatesInfo();
            // Reuses the sequence when it is already an array, otherwise materializes it once so
            // counting and responding do not enumerate it twice.
            var result = ans as UpdatesInfo[] ?? ans.ToArray();
            Logger.Debug("updates info size: {0}", result.Count());

            return GenerateAResponse("Actual updates info", result);
        }

        [HttpGet("RequestUpdate/{component}")]
        [CustomAuthorize(RolePermissions.CheckUpdates)]
        public async Task<IActionResult> RequestUpdate(UpdateComponentName component)
        {
            var ans = await updatesManager.CheckComponentUpdates(component);

            // The manager's boolean is both the status selector and the payload: false maps to
            // 404.
            return ans ? GenerateAResponse("Updates requested", ans) : GenerateAResponse(404, "Component not found", ans);
        }

        [HttpGet("SemaphoreStatus")]
        [CustomAuthorize(RolePermissions.DownloadUpdates)]
        public IActionResult SemaphoreStatus()
        {
            var ans = updatesManager.CheckComponentsSemaphoreStatus();

            return GenerateAResponse("Semaphore status", ans);
        }

        [HttpPut("DownloadUpdate/{component}")]
        [CustomAuthorize(RolePermissions.DownloadUpdates)]
        public async Task<IActionResult> DownloadUpdate([FromBody] UpdateComponentName component)
        {
            var ans = await updatesManager.DownloadComponentUpdates(component);

            return ans ? GenerateAResponse("Updates requested", ans) : GenerateAResponse(404, "Component not found", ans);
        }

        [HttpPut("InstallSC")]
        [CustomAuthorize(RolePermissions.DownloadUpdates)]
        public IActionResult InstallSC()
        {
            var ans = updatesManager.InstallSC();

            return GenerateAResponse("Download updates finished", ans);
        }

        [HttpGet("History")]
        [CustomAuthorize(RolePermissions.ViewUpdates)]
        public async Task<IActionResult> GetUpdateshistory()
        {
            Logger.Trace("Updates history requested");
            var history = await updatesManager.GetUpdatesHistory();

            // Only a null history gives 404; any non-null result, even an empty one, is returned
            // normally.
            if (history == null)
            {
                Logger.Warn("No updates history found");
                return GenerateAResponse(404, "No updates history found");
            }

            return GenerateAResponse("Updates history", history);
        }

        [HttpGet("Settings")]
        [CustomAuthorize(RolePermissions.ViewUpdates)]
        public IActionResult GetUpdateSettings()
        {
            Logger.Trace("Update newCfg requested");
            return GenerateAResponse("Updates newCfg", updatesManager.GetUpdatesSettings());
        }

        [HttpPut("settings")]
        [CustomAuthorize(RolePermissions.ManageUpdates)]
        public IActionResult PutSettings([FromBody] UpdateComponent newCfg)
        {
            var comps = ElvaLor.Enterprise.Framework.Server.Configuration.Current.UpdatesConfig.Components;

            // Components are matched by Name only, and the posted object replaces the stored entry
            // whole rather than being merged into it.
            var compIndex = comps.FindIndex(p => p.Name == newCfg.Name);

            if (compIndex == -1)
            {
                string errMsg = $"Update settings for component {newCfg.Name} not found";
                Logger.Error(errMsg);
                return GenerateAResponse(404, errMsg);
            }

            comps[compIndex] = newCfg;

            // Save runs under Configuration.LockObj, so it is serialized with any other code that
            // takes that lock.
            lock (ElvaLor.Enterprise.Framework.Server.Configuration.LockObj)
                ElvaLor.Enterprise.Framework.Server.Configuration.Current.Save();

            onRescheduleUpdates?.Invoke();

            return GenerateAResponse("Update newCfg saved");
        }

        [HttpGet("SplitFileInParts/{filepath}")]
        public IActionResult SplitFileInParts(string filepath)
        {
            // The component is fixed rather than taken from the request, so parsing fails only if
            // the enum lacks this name.
            string cName = "SNS";

            UpdateComponentName componentName;
            if (!Enum.TryParse(cName, true, out componentName))
            {
                string errmsg = "Wrong component name: " + cName;
                Logger.Error(errmsg);
                return GenerateAResponse(400, errmsg);
            }

            var uc = ElvaLor.Enterprise.Framework.Server.Configuration.Current.UpdatesConfig.Components.SingleOrDefault(p => p.Name == componentName);
            if (uc == null)
            {
                string errmsg = "Component not found: " + cName;
                Logger.Error(errmsg);
                return GenerateAResponse(404, errmsg);
            }

            // The source file is looked up in the "42" subfolder of the destination folder, with
            // the same containment check as GetFile.
            var path = ConfigurationHelper.GenerateFilePathInAppData(Path.Combine(uc.DestinationDir, "42", filepath));
            var baseDir = ConfigurationHelper.GenerateFilePathInAppData(Path.Combine(uc.DestinationDir, "42"));

            if (!IsInsideFolder(baseDir, path) || !System.IO.File.Exists(path))
            {
                string errmsg = "File not found: " + filepath;
                Logger.Error(errmsg);
                return GenerateAResponse(404, errmsg);
            }

            // Deletes part files left by an earlier split, from file_0.part up to the first
            // missing index, so a gap in the numbering leaves later parts in place.
            bool flag = true;
            int i = 0;
            while (flag)
            {
                var destPath = ConfigurationHelper.GenerateFilePathInAppData(Path.Combine(uc.DestinationDir, $"file_{i}.part"));
                if (System.IO.File.Exists(destPath))
                {
                    System.IO.File.Delete(destPath);
                    i++;
                }
                else
                    flag = false;
            }

            const long PartLength = 170000000;

            long partCount = 0;
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // Ceiling division: 400,000,000 bytes gives 2 full parts plus a remainder, so
                // partCount becomes 3; 340,000,000 bytes gives exactly 2; an empty file gives 0
                // and nothing is written.
                partCount = stream.Length / PartLength;
                if ((partCount * PartLength) != stream.Length)
                    partCount++;

                byte[] content;
                for (int j = 0; j < partCount; j++)
                {
                    var destPath = ConfigurationHelper.GenerateFilePathInAppData(Path.Combine(uc.DestinationDir, $"file_{j}.part"));

                    using (var outStream = new FileStream(destPath, FileMode.Create, FileAccess.Write))
                    {
                        // Every part is PartLength except the last, which takes the rest: for
                        // 400,000,000 bytes, j = 2 gives 510,000,000 > 400,000,000, so the part is
                        // 400,000,000 − 2 × 170,000,000 = 60,000,000.
                        var partLength = ((j + 1) * PartLength > stream.Length) ? (stream.Length - (partCount - 1) * PartLength) : PartLength;

                        // Each part is buffered whole in memory, and the source stream advances in
                        // order, so part j starts at byte j × PartLength.
                        content = new byte[partLength];
                        stream.Read(content, 0, content.Length);
                        outStream.Write(content, 0, content.Length);
                        outStream.Close();
                    }
                }
                stream.Close();
            }



            // The response carries only the number of parts written.
            return this.GenerateAResponse("Split file status", partCount);
        }

        private static bool IsInsideFolder(string baseDir, string path)
        {
            // GetFullPath resolves "." and "..", so /data/upd/../secret becomes /data/secret and
            // fails; the trailing separator stops a sibling like /data/upd2 from matching root
            // /data/upd/, and baseDir itself fails too.
            var root = Path.GetFullPath(baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            // Comparison ignores case.
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
