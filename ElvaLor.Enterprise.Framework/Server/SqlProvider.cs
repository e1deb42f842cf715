namespace ElvaLor.Enterprise.Framework.Server
{
    /// <summary>
    /// Database server the entities are stored in; the other names are spellings of the same two.
    /// </summary>
    public enum SqlProvider
    {
        MsSql = 0,
        MSSQL = MsSql,
        MsSQL = MsSql,
        MsSqlServer = MsSql,

        PostgreSQL = 1,
        Postgre = PostgreSQL
    }
}
