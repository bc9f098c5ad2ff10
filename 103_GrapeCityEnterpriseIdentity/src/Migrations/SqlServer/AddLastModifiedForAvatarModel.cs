/*
 * Adds a required last_modified date column to the user_avatar table when applied, and removes it
 * when reverted.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    public partial class AddLastModifiedForAvatarModel : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column allows no nulls, so every existing avatar row is filled with this
            // default, the smallest DateTime value.
            migrationBuilder.AddColumn<DateTime>(
                name: "last_modified",
                table: "user_avatar",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverting discards all stored modification times.
            migrationBuilder.DropColumn(
                name: "last_modified",
                table: "user_avatar");
        }
    }
}
