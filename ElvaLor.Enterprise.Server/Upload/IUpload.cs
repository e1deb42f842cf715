using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using NLog;

namespace ElvaLor.Enterprise.Server.Upload
{
    /// <summary>
    /// Base of the processors of the agent file uploads (<c>POST api/upload/{Guid}</c>). An upload is
    /// a multipart form: one part, whose Content-Disposition contains <see cref="MetaName"/>, carries
    /// the JSON meta information (at least <c>{"UploadType": n}</c>), the other parts carry the data.
    /// UploadController picks the subclass by the meta's UploadType and calls <see cref="Process"/>.
    /// Despite its I-prefix this is an abstract class, because the processors share the client GUID
    /// and the logger.
    /// </summary>
    public abstract class IUpload
    {
        #region Public fields

        /// <summary>
        /// Name of the multipart part that carries the JSON meta information of the upload. The part
        /// is found by its Content-Disposition containing this text, e.g.
        /// <c>form-data; name="meta"; filename="meta.json"</c>.
        /// </summary>
        public const string MetaName = "meta";

        #endregion

        #region Protected fields

        /// <summary>
        /// The logger shared by all upload processors.
        /// </summary>
        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// GUID of the client (agent) that posted the upload, taken from the request route.
        /// </summary>
        protected Guid UserGuid { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IUpload"/> class.
        /// </summary>
        /// <param name="guid">GUID of the client that posted the upload.</param>
        protected IUpload(Guid guid)
        {
            UserGuid = guid;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Stores or applies the uploaded data.
        /// </summary>
        /// <param name="strMeta">The JSON text of the meta part.</param>
        /// <param name="fileCollection">All file parts of the request, the meta part included.</param>
        /// <returns>True when the upload was processed; false makes the controller answer 500.</returns>
        public abstract Task<bool> Process(string strMeta, IFormFileCollection fileCollection);

        #endregion

        #region Protected methods

        /// <summary>
        /// Reads a string value of the meta JSON by its key, ignoring the key's case.
        /// </summary>
        /// <returns>The value, or null when the key is absent or null.</returns>
        protected static string ReadMetaValue(string strMeta, string key)
        {
            var token = JObject.Parse(strMeta).GetValue(key, StringComparison.OrdinalIgnoreCase);
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }

        protected static async Task<byte[]> ReadData(IFormFile file)
        {
            await using var data = new MemoryStream();
            await file.CopyToAsync(data);
            return data.ToArray();
        }

        #endregion
    }
}
