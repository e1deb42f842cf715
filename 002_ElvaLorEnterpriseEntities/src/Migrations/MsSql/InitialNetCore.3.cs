using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace ElvaLor.Enterprise.Entities.Migrations.MsSql
{
    [DbContext(typeof(MsSqlContext))]
    [Migration("20230623175300_InitialNetCore")]
    public partial class InitialNetCore : Migration
    {
        /// <summary>
        /// Only the forward step is defined here. Both tables depend on their principal tables
        /// already existing.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "dbo.ClientinfoClientTasks",
                columns: table => new
                {
                    ClientInfoID = table.Column<long>(type: "bigint", nullable: false),
                    TaskID = table.Column<long>(type: "bigint", nullable: false),
                    LinkedTask_ClientInfoID = table.Column<long>(type: "bigint", nullable: true),
                    LinkedTask_TaskID = table.Column<long>(type: "bigint", nullable: true)
                },
                constraints: table =>
                {
                    // Composite key: a client holds a given task at most once, and one client can
                    // hold many tasks.
                    table.PrimaryKey("PK_dbo.ClientinfoClientTasks", x => new { x.ClientInfoID, x.TaskID });
                    // Optional link to another row of this same table. The two nullable columns
                    // act as one composite key, and SQL Server only checks it when both are
                    // non-null, so a row with either column null has no linked task. No onDelete
                    // is given, so deleting a linked row is blocked while others still point at
                    // it.
                    table.ForeignKey(
                        name: "FK_dbo.ClientinfoClientTasks_dbo.ClientinfoClientTasks_LinkedTask_ClientInfoID_LinkedTask_TaskID",
                        columns: x => new { x.LinkedTask_ClientInfoID, x.LinkedTask_TaskID },
                        principalTable: "ClientinfoClientTasks",
                        principalColumns: new[] { "ClientInfoID", "TaskID" });
                    // Deleting a client removes its task assignments with it.
                    table.ForeignKey(
                        name: "FK_dbo.ClientinfoClientTasks_dbo.ClientInfoes_ClientInfoID",
                        column: x => x.ClientInfoID,
                        principalTable: "ClientInfoes",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a task removes every client's assignment to it.
                    table.ForeignKey(
                        name: "FK_dbo.ClientinfoClientTasks_dbo.ClientTasks_TaskID",
                        column: x => x.TaskID,
                        principalTable: "ClientTasks",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "dbo.UploadEvents",
                columns: table => new
                {
                    Upload_ID = table.Column<long>(type: "bigint", nullable: false),
                    Event_ID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // Composite key: each event is recorded against a given upload at most once.
                    table.PrimaryKey("PK_dbo.UploadEvents", x => new { x.Upload_ID, x.Event_ID });
                    // Deleting an event or an upload removes the rows that link them.
                    table.ForeignKey(
                        name: "FK_dbo.UploadEvents_dbo.Events_Event_ID",
                        column: x => x.Event_ID,
                        principalTable: "Events",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_dbo.UploadEvents_dbo.Uploads_Upload_ID",
                        column: x => x.Upload_ID,
                        principalTable: "Uploads",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
