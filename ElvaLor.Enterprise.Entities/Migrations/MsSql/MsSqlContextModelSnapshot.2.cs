using ElvaLor.Enterprise.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace ElvaLor.Enterprise.Entities.Migrations.MsSql
{
    partial class MsSqlContextModelSnapshot : ModelSnapshot
    {
    }
}
