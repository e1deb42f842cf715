/*
 * Serves module update files to agents through GET GetUpdate/{agent}/{version}. DoUpdate parses
 * the client version, maps the agent string to a product id and asks LoadUpdateFile for a newer
 * module file. ConfigResponse turns that file into a download. When LoadUpdateFile returns null,
 * it sends a 204 instead. Parse errors and unknown agents become 400, and a missing file becomes
 * 404. Any other exception is logged and also answered with 404.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using NLog;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Framework.Updates;
using ElvaLor.Enterprise.Server.Properties;
using Version = System.Version;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    [Route("GetUpdate")]
    public class OldUpdatesController : BaseController
    {
        [HttpGet("{agent}/{version}")]
        public IActionResult DoUpdate(string agent, string version)
        {
            try
            {
                Logger.Info("Update request: agent {0}, version {1}", agent, version);

                // version info
                Version clientVersion = new Version(version);
                // An unknown agent throws FormatException here, so it takes the same 400 path as a
                // version string such as "1.x" that fails to parse.
                int productId = GetProductId(agent);
                // A null result means either no modules component or no newer module, and
                // ConfigResponse answers both with 204.
                FileStream fileStream = LoadUpdateFile(productId, clientVersion);
                return ConfigResponse(fileStream);
            }
            catch (FormatException ex)
            {
                // failed to parse parameters
                string message = "Server failed to parse request: GetUpdate/" + agent + "/" + version;
                Logger.Error(message, ex);
                return GenerateAResponse(StatusCodes.Status400BadRequest, message);
            }
            catch (FileNotFoundException ex)
            {
                // invalid path
                string errorString = "Failed to find file " + ex.FileName;
                Logger.Error(errorString, ex);
                return GenerateAResponse(StatusCodes.Status404NotFound, errorString);
            }
            catch (Exception ex)
            {
                // failed to load file
                Logger.Error(ex, "Failed to get updates to client");
                return GenerateAResponse(StatusCodes.Status404NotFound, "Internal server error");
            }
        }

        public FileStream LoadUpdateFile(int productId, Version version)
        {
            // Both the list file and the module files are resolved under this component's
            // DestinationDir in app data.
            UpdateComponent modulesComponent = Configuration.Current.UpdatesConfig.Components
                .SingleOrDefault(p => p.Name == UpdateComponentName.Modules);
            if (modulesComponent == null)
            {
                Logger.Error("No modules updates found in configuration.");
                return null;
            }

            // The module picked next must have a version strictly greater than the client's and a
            // matching product id. For client 2.3, a 2.3 entry is skipped and a 2.4 entry matches.
            // If two entries match, SingleOrDefault throws, and the general catch in DoUpdate
            // handles it.
            LastVersion lastVersion = Xml<LastVersion>.Load(ConfigurationHelper.GenerateFilePathInAppData(Path.Combine(modulesComponent.DestinationDir, Resources.LastVersionFileName)));
            Logger.Trace("lastversion.xml loaded");
            // by version set latest file
            UpdateModule newerModule = lastVersion.Modules.SingleOrDefault(p => new Version(p.Version) > version && p.ProductId == productId);

            // if no result -> fail
            if (newerModule == null)
            {
                Logger.Trace("No modules founded that satisfy conditions: version higher than {0} and module product id = {1}", version, productId);
                return null;
            }

            Logger.Trace("Update found! Streaming file...");

            // If the named file is absent, OpenRead throws FileNotFoundException, which DoUpdate
            // maps to 404.
            return System.IO.File.OpenRead(ConfigurationHelper.GenerateFilePathInAppData(Path.Combine(modulesComponent.DestinationDir, newerModule.Name)));
        }

        private IActionResult ConfigResponse(FileStream update)
        {
            if (update == null)
            {
                Logger.Info("No updates found");
                return GenerateAResponse(StatusCodes.Status204NoContent, "No updates found");
            }

            Logger.Trace("Return file: length = {0}", update.Length);

            // The result takes over the open stream, and the download name is only the file name
            // without its directory.
            return new FileStreamResult(update, "application/octet-stream")
            {
                FileDownloadName = Path.GetFileName(update.Name)
            };
        }

        /// <summary>
        /// Only the two client types from Resources are recognised. Their product ids are stored as
        /// strings and converted here.
        /// </summary>
        private static int GetProductId(string agent)
        {
            if (agent == Resources.DLP_CLIENT_TYPE)
                return Convert.ToInt32(Resources.DlpProductId);
            if (agent == Resources.SW_CLIENT_TYPE)
                return Convert.ToInt32(Resources.SwPatchProductId);
            // agent type was not found
            throw new FormatException("Agent type is incorrect: " + agent);
        }
    }
}
