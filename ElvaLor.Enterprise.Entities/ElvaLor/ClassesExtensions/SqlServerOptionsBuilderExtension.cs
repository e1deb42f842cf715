/*
 * Extension methods for configuring a DbContext options builder. They choose the database
 * provider, optionally turn on lazy-loading proxies, and optionally route Entity Framework
 * diagnostics into NLog. Each method returns the builder so the calls can be chained.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using NLog;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Framework.Server;
using static ElvaLor.Enterprise.Framework.Server.Configuration;

// ReSharper disable CheckNamespace
namespace ElvaLor.ClassesExtensions
{
    // ReSharper restore CheckNamespace

    public static class SqlServerOptionsBuilderExtension
    {
        public static DbContextOptionsBuilder<T> UseSql<T>(
            this DbContextOptionsBuilder<T> builder, 
            SqlProvider sqlProvider, 
            string connectionString) 
                where T : DbContext
        {
            switch (sqlProvider)
            {
                case SqlProvider.PostgreSQL:
                    return builder.UseNpgsql(connectionString);

                case SqlProvider.MSSQL:
                    return builder.UseSqlServer(connectionString);

                default:
                    // Only PostgreSQL and MSSQL are supported; any other provider value throws.
                    throw new ArgumentOutOfRangeException("sqlProvider", sqlProvider, null);
            }
        }

        public static DbContextOptionsBuilder<T> UseLazyLoading<T>(
            this DbContextOptionsBuilder<T> builder,
            bool useLazyLoading)
            where T : DbContext
        {
            if (!useLazyLoading)
            {
                return builder;
            }

            return builder.UseLazyLoadingProxies();
        }
        
        public static DbContextOptionsBuilder<T> UseLogging<T>(this DbContextOptionsBuilder<T> builder) 
            where T : DbContext
        {
            if (!LogEntities.UseLogging)
            {
                return builder;
            }

            // Controlled by the static LogEntities.UseLogging switch. Adds detailed error messages
            // and writes every EF message at Debug level or above to NLog at Trace level.
            return builder
                .EnableDetailedErrors(true)
                .LogTo(s => LogManager.GetCurrentClassLogger().Trace(s), Microsoft.Extensions.Logging.LogLevel.Debug);
        }        
}

}
