using System.IO;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace ElvaLor.ClassesExtensions
{
    public static class JsonSerializeExtensions
    {
        public static string ToJsonString<T>(this T obj, JsonSerializerSettings jsonSerializerSettings = null)
        {
            var sb = new System.Text.StringBuilder();
            // The defaults write $id/$ref for every object and $type for every object. Output
            // therefore needs Newtonsoft.Json with matching settings to read back.
            if (jsonSerializerSettings == null)
            {
                jsonSerializerSettings = new JsonSerializerSettings()
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                    PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                    TypeNameHandling = TypeNameHandling.Objects
                };
            }
            var serializer = JsonSerializer.Create(jsonSerializerSettings);
            serializer.Serialize(new StringWriter(sb), obj);
            return sb.ToString();
        }

        /// <summary>
        /// Always answers 200 with the JSON text. Null settings fall back to the defaults above.
        /// </summary>
        public static ActionResult ToActionResult<T>(this T obj, JsonSerializerSettings jsonSerializerSettings = null)
        {
            return new ContentResult()
            {
                Content = ToJsonString<T>(obj, jsonSerializerSettings),
                ContentType = "application/json",
                StatusCode = 200
            };
        }
    }
}
