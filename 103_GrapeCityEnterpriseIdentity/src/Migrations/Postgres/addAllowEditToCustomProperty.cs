/*
 * Adds a required boolean allow_user_edit column to customize_properties and removes it on
 * rollback; the other half of this partial class holds the model snapshot that includes the new
 * column.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.Postgres
{
    public partial class addAllowEditToCustomProperty : global::Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        protected override void Up(global::Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Existing rows need the false default because the column is non-nullable.
            migrationBuilder.AddColumn<bool>(
                name: "allow_user_edit",
                table: "customize_properties",
                nullable: false,
                defaultValue: false);
        }
        protected override void Down(global::Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Rollback discards any stored allow_user_edit values.
            migrationBuilder.DropColumn(
                name: "allow_user_edit",
                table: "customize_properties");
        }
    }
}
