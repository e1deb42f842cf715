using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using ElvaLor.Enterprise.Entities;

#nullable disable

namespace ElvaLor.Enterprise.Entities.Migrations.PostgreSql
{
    /// <inheritdoc />
    [DbContext(typeof(PostgreSqlContext))]
    [Migration("20230626075743_InitialNetCore")]
    public partial class InitialNetCore : Migration
    {
    }
}
