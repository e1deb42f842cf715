using System;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework.Server;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using Xunit;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// A fresh PostgreSQL database (the role and server that .ci/run sets up), created the way the
    /// service does it when the database cannot be reached: migrated, then seeded.
    /// </summary>
    public class DatabaseFixture
    {
        public const string Database = "security_test";

        public static readonly string ConnectionString =
            Environment.GetEnvironmentVariable("SECURITY_TEST_CONNECTION")
            ?? $"Host=127.0.0.1;Port=5432;Database={Database};Username=security;Password=security";

        public DatabaseFixture()
        {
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

            using var context = new LogEntities(shouldLazyLoad: false);
            if (!context.Database.CanConnect())
            {
                context.Database.SetCommandTimeout(600);
                context.Database.Migrate();
                var seed = new Seeder();
                seed.SeedRoles(context);
                seed.Seed(context);
                context.SaveChanges();
            }
        }
    }

    [CollectionDefinition(Name)]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
        public const string Name = "database";
    }
}
