using ElvaLor.Enterprise.Framework.Server;

namespace ElvaLor.Enterprise.Entities
{
    /// <summary>
    /// The entities on SQL Server; the SQL Server migrations belong to it.
    /// </summary>
    public class MsSqlContext : LogEntities
    {
        public MsSqlContext(string connectionString)
            : base(connectionString, SqlProvider.MsSql)
        {
        }
    }
}
