/*
 * Deletes a client's unrelated uploads that are older than that client's newest related upload of
 * the same type. For each UploadType value and each client with IsUsed set, it takes the highest
 * upload ID marked IsRelated. It then removes the uploads with lower IDs that are not related,
 * matching the same client and type. Changes are saved once per client and type.
 */
using NLog;
using ElvaLor.Enterprise.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaLor.Enterprise.Cryptography;
using ElvaLor.Enterprise.Framework;

namespace ElvaLor.Enterprise.Server.TimedJobs
{
    class UploadsCleanJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public void Do()
        {
            Logger.Trace("Begin uploads cleaning job...");
            using (var logEntities = new LogEntities(false))
            {
                foreach (UploadType uplType in Enum.GetValues(typeof(UploadType)))
                {
                    foreach (var client in logEntities.Clients.Where(c => c.IsUsed).ToList())
                    {
                        var lastRelatedUploadId = logEntities.Uploads
                                    .Where(upl => upl.IsRelated == true && upl.UserGUID == client.GUID &&
                                        upl.Type == uplType)
                                        .OrderByDescending(upl => upl.ID).Select(upl => upl.ID)
                                        .FirstOrDefault();
                        // FirstOrDefault gives 0 when the client has no related upload of this
                        // type, so nothing is removed for it. For example, with related IDs 5 and
                        // 9 and unrelated IDs 3, 7 and 12, the cutoff is 9: uploads 3 and 7 are
                        // removed and 12 is kept.
                        if (lastRelatedUploadId != 0)
                        {
                            foreach (var upl in logEntities.Uploads
                                .Where(upl => upl.ID < lastRelatedUploadId &&
                                    upl.IsRelated == false && upl.UserGUID == client.GUID &&
                                    upl.Type == uplType))
                            {
                                logEntities.Uploads.Remove(upl);
                            }
                        }
                        logEntities.SaveChanges();
                    }
                }
            }
            Logger.Trace("Complete uploads cleaning job");
        }      
    }
}
