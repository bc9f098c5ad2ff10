/*
 * Up creates the "tokens" table and then a unique index over its username and provider columns, so
 * the index is built only after its table exists; Down drops the table.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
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
                    // The id column is the only key, and it is declared non-nullable.
                    table.PrimaryKey("PK_tokens", x => x.id);
                });

            // Any two rows with the same username and provider make this unique index fail.
            migrationBuilder.CreateIndex(
                name: "IX_TK_U_P",
                table: "tokens",
                columns: new[] { "username", "provider" },
                unique: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes the IX_TK_U_P index.
            migrationBuilder.DropTable(
                name: "tokens");
        }
    }
}
