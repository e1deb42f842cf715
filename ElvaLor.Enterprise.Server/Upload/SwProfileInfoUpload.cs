using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Domain;
using ElvaLor.Enterprise.Entities.Domain.ClientTasks;
using ElvaLor.Enterprise.Entities.Domain.Tasks;
using ElvaLor.Enterprise.Framework;

namespace ElvaLor.Enterprise.Server.Upload
{
    public class SwProfileInfoUpload : IUpload
    {
        #region Private fields

        protected readonly LogEntities Context = new LogEntities(false);
        private const string ProfileInfoName = "profileinfo";
                
        #endregion

        #region Constructors

        public SwProfileInfoUpload(Guid _guid) : base(_guid)
        {
        }

        #endregion

        #region Public methods

        public override async Task<bool> Process(string strMeta, IFormFileCollection fileCollection)
        {
            Logger.Info("SwProfileInfoUpload process");

            try
            {
                var file = fileCollection.SingleOrDefault(i => i.ContentDisposition.Contains(ProfileInfoName));
                if (file == null)
                    throw new Exception("No any data in upload");

                using var zipArchive = new ZipArchive(file.OpenReadStream(), ZipArchiveMode.Read);
                foreach (var entry in zipArchive.Entries)
                {
                    if (entry.FullName.EndsWith("/")) //is folder
                        continue;

                    Directory.CreateDirectory(ConfigurationHelper.GenerateFilePathInAppData("ProfileInfo"));
                    var outFileName = ConfigurationHelper.GenerateFilePathInAppData(Path.Combine("ProfileInfo", UserGuid.ToString()));
                    var uploadData = new MemoryStream();
                    await entry.Open().CopyToAsync(uploadData);
                    uploadData.Seek(0, SeekOrigin.Begin);
                    var reader = new BinaryReader(uploadData);
                    if (uploadData.Length < 12) // no any signature
                    {
                        new SavedImagesProcessor(Context).ProcessUpload(UserGuid, uploadData);
                        await using var file1 = new FileStream(outFileName, FileMode.Create, FileAccess.ReadWrite);
                        file1.Flush();
                        file1.Close();
                    }
                    else
                    {
                        var sign = reader.ReadUInt64();
                        if (sign == 12370169555311111083) // ObjectStore signature
                        {
                            new SavedImagesProcessor(Context).ProcessUpload(UserGuid, uploadData);
                            uploadData.Seek(32, SeekOrigin.Begin);
                        }
                        else
                            uploadData.Seek(0, SeekOrigin.Begin);

                        await using var file2 = new FileStream(outFileName, FileMode.Create, FileAccess.ReadWrite);
                        await uploadData.CopyToAsync(file2);
                        file2.Flush();
                        file2.Close();
                    }
                    
                    // Update tasks status
                    var tasks = Context.Tasks
                        .Include(t => t.OrganizationUnit)
                        .Include(t => t.ClientTasks)
                        .Include(t => t.ClientTasks).ThenInclude(c => c.ClientInfo).ThenInclude(c => c.Client).ThenInclude(c => c.OrganizationUnit)
                        .Where(t => t is ProfileInfoTask)
                        .ToList();
                    foreach (var task in tasks)
                    {
                        foreach (var taskClient in task.ClientTasks)
                            if (taskClient.ClientInfo.Client.GUID == UserGuid && 
                                (taskClient.Status == ClientInfoTaskStatus.Waiting || taskClient.Status == ClientInfoTaskStatus.Initialized || taskClient.Status == ClientInfoTaskStatus.Processing))
                            {
                                taskClient.Status = ClientInfoTaskStatus.Finished;
                            }
                    }
                    await Context.SaveChangesAsync();
                }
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
