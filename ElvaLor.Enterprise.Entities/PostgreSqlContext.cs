using ElvaLor.Enterprise.Framework.Server;

namespace ElvaLor.Enterprise.Entities
{
    /// <summary>
    /// The entities on PostgreSQL; the PostgreSQL migrations belong to it.
    /// </summary>
    public class PostgreSqlContext : LogEntities
    {
        public PostgreSqlContext(string connectionString)
            : base(connectionString, SqlProvider.PostgreSQL)
        {
        }
    }
}
