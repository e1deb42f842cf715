using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Entities;
using UploadEntity = ElvaLor.Enterprise.Entities.Upload;

namespace ElvaLor.Enterprise.Server.Upload
{
    /// <summary>
    /// Stores the shadow copies of files that a DLP agent posts. Each data part becomes one
    /// <see cref="UploadEntity"/> row of type <see cref="UploadType.DlpShadowUpload"/>, keyed by the
    /// client GUID and the backup file name, the name the agent's shadow-copy events carry in
    /// <see cref="Event.BackupFileName"/>. Events of the client already stored with that name are
    /// linked at once and the upload becomes related; otherwise the upload waits unrelated until
    /// EventsController links it when the events arrive.
    /// </summary>
    public class DlpShadowUpload : IUpload
    {
        #region Private fields

        /// <summary>
        /// Meta key naming the backup file of the upload, e.g.
        /// <c>{"UploadType":1,"BackupFileName":"0f3a...bak"}</c>.
        /// </summary>
        private const string BackupFileNameKey = "BackupFileName";

        #endregion

        #region Constructors

        public DlpShadowUpload(Guid _guid) : base(_guid)
        {
        }

        #endregion

        #region Public methods

        public override async Task<bool> Process(string strMeta, IFormFileCollection fileCollection)
        {
            Logger.Info("DlpShadowUpload process");

            try
            {
                var files = fileCollection.Where(i => !i.ContentDisposition.Contains(MetaName)).ToList();
                if (!files.Any())
                    throw new Exception("No any data in upload");

                using var context = new LogEntities(false);

                var client = context.FindClient(UserGuid);
                if (client == null)
                {
                    Logger.Warn("Shadow copy upload from unknown client '{0}' rejected", UserGuid);
                    return false;
                }

                var metaBackupFileName = ReadMetaValue(strMeta, BackupFileNameKey);
                var stored = new Dictionary<string, UploadEntity>();

                foreach (var file in files)
                {
                    // The meta names the backup file of a single-file upload; with several files
                    // each one is named by its own file name.
                    var backupFileName = files.Count == 1 && !string.IsNullOrEmpty(metaBackupFileName)
                        ? metaBackupFileName
                        : file.FileName;
                    if (string.IsNullOrEmpty(backupFileName))
                        throw new Exception("No backup file name in upload");

                    // EventsController picks the single unrelated upload with the backup file name,
                    // so a repeated upload replaces the data of the waiting row instead of adding
                    // a second one.
                    if (!stored.TryGetValue(backupFileName, out var upload))
                    {
                        upload = await context.Uploads
                            .Where(u => u.IsRelated == false && u.UserGUID == UserGuid && u.BackupFileName == backupFileName)
                            .OrderByDescending(u => u.ID)
                            .FirstOrDefaultAsync();
                    }

                    if (upload == null)
                    {
                        upload = new UploadEntity
                        {
                            Type = UploadType.DlpShadowUpload,
                            UserGUID = UserGuid,
                            BackupFileName = backupFileName,
                            IsRelated = false
                        };
                        context.Uploads.Add(upload);
                    }
                    else
                    {
                        Logger.Info("Shadow copy '{0}' of client '{1}' uploaded again, data replaced", backupFileName, UserGuid);
                    }

                    upload.Metadata = strMeta;
                    upload.UploadData = await ReadData(file);
                    stored[backupFileName] = upload;

                    // Events that arrived before their shadow copy get it now.
                    var events = await context.Events
                        .Include(e => e.Uploads)
                        .Where(e => e.ClientID == client.ID && e.BackupFileName == backupFileName &&
                                    !e.Uploads.Any(u => u.Type == UploadType.DlpShadowUpload))
                        .ToListAsync();
                    foreach (var evt in events)
                    {
                        evt.Uploads ??= new List<UploadEntity>();
                        evt.Uploads.Add(upload);
                        upload.IsRelated = true;
                    }

                    Logger.Trace("Shadow copy '{0}' of client '{1}' stored, {2} event(s) linked", backupFileName, UserGuid, events.Count);
                }

                await context.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.InnerException ?? ex);
                return false;
            }
            return true;
        }

        #endregion
    }
}
