using System;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework.Server;
using System.Runtime.CompilerServices;
using ElvaLor.Enterprise.Server;
using Npgsql;
using Xunit;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// A fresh PostgreSQL database (the role and server that .ci/run sets up), created by the
    /// service's own path for a database it cannot reach: migrated, then seeded.
    /// </summary>
    public class DatabaseFixture
    {
        public const string Database = "security_test";

        public static readonly string ConnectionString =
            Environment.GetEnvironmentVariable("SECURITY_TEST_CONNECTION")
            ?? $"Host=127.0.0.1;Port=5432;Database={Database};Username=security;Password=security";

        public DatabaseFixture()
        {
            // LogEntities sets Npgsql's timestamp switch, which counts only before Npgsql's first use.
            RuntimeHelpers.RunClassConstructor(typeof(LogEntities).TypeHandle);
            var builder = new NpgsqlConnectionStringBuilder(ConnectionString);
            string database = builder.Database;
            builder.Database = "postgres";
            using (var connection = new NpgsqlConnection(builder.ConnectionString))
            {
                connection.Open();
                using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)", connection);
                drop.ExecuteNonQuery();
            }

            lock (Configuration.LockObj)
            {
                var config = Configuration.Current;
                config.IsConfigured = true;
                config.Database = new Configuration.DatabaseConf { SqlProvider = SqlProvider.PostgreSQL, ConnectionString = ConnectionString };
            }

            WinService.IsDatabaseOnTime(null);
        }
    }

    [CollectionDefinition(Name)]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
        public const string Name = "database";
    }
}
