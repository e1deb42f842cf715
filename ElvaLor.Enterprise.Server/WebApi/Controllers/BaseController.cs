using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Data.SqlClient;
using Npgsql;
using NLog;
using ElvaLor.ClassesExtensions;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Server.SecurityEventsLog;
using System.Linq;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    /// <summary>
    /// Class BaseController.
    /// Implements the <see cref="Microsoft.AspNetCore.Mvc.ControllerBase" />
    /// </summary>
    /// <seealso cref="Microsoft.AspNetCore.Mvc.ControllerBase" />
    public class BaseController : ControllerBase, IDisposable
    {
        protected readonly ISecurityEventsAccumulator secAccumulator;
        /// <summary>
        /// The logger
        /// </summary>
        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The context
        /// </summary>
        protected readonly Entities.LogEntities Context;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseController"/> class.
        /// </summary>
        /// <param name="secAccumulator">The security events accumulator.</param>
        protected BaseController(ISecurityEventsAccumulator secAccumulator) :
            this()
        {
            // Chaining to this() creates Context before the accumulator is stored; the
            // parameterless constructor leaves secAccumulator null.
            this.secAccumulator = secAccumulator;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseController"/> class.
        /// </summary>
        protected BaseController()
        {
            // Context stays null when configuration is incomplete. Dispose tolerates that, but any
            // member reading Context throws NullReferenceException.
            if (Configuration.Current.IsConfigured)
                Context = new Entities.LogEntities(false);
        }

        /// <summary>
        /// Responses the A not found error.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="who">The who.</param>
        /// <returns>IActionResult.</returns>
        protected IActionResult ResponseANotFoundError(Int32[] id, string who)
        {
            Logger.Error("{0} with ID = {1} not found", who, id);
            HttpContext.Features.Get<IHttpResponseFeature>().ReasonPhrase = who + " ID Not Found";
            return new ContentResult { StatusCode = StatusCodes.Status404NotFound, ContentType = "text/plain", Content = String.Format("No {0} with ID = {1}", who, id) };
        }

        /// <summary>
        /// Generates a response.
        /// </summary>
        /// <returns>ActionResult.</returns>
        protected ActionResult GenerateAResponse()
        {
            // An untyped null cannot infer T, so this resolves to the (int, string) overload: a
            // bare 200 with no body.
            return GenerateAResponse(200, null);
        }

        /// <summary>
        /// Generates a response.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="description">The description.</param>
        /// <returns>ActionResult.</returns>
        protected ActionResult GenerateAResponse(int code, string description = null)
        {
            // An (int, string) call such as GenerateAResponse(404, "AGENT_NOT_FOUND") binds here
            // rather than to the generic overload. The string becomes the reason phrase and the
            // response has no body. A null or empty description keeps the default phrase.
            if (!String.IsNullOrEmpty(description))
                HttpContext.Features.Get<IHttpResponseFeature>().ReasonPhrase = description;
            return new StatusCodeResult(code);
        }

        /// <summary>
        /// Generates a response.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The object.</param>
        /// <returns>ActionResult.</returns>
        protected ActionResult GenerateAResponse<T>(T obj)
        {
            // obj is typed T, so this resolves to the generic (Int32, T) overload and the value is
            // serialized as the body, even when T is string.
            return GenerateAResponse(200, obj);
        }

        /// <summary>
        /// Generates a response.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="code">The code.</param>
        /// <param name="obj">The object.</param>
        /// <returns>ActionResult.</returns>
        protected ActionResult GenerateAResponse<T>(Int32 code, T obj)
        {
            return GenerateAResponse(code, null, obj);
        }

        /// <summary>
        /// Generates a response.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="description">The description.</param>
        /// <param name="obj">The object.</param>
        /// <returns>ActionResult.</returns>
        protected ActionResult GenerateAResponse<T>(string description, T obj)
        {
            return GenerateAResponse(200, description, obj);
        }

        /// <summary>
        /// Generates a response.
        /// </summary>
        /// <typeparam name="T">The type of the T.</typeparam>
        /// <param name="code">The code.</param>
        /// <param name="description">The description.</param>
        /// <param name="obj">The object.</param>
        /// <returns>ActionResult.</returns>
        protected ActionResult GenerateAResponse<T>(Int32 code, string description, T obj)
        {
            if (!String.IsNullOrEmpty(description))
                HttpContext.Features.Get<IHttpResponseFeature>().ReasonPhrase = description;
            // Relies on ToActionResult giving a ContentResult; any other result type makes this
            // cast throw InvalidCastException.
            ContentResult ret = (ContentResult)obj.ToActionResult(null);
            ret.StatusCode = code;
            return ret;
        }
        /// <summary>
        /// Generates a response for simple type.
        /// </summary>
        /// <typeparam name="T">The type of the T.</typeparam>
        /// <param name="obj">The object.</param>
        /// <returns>ActionResult.</returns>
        protected ActionResult GenerateAResponseSimpleType<T>(T obj)
        {
            return obj.ToActionResult(new Newtonsoft.Json.JsonSerializerSettings
            {
                ReferenceLoopHandling
                    = Newtonsoft.Json.ReferenceLoopHandling.Serialize,
                PreserveReferencesHandling
                    = Newtonsoft.Json.PreserveReferencesHandling.Objects,
                TypeNameHandling
                    = Newtonsoft.Json.TypeNameHandling.None,
            });
        }

        /// <summary>
        /// Generates a response with auto serialize object type.
        /// </summary>
        /// <typeparam name="T">The type of the T.</typeparam>
        /// <param name="code">The code.</param>
        /// <param name="description">The description.</param>
        /// <param name="obj">The object.</param>
        /// <returns>ActionResult.</returns>
        protected ActionResult GenerateAResponseWithType<T>(Int32 code, string description, T obj)
        {
            if (!String.IsNullOrEmpty(description))
                HttpContext.Features.Get<IHttpResponseFeature>().ReasonPhrase = description;
            // All writes $type on every object and collection. Objects writes $id once per object
            // and $ref on repeats, so a reference loop is not followed again.
            ContentResult ret = (ContentResult)obj.ToActionResult(new Newtonsoft.Json.JsonSerializerSettings
            {
                ReferenceLoopHandling
                    = Newtonsoft.Json.ReferenceLoopHandling.Serialize,
                PreserveReferencesHandling
                    = Newtonsoft.Json.PreserveReferencesHandling.Objects,
                TypeNameHandling
                    = Newtonsoft.Json.TypeNameHandling.All
            });
            // Strips the core library's assembly name from the $type values that
            // TypeNameHandling.All writes. The replace runs over the whole text, data values
            // included.
            ret.Content = ret.Content.Replace(", System.Private.CoreLib", "");
            ret.StatusCode = code;
            return ret;
        }

        /// <summary>
        /// Generates a response without references.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="code">The code.</param>
        /// <param name="description">The description.</param>
        /// <param name="obj">The object.</param>
        /// <returns>ActionResult.</returns>
        protected ActionResult GenerateAResponseWithoutReferences<T>(Int32 code, string description, T obj)
        {
            if (!String.IsNullOrEmpty(description))
                HttpContext.Features.Get<IHttpResponseFeature>().ReasonPhrase = description;
            // No $id or $ref here, so an object reached twice is written twice. $type appears on
            // objects only, not on arrays.
            ContentResult ret = (ContentResult)obj.ToActionResult(new Newtonsoft.Json.JsonSerializerSettings
            {
                ReferenceLoopHandling
                    = Newtonsoft.Json.ReferenceLoopHandling.Serialize,
                PreserveReferencesHandling
                    = Newtonsoft.Json.PreserveReferencesHandling.None,
                TypeNameHandling
                    = Newtonsoft.Json.TypeNameHandling.Objects,
            });
            ret.StatusCode = code;
            return ret;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Context?.Dispose();
        }

        /// <summary>
        /// Opens and closes an MS SQL connection; returns an empty event list.
        /// </summary>
        /// <typeparam name="TEvent"></typeparam>
        /// <param name="sqlQuery">The query.</param>
        protected List<TEvent> GetEventsFromDbMssql<TEvent>(string sqlQuery)
        {
            Logger.Trace("MS SQL query is '" + sqlQuery + "'");
            List<TEvent> events = new List<TEvent>();
            using (SqlConnection conn = new SqlConnection(Configuration.Current.Database.ConnectionString))
            {
                conn.Open();
                conn.Close();
            }
            return events;
        }

        protected List<TEvent> GetEventsFromDbNpgSql<TEvent>(string sqlQuery)
        {
            Logger.Trace("PSQL query is '" + sqlQuery + "'");
            List<TEvent> events = new List<TEvent>();
            using (NpgsqlConnection conn = new NpgsqlConnection(Configuration.Current.Database.ConnectionString))
            {
                conn.Open();
                conn.Close();
            }
            return events;
        }

        protected static Dictionary<SqlProvider, string> FormatEventsQuery = new Dictionary<SqlProvider, string>
        {
            [SqlProvider.MsSql] =
                $@"
DECLARE @Temp TABLE	( ID INT UNIQUE CLUSTERED ) 

INSERT INTO @Temp ([ID])
    SELECT TOP ( {{2}}+{{3}} ) [ID] 
    FROM [dbo].{{0}}  WITH (NOLOCK) 
    WHERE ( {{1}} )
    ORDER BY [ID] DESC 

DECLARE @count INT

SET @count =( SELECT COUNT([ID]) FROM @Temp )

SET @count = {{3}} - ( {{3}} + {{2}} - @count )
IF @count < 0 
BEGIN
    SET @count = 0
END

SELECT * 
    FROM [dbo].{{0}}
    WHERE [ID] IN 
    ( 
        SELECT TOP ( @count ) [ID] 
            FROM @Temp
            ORDER BY [ID] 
    ) 
    ORDER BY [ID] DESC",// "offset" clause does not supported in MS SQL Server, so this code implements our "offset without offset" logic
            [SqlProvider.Postgre] =
                $@"
SELECT * 
    FROM dbo.""{{0}}""
    WHERE ( {{1}} )
    ORDER BY ""ID"" DESC
    LIMIT {{3}}
    OFFSET {{2}}"
        };

        protected AccumulatorData GetSecAccumData()
        {
            // When no item matches, SingleOrDefault yields a default pair whose Value is null, so
            // callers get null after the warning.
            var data = (AccumulatorData)HttpContext.Items.SingleOrDefault(p => (String)p.Key == Properties.Resources.SecurityData).Value;
            if (data == null)
                Logger.Warn("Accumulator data not present at request");
            return data;
        }
    }
}
