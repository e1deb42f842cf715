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
    /// Stores the screen recordings that a DLP agent posts. Each data part becomes one
    /// <see cref="UploadEntity"/> row of type <see cref="UploadType.DlpScreensUpload"/>, keyed by the
    /// client GUID and the screen GUID, the GUID the agent's events carry in
    /// <see cref="Event.ScreenGuid"/>. Events of the client already stored with that GUID are linked
    /// at once and the upload becomes related; otherwise EventsController links it when the events
    /// arrive.
    /// </summary>
    public class DlpScreensUpload : IUpload
    {
        #region Private fields

        /// <summary>
        /// Meta key holding the screen GUID of the upload, e.g.
        /// <c>{"UploadType":0,"ScreenGuid":"{5f0c...}"}</c>.
        /// </summary>
        private const string ScreenGuidKey = "ScreenGuid";

        #endregion

        #region Constructors

        public DlpScreensUpload(Guid _guid) : base(_guid)
        {
        }

        #endregion

        #region Public methods

        public override async Task<bool> Process(string strMeta, IFormFileCollection fileCollection)
        {
            Logger.Info("DlpScreensUpload process");

            try
            {
                var files = fileCollection.Where(i => !i.ContentDisposition.Contains(MetaName)).ToList();
                if (!files.Any())
                    throw new Exception("No any data in upload");

                using var context = new LogEntities(false);

                var client = context.FindClient(UserGuid);
                if (client == null)
                {
                    Logger.Warn("Screens upload from unknown client '{0}' rejected", UserGuid);
                    return false;
                }

                var metaScreenGuid = ParseGuid(ReadMetaValue(strMeta, ScreenGuidKey));
                var stored = new Dictionary<Guid, UploadEntity>();

                foreach (var file in files)
                {
                    // The meta gives the screen GUID of a single-file upload; with several files (or
                    // no GUID in the meta) each file is named by its screen GUID.
                    var screenGuid = files.Count == 1 && metaScreenGuid.HasValue
                        ? metaScreenGuid
                        : ParseGuid(Path.GetFileNameWithoutExtension(file.FileName));
                    if (!screenGuid.HasValue)
                        throw new Exception($"No screen GUID for upload part '{file.FileName}'");

                    // EventsController picks the single upload with the client and screen GUIDs, so
                    // a repeated upload replaces the data of the existing row (keeping its links)
                    // instead of adding a second one.
                    if (!stored.TryGetValue(screenGuid.Value, out var upload))
                    {
                        upload = await context.Uploads
                            .Where(u => u.UserGUID == UserGuid && u.ScreenGUID == screenGuid)
                            .OrderByDescending(u => u.ID)
                            .FirstOrDefaultAsync();
                    }

                    if (upload == null)
                    {
                        upload = new UploadEntity
                        {
                            Type = UploadType.DlpScreensUpload,
                            UserGUID = UserGuid,
                            ScreenGUID = screenGuid,
                            IsRelated = false
                        };
                        context.Uploads.Add(upload);
                    }
                    else
                    {
                        Logger.Info("Screens {0} of client '{1}' uploaded again, data replaced", screenGuid, UserGuid);
                    }

                    upload.Metadata = strMeta;
                    upload.UploadData = await ReadData(file);
                    stored[screenGuid.Value] = upload;

                    // Events that arrived before their screens get them now.
                    var events = await context.Events
                        .Include(e => e.Uploads)
                        .Where(e => e.ClientID == client.ID && e.ScreenGuid == screenGuid &&
                                    !e.Uploads.Any(u => u.Type == UploadType.DlpScreensUpload))
                        .ToListAsync();
                    foreach (var evt in events)
                    {
                        evt.Uploads ??= new List<UploadEntity>();
                        evt.Uploads.Add(upload);
                        upload.IsRelated = true;
                    }

                    Logger.Trace("Screens {0} of client '{1}' stored, {2} event(s) linked", screenGuid, UserGuid, events.Count);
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

        #region Private methods

        /// <summary>
        /// Parses a GUID in any of its usual forms; an empty GUID counts as none, as in
        /// <see cref="Event.IsVideo"/>.
        /// </summary>
        private static Guid? ParseGuid(string value)
        {
            return Guid.TryParse(value, out var guid) && guid != Guid.Empty ? guid : (Guid?)null;
        }

        #endregion
    }
}
