/*
 * Entity Framework Core migration that adds a tokens table keyed by a string id, and removes it
 * again on rollback.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    public partial class addTokenEntity : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "tokens",
                columns: table => new
                {
                    id = table.Column<string>(nullable: false),
                    username = table.Column<string>(nullable: true),
                    provider = table.Column<string>(nullable: true),
                    creation = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_tokens", x => x.id);
                });

            // The filter limits uniqueness to rows where both username and provider are set, so
            // rows with a null in either column may repeat the pair freely.
            migrationBuilder.CreateIndex(
                name: "IX_TK_U_P",
                table: "tokens",
                columns: new[] { "username", "provider" },
                unique: true,
                filter: "[username] IS NOT NULL AND [provider] IS NOT NULL");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes IX_TK_U_P, so Down needs no separate index drop.
            migrationBuilder.DropTable(
                name: "tokens");
        }
    }
}
