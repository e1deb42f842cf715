/*
 * Coordinates component updates: per-component checking, downloading and automatic updating,
 * installing, and reporting available updates, update history and the configured update settings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ElvaLor.Enterprise.Entities.Domain;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Framework.Updates;

namespace ElvaLor.Enterprise.Server.Updates
{
    public interface IUpdatesManager
    {
        void Init();
        Task AutoUpdate(UpdateComponentName name);
        Task<bool> CheckComponentUpdates(UpdateComponentName name);
        Task<bool> DownloadComponentUpdates(UpdateComponentName name);
        bool CheckComponentsSemaphoreStatus();
        bool InstallSC();
        IEnumerable<UpdatesInfo> GetAvailableUpdatesInfo();
        Task<IEnumerable<UpdatesInfo>> GetUpdatesHistory();
        Configuration.UpdatesConf GetUpdatesSettings();
    }
}
