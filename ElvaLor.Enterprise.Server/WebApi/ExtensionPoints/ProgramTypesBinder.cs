using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ElvaLor.Enterprise.Server.WebApi.ExtensionPoints
{
    /// <summary>
    /// A $type named in a request body is honoured only for the types of this program's own
    /// assemblies.
    /// </summary>
    internal class ProgramTypesBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = base.BindToType(assemblyName, typeName);
            if (!type.Assembly.GetName().Name.StartsWith("ElvaLor.Enterprise."))
                throw new JsonSerializationException($"Type {typeName} is not allowed.");
            return type;
        }
    }
}
