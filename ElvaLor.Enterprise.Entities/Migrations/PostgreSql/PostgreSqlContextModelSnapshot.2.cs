using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using ElvaLor.Enterprise.Entities;

#nullable disable

namespace ElvaLor.Enterprise.Entities.Migrations.PostgreSql
{
    partial class PostgreSqlContextModelSnapshot : ModelSnapshot
    {
    }
}
