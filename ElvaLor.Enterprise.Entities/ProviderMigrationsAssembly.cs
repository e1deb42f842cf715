using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Internal;

#pragma warning disable EF1001 // MigrationsAssembly is EF's own implementation, extended here

namespace ElvaLor.Enterprise.Entities
{
    /// <summary>
    /// Gives every context of the entities, a plain <see cref="LogEntities"/> included, the
    /// migrations and snapshot of its database provider: those of <see cref="PostgreSqlContext"/>
    /// on PostgreSQL, those of <see cref="MsSqlContext"/> on SQL Server.
    /// </summary>
    public class ProviderMigrationsAssembly : MigrationsAssembly
    {
        private readonly ICurrentDbContext currentContext;
        private IReadOnlyDictionary<string, TypeInfo> migrations;
        private ModelSnapshot modelSnapshot;

        public ProviderMigrationsAssembly(ICurrentDbContext currentContext, IDbContextOptions options,
            IMigrationsIdGenerator idGenerator, IDiagnosticsLogger<DbLoggerCategory.Migrations> logger)
            : base(currentContext, options, idGenerator, logger)
        {
            this.currentContext = currentContext;
        }

        private bool BelongsToProvider(Type type)
        {
            var contextType = currentContext.Context.Database.IsNpgsql() ? typeof(PostgreSqlContext) : typeof(MsSqlContext);
            return type.GetCustomAttributes<DbContextAttribute>().Any(a => a.ContextType == contextType);
        }

        public override IReadOnlyDictionary<string, TypeInfo> Migrations =>
            migrations ??= new SortedList<string, TypeInfo>(Assembly.DefinedTypes
                .Where(t => t.IsSubclassOf(typeof(Migration)) && BelongsToProvider(t))
                .ToDictionary(t => t.GetCustomAttribute<MigrationAttribute>().Id, t => t));

        public override ModelSnapshot ModelSnapshot =>
            modelSnapshot ??= Assembly.DefinedTypes
                .Where(t => t.IsSubclassOf(typeof(ModelSnapshot)) && BelongsToProvider(t))
                .Select(t => (ModelSnapshot)Activator.CreateInstance(t))
                .FirstOrDefault();
    }
}
