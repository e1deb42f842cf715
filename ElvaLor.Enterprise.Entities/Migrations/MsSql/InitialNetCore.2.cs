using Microsoft.EntityFrameworkCore.Migrations;

namespace ElvaLor.Enterprise.Entities.Migrations.MsSql
{
    public partial class InitialNetCore : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
