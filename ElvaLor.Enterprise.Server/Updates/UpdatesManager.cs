/*
 * Tracks and runs updates for the configured components by launching an external update utility,
 * saving each run's outcome to the UpdatesHistory table and keeping a per-component cache of the
 * latest outcome. Init must run first: it records the result of a finished installer run, then
 * seeds the cache with one entry per configured component, and SaveUpdateInfo later replaces those
 * entries in place. Check, download and automatic update requests all go through
 * ReTranslateComponent, which uses a one-slot semaphore so that only one utility run happens at a
 * time. The SNS component can also be installed from a downloaded msi. A flag saved in the
 * configuration carries that installation across a restart, so the next Init can log its result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using NLog;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Domain;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Framework.Updates;
using ElvaLor.Enterprise.Server.Properties;

namespace ElvaLor.Enterprise.Server.Updates
{
    public class UpdatesManager : IUpdatesManager
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Guards _cacheUpdatesInfos while GetAvailableUpdatesInfo copies entries out and while
        /// SaveUpdateInfo swaps an entry in; Init fills the list without taking it.
        /// </summary>
        private readonly object _actualUpdatesLock = new object();

        /// <summary>
        /// Init adds one entry per configured component; after that, code only replaces entries by
        /// index and never adds or removes them.
        /// </summary>
        private readonly IList<UpdatesInfo> _cacheUpdatesInfos = new List<UpdatesInfo>();//Кеш о последних обновлениях
        private readonly IUpdateUtil _util = new Updateutil();
        private readonly IComponentActualVersion _compVersion = new ComponentActualVersion();
        /// <summary>
        /// Has a single slot, so at most one update utility run is in flight; a CurrentCount of 0
        /// means a run holds it.
        /// </summary>
        private readonly SemaphoreSlim utilUseSemaphore = new SemaphoreSlim(1);

        public void Init()
        {
            // AfterInstallStuff runs before the cache is loaded, so any SNS installation record it
            // saves is already in the table when the entries are read.
            using (var context = new LogEntities(false))
            {
                //Установка компонентов обновлений, если потребуется (после обновления модуля обновления)
                AfterInstallStuff(context);
                foreach (var comp in Configuration.Current.UpdatesConfig.Components)
                {
                    // Blocks on Result; GetDbComponentLastInfo awaits with ConfigureAwait(false),
                    // so its continuation does not need the calling context.
                    _cacheUpdatesInfos.Add(GetDbComponentLastInfo(comp.Name, context).Result);
                }
            }
        }

        /// <summary>
        /// Происходит обновление компонентов если автообновление включено в настройках
        /// компонента
        /// </summary>
        /// <param name="name">имя компонента, для которого проводится обновление</param>
        public async Task AutoUpdate(UpdateComponentName name)
        {
            // The outer try/finally only guarantees the closing log line; errors from the utility
            // run are caught by the inner try.
            try
            {
                Logger.Info("Begin update process...");
                var component =
                    Configuration.Current.UpdatesConfig.Components.SingleOrDefault(p => p.Name == name);

                // A missing or disabled component ends the call after logging, and nothing is
                // written to history.
                if (component == null)
                {
                    Logger.Error("Component {0} not found", name);
                    return;
                }

                if (component.Mode == ComponentUpdateMode.Disable)
                {
                    Logger.Info("Updates for component {0} is turned off", name);
                    return;
                }

                //автообновление 
                try
                {
                    // Dump is always requested and UpdateOnly mode adds Check, so UpdateOnly gives
                    // Dump|Check while the other enabled modes give Dump alone.
                    var utilFlags = UpdateUtilFlags.Dump;

                    if (component.Mode == ComponentUpdateMode.UpdateOnly)
                    {
                        utilFlags |= UpdateUtilFlags.Check;
                    }

                    // waitIfBusy is true here, so an automatic run waits for a busy utility
                    // instead of giving up after 10 ms.
                    await ReTranslateComponent(name, UpdateUtilAction.Retranslate, utilFlags, true);
                }
                catch (Exception e)
                {
                    Logger.Error(e, $"Failed to update component {component.Name}");
                }

                Logger.Info("Components retranslation performed");
            }
            finally
            {
                Logger.Info("Update process finished");
            }
        }

        /// <summary>
        /// Non-blocking probe that reports false while a utility run holds the semaphore; the state
        /// can change right after it returns.
        /// </summary>
        public bool CheckComponentsSemaphoreStatus()
        {
            if (utilUseSemaphore.CurrentCount == 0)
            {
                Logger.Info("Semaphore is busy");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns false if the utility stays busy for 10 ms, if the component is missing, or on an
        /// exception; true means a result was saved, not that an update was found.
        /// </summary>
        public async Task<bool> CheckComponentUpdates(UpdateComponentName name)
        {
            return await ReTranslateComponent(name, UpdateUtilAction.Retranslate, UpdateUtilFlags.Check);
        }

        /// <summary>
        /// Same busy, missing and exception rules as CheckComponentUpdates; only the flags passed
        /// differ.
        /// </summary>
        public async Task<bool> DownloadComponentUpdates(UpdateComponentName name)
        {
            return await ReTranslateComponent(name, UpdateUtilAction.Retranslate, UpdateUtilFlags.Dump);
        }

        /// <summary>
        /// Returns true once CheckAndInstallSC returns, including the cases where it logs and stops
        /// without starting msiexec; only a missing SNS entry or an exception gives false.
        /// </summary>
        public bool InstallSC()
        {
            try
            {
                var sns = Configuration.Current.UpdatesConfig.Components.SingleOrDefault(p => p.Name == UpdateComponentName.SNS);

                if (sns == null)
                {
                    Logger.Error("SNS component not found in config");
                    return false;
                }

                CheckAndInstallSC(sns);

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to install sc");
                return false;
            }
        }

        /// <summary>
        /// Copies are taken under the lock, so callers can read or change them without racing
        /// SaveUpdateInfo.
        /// </summary>
        public IEnumerable<UpdatesInfo> GetAvailableUpdatesInfo()
        {
            ICollection<UpdatesInfo> result = new Collection<UpdatesInfo>();

            lock (_actualUpdatesLock)
            {
                foreach (UpdatesInfo info in _cacheUpdatesInfos)
                {
                    result.Add(info.Clone());
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the whole history table on every call, newest Id first.
        /// </summary>
        public async Task<IEnumerable<UpdatesInfo>> GetUpdatesHistory()
        {
            using (var context = new LogEntities(false))
            {
                return await context.UpdatesHistory.OrderByDescending(p => p.Id).ToListAsync();
            }
        }

        public Configuration.UpdatesConf GetUpdatesSettings()
        {
            return Configuration.Current.UpdatesConfig;
        }

        #region =====================внутренная реализация=============================
        /// <summary>
        /// Waits up to 10 ms for the semaphore, or indefinitely when waitIfBusy is true. The
        /// not-found branch, the normal path and the catch each release the semaphore before
        /// returning.
        /// </summary>
        private async Task<bool> ReTranslateComponent(UpdateComponentName name, UpdateUtilAction action, UpdateUtilFlags flags, bool waitIfBusy = false)
        {
            try
            {
                Logger.Trace("Begin wait for semaphore");
                if (!await utilUseSemaphore.WaitAsync(waitIfBusy ? Timeout.Infinite : 10))
                {
                    Logger.Info("Update util busy");
                    return false;
                }

                // SingleOrDefault throws if two entries share the name; the catch below turns that
                // into false.
                var component = Configuration.Current.UpdatesConfig.Components.SingleOrDefault(p => p.Name == name);

                if (component == null)
                {
                    Logger.Error("Component {0} not found", name);
                    utilUseSemaphore.Release();
                    return false;
                }

                // RunUpdate's result may be null; SaveUpdateInfo turns that into a Failed history
                // row.
                await SaveUpdateInfo(await RunUpdate(component, action, flags), name);
                utilUseSemaphore.Release();
                return true;
            }
            catch
            {
                utilUseSemaphore.Release();
                return false;
            }
        }

        private async Task<UtilUpdateResult> RunUpdate(UpdateComponent component, UpdateUtilAction action, UpdateUtilFlags flags)
        {
            // When the proxy is disabled, an empty ProxyConf is used in its place; Updateutil adds
            // proxy arguments only when the URL it receives is non-empty.
            var proxy = component.Proxy.Enabled == TrueFalseFlag.True ? component.Proxy : new ProxyConf();
            // Dump is added to the caller's flags on every run.
            return await _util.Run(component, action, flags | UpdateUtilFlags.Dump,
                proxy.Url, proxy.Port, proxy.Username,
                proxy.Password);
        }

        /// <summary>
        /// Builds a new history row from the utility result and the component's cached entry, saves
        /// it, then swaps it into the cache. The save happens before the swap, so if the save fails
        /// the cache is unchanged and the exception reaches ReTranslateComponent's catch.
        /// </summary>
        private async Task<UpdatesInfo> SaveUpdateInfo(UtilUpdateResult result, UpdateComponentName name)
        {
            using (var context = new LogEntities(false))
            {
                Logger.Debug("Begin save update info...");
                // Single throws when the cache has no entry for the name, for example before Init
                // has run.
                UpdatesInfo cacheInfo = _cacheUpdatesInfos.Single(p => p.ComponentName == name);
                var newInfo = new UpdatesInfo();

                // Null means the report file was missing or empty; the row keeps the previous
                // LastUpdate and CurrentVersion and is marked Failed.
                if (result == null)
                {
                    newInfo.LastUpdate = cacheInfo.LastUpdate;
                    newInfo.LastUpdateCheck = DateTime.UtcNow;
                    newInfo.CurrentVersion = cacheInfo.CurrentVersion;
                    newInfo.NewVersion = Resources.NoVersionInfo;
                    newInfo.UpdatesSize = null;
                    newInfo.Status = ComponentUpdateStatus.Failed;
                    newInfo.ComponentName = name;
                    newInfo.Message = Resources.UnknownUpdateError;
                }
                else
                {
                    newInfo.LastUpdate = cacheInfo.LastUpdate;
                    newInfo.ComponentName = name;

                    // LastUpdate moves forward only for non-SNS components that report Updated;
                    // SNS gets a new LastUpdate from AfterInstallStuff once the msi installation
                    // is seen.
                    if (result.Result == ComponentUpdateStatus.Updated && name != UpdateComponentName.SNS)
                    {
                        newInfo.LastUpdate = DateTime.UtcNow;
                    }
                    newInfo.LastUpdateCheck = DateTime.UtcNow;

                    if (name == UpdateComponentName.SNS)
                    {
                        // For SNS, the version comes from the running product, not from the
                        // utility report.
                        newInfo.CurrentVersion = ConfigurationHelper.ProductVersion.ToString();
                    }
                    else
                    {
                        // Falls back to the version helper when the report has no usable version,
                        // for example an empty string or the NoVersionInfo marker that Updateutil
                        // writes on exceptions.
                        if (string.IsNullOrWhiteSpace(result.CurrentVersion) || result.CurrentVersion == Resources.NoVersionInfo)
                        {
                            newInfo.CurrentVersion = _compVersion.GetActualVersion(name);
                            Logger.Debug("Current version of componet got from helper: {0}", newInfo.CurrentVersion);
                        }
                        else
                        {
                            newInfo.CurrentVersion = result.CurrentVersion;
                            Logger.Debug("Current version of componet got from update result: {0}",
                                newInfo.CurrentVersion);
                        }
                    }
                    newInfo.NewVersion = result.NewVersion;
                    newInfo.UpdatesSize = result.UpdateSize;

                    // по SNS требуется перезагрузка после установки. поэтому ставим в БД статус Restart
                    // когда устанавливаем обновления, программа перезагрузится и флаг обновит до правильного
                    if (result.Result == ComponentUpdateStatus.Updated && name == UpdateComponentName.SNS)
                    {
                        newInfo.Status = ComponentUpdateStatus.Restart;
                    }
                    else
                    {
                        newInfo.Status = result.Result;
                    }

                    newInfo.Message = result.Error;
                }

                context.UpdatesHistory.Add(newInfo);
                int affectedRowsCount = await context.SaveChangesAsync();
                Logger.Info("Update info stored int database");
                Logger.Trace("Number of objects stored in database: {0}", affectedRowsCount);

                lock (_actualUpdatesLock)
                {
                    Logger.Info("Refresh update info of component {0} in cache", name);
                    // Replacing the entry in place keeps one entry per component and keeps the
                    // list order.
                    int index = _cacheUpdatesInfos.IndexOf(cacheInfo);
                    _cacheUpdatesInfos[index] = newInfo;
                }

                Logger.Info("Update info cache updated");

                return newInfo;
            }
        }


        /// <summary>
        /// Получение данных по обновлениям из БД
        /// </summary>
        /// <param name="name">имя (наименование) проверяемого компонента</param>
        /// <param name="context">к какой БД подключаемся</param>
        /// <returns>данные о последних обновлениях компонента</returns>
        private async Task<UpdatesInfo> GetDbComponentLastInfo(UpdateComponentName name, LogEntities context)
        {
            // Loads every history row and takes the last one for the component in the order the
            // query returns them. With no row, it builds a default entry with Status Unknown and
            // the helper's version, and that entry is not saved.
            return (await context.UpdatesHistory.ToListAsync().ConfigureAwait(false)).LastOrDefault(p => p.ComponentName == name) ??
                              new UpdatesInfo { ComponentName = name, CurrentVersion = _compVersion.GetActualVersion(name), LastUpdate = null, LastUpdateCheck = null, NewVersion = "", Status = ComponentUpdateStatus.Unknown, Message = "", UpdatesSize = null };
        }

        /// <summary>
        /// Проверяет версию sc в lastversion-файле и, если она новее установленной, запускает установку msi и выставляет installer flag
        /// </summary>
        private void CheckAndInstallSC(UpdateComponent sns)
        {
            Logger.Info("Check installation case of service center...");

            // The lastversion file is read from the SNS download folder under app data, the same
            // folder the msi is later taken from.
            var lastVersion = Xml<LastVersion>.Load(ConfigurationHelper.GenerateFilePathInAppData(Path.Combine(sns.DestinationDir, Resources.LastVersionFileName)));

            // The ScProductId resource is converted on each comparison; a non-numeric value
            // throws, and InstallSC reports false.
            UpdateModule sc = lastVersion.Modules.SingleOrDefault(p => p.ProductId == Convert.ToInt32(Resources.ScProductId));

            if (sc == null)
            {
                Logger.Error("lastversion42.xml does not contain Service center module info. Installation failed");
                return;
            }

            Logger.Info("Current service center version: {0}", ConfigurationHelper.ProductVersion);
            Logger.Info("Lastversion42.xml  service center version: {0}", sc.Version);

            if (ConfigurationHelper.ProductVersion >= new Version(sc.Version))
            {
                Logger.Warn("Installed service center version is higher than update");
                return;
            }

            Logger.Info("Installed service center is older than downloaded one. Perform update...");

            ProcessStartInfo startInfo = new ProcessStartInfo { FileName = "msiexec" };

            string msiFilePath = ConfigurationHelper.GenerateFilePathInAppData(Path.Combine(sns.DestinationDir, sc.Name));

            //устанавливаем msi
            if (string.IsNullOrWhiteSpace(sc.Command))
            {
                // The default installs the msi silently (/qn) and writes the msiexec log to
                // ScMsiUpdateLog.
                startInfo.Arguments = $"-i \"{msiFilePath}\" /l {Resources.ScMsiUpdateLog} /qn";
                Logger.Info("Using default command line: {0}", startInfo.Arguments);
            }
            else
            {
                // A command from the file uses %s as the msi path placeholder, and "msiexec " is
                // removed because FileName is already msiexec; for example, "msiexec /i %s /qn"
                // becomes "/i <path> /qn".
                startInfo.Arguments = sc.Command.Replace("%s", msiFilePath).Replace("msiexec ", "");
                Logger.Info("Using command line from lastversion42.xml: {0}", startInfo.Arguments);
            }

            startInfo.WorkingDirectory = ConfigurationHelper.GenerateFilePathInAppData(sns.DestinationDir);
            startInfo.UseShellExecute = false;

            Process process = new Process { StartInfo = startInfo };

            Logger.Info("Launch server update installation....See details in {0}", Resources.ScMsiUpdateLog);

            // Only a successful start is checked; msiexec is not waited for. The saved flag makes
            // the next Init write the installation result.
            if (process.Start())
            {
                Configuration.Current.InstallerFlag = true;
                lock (Configuration.LockObj)
                {
                    Configuration.Current.Save();
                }
            }
        }

        /// <summary>
        /// Если installer flag == true, то была выполнена установка обновления msi. Нужно создать о ней запись в БД и сбросить флаг.
        /// </summary>
        private void AfterInstallStuff(LogEntities context)
        {
            // The flag is cleared and saved before the record is written, so a failure while
            // writing the record does not produce a second record on the next start.
            lock (Configuration.LockObj)
            {
                var config = Configuration.Current;

                if (!config.InstallerFlag.HasValue || !config.InstallerFlag.Value)
                {
                    Logger.Trace("Installer flag false");
                    return;
                }

                Logger.Info("Running after update installation. Create new event about this and reset flag to false");
                config.InstallerFlag = false;
                config.Save();
            }

            // Blocks on the async read; the new row copies the check time, size and offered
            // version from that SNS row.
            UpdatesInfo lastInfo = GetDbComponentLastInfo(UpdateComponentName.SNS, context).Result;

            var newInfo = new UpdatesInfo()
            {
                LastUpdate = DateTime.UtcNow,
                LastUpdateCheck = lastInfo.LastUpdateCheck,
                UpdatesSize = lastInfo.UpdatesSize,
                CurrentVersion = ConfigurationHelper.ProductVersion.ToString(),
                NewVersion = lastInfo.NewVersion,
                ComponentName = UpdateComponentName.SNS
            };

            if (newInfo.CurrentVersion == newInfo.NewVersion)
            {
                newInfo.Status = ComponentUpdateStatus.UpdatedSuccessfully;
                newInfo.Message = string.Empty;
                Logger.Info("Update installation finished successfully. Actual version equals to new one");
            }
            else
            {
                newInfo.Status = ComponentUpdateStatus.UpdatedFailed;
                Logger.Error("Update installation seems to be failed becouse current product version not equal to new one");
            }

            context.UpdatesHistory.Add(newInfo);
            context.SaveChanges();
        }
        #endregion
    }
}
