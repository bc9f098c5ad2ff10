/*
 * Adds a nullable full_name column to the users table when upgrading, and removes it when rolling
 * back.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    public partial class AddFullNameForUserModel : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Being nullable, the column can be added to existing rows without a default value.
            migrationBuilder.AddColumn<string>(
                name: "full_name",
                table: "users",
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes any full names already stored.
            migrationBuilder.DropColumn(
                name: "full_name",
                table: "users");
        }
    }
}
