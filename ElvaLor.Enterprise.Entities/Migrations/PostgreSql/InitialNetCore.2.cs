using Microsoft.EntityFrameworkCore.Migrations;

namespace ElvaLor.Enterprise.Entities.Migrations.PostgreSql
{
    // ReSharper disable once InconsistentNaming
    public partial class InitialNetCore : Migration
    {
    }
}
