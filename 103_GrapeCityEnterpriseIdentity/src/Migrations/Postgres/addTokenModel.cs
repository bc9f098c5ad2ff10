/*
 * Adds a "tokens" table to the PostgreSQL schema, with a unique index over username, provider and
 * tenant, and drops it again on rollback; the partial designer half records the model snapshot
 * after this step.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

namespace GrapeCity.Enterprise.Identity.Migrations.Postgres
{
    public partial class addTokenModel : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "tokens",
                columns: table => new
                {
                    id = table.Column<string>(nullable: false),
                    provider = table.Column<string>(nullable: true),
                    username = table.Column<string>(nullable: true),
                    tenant_id = table.Column<string>(nullable: true),
                    creation = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_tokens", x => x.id);
                });

            // Allows at most one token row per username, provider and tenant_id triple, though
            // PostgreSQL treats NULLs as distinct, so rows with a null key column are not blocked.
            migrationBuilder.CreateIndex(
                name: "IX_TK_U_P_T",
                table: "tokens",
                columns: new[] { "username", "provider", "tenant_id" },
                unique: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its index, so no separate DropIndex call is needed.
            migrationBuilder.DropTable(
                name: "tokens");
        }

    }
}
