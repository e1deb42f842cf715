using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.Identity.Abstractions;
using ElvaLor.Enterprise.Entities.PostgreSql;

#nullable disable

namespace ElvaLor.Enterprise.Entities.Migrations.PostgreSql
{
    [DbContext(typeof(PostgreSqlContext))]
    partial class PostgreSqlContextModelSnapshot : ModelSnapshot
    {
    }
}
