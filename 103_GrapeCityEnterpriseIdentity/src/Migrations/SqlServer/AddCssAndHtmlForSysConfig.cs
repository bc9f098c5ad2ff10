/*
 * Adds nullable binary css and html columns to the system_configs table, mapped as the byte[] Css
 * and Html properties of SystemConfigModel; Down drops both again.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    public partial class AddCssAndHtmlForSysConfig : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing system_configs rows need no default value.
            migrationBuilder.AddColumn<byte[]>(
                name: "css",
                table: "system_configs",
                nullable: true);

            migrationBuilder.AddColumn<byte[]>(
                name: "html",
                table: "system_configs",
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping discards any stored css and html content.
            migrationBuilder.DropColumn(
                name: "css",
                table: "system_configs");

            migrationBuilder.DropColumn(
                name: "html",
                table: "system_configs");
        }
    }
}
