/*
 * Renames table "$$zz_z" to "stnfc" and its column "$$cas245" to "c2a4s5", and Down undoes each
 * step in the same order. The primary key on "ffz" is dropped before the rename and added back
 * afterward under a name that matches the table.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    public partial class RenameTableNameZzz : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The key is dropped first so it can be recreated as "PK_stnfc" instead of keeping its
            // old name.
            migrationBuilder.DropPrimaryKey(
                name: "PK_$$zz_z",
                table: "$$zz_z");

            migrationBuilder.RenameTable(
                name: "$$zz_z",
                newName: "stnfc");

            // This runs after the table rename, so it refers to the table by its new name.
            migrationBuilder.RenameColumn(
                name: "$$cas245",
                table: "stnfc",
                newName: "c2a4s5");

            migrationBuilder.AddPrimaryKey(
                name: "PK_stnfc",
                table: "stnfc",
                column: "ffz");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropPrimaryKey(
                name: "PK_stnfc",
                table: "stnfc");

            migrationBuilder.RenameTable(
                name: "stnfc",
                newName: "$$zz_z");

            // This runs after the table is renamed back, so it uses the old table name.
            migrationBuilder.RenameColumn(
                name: "c2a4s5",
                table: "$$zz_z",
                newName: "$$cas245");

            migrationBuilder.AddPrimaryKey(
                name: "PK_$$zz_z",
                table: "$$zz_z",
                column: "ffz");
        }
    }
}
