/*
 * Runs an update utility action for one component asynchronously, with the chosen flags and
 * explicit proxy host, port and credentials.
 */
using System.Threading.Tasks;
using ElvaLor.Enterprise.Framework.Server;

namespace ElvaLor.Enterprise.Server.Updates
{
    public interface IUpdateUtil
    {
        Task<UtilUpdateResult> Run(UpdateComponent component, UpdateUtilAction action, UpdateUtilFlags flags,
            string proxyUrl, int proxyPort, string proxyUser, string proxyPass);
    }
}
