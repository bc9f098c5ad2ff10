/*
 * Adds the schema for password resets on Oracle. Up adds a required reset switch to system_configs
 * and creates the email_settings and reset_password_histories tables, each keyed by a string id.
 * Down removes them again. The attributes bind the migration to OracleISDbContext so EF Core
 * applies it with that context.
 */
using System;
using GrapeCity.Enterprise.Identity.Database;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.Oracle
{
    [DbContext(typeof(OracleISDbContext))]
    [Migration("20200110071602_AddResetPasswordHistories")]
    public partial class AddResetPasswordHistories : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the default of true is what fills rows that already
            // exist when the column is added.
            migrationBuilder.AddColumn<bool>(
                name: "allow_user_reset_password",
                table: "system_configs",
                nullable: false,
                defaultValue: true);

            // Inserts that leave out server_port or enable_ssl get 2525 and false from the
            // database defaults.
            migrationBuilder.CreateTable(
                name: "email_settings",
                columns: table => new
                {
                    id = table.Column<string>(nullable: false),
                    sender_name = table.Column<string>(nullable: true),
                    sender_email = table.Column<string>(nullable: true),
                    server_address = table.Column<string>(nullable: true),
                    server_port = table.Column<int>(nullable: false, defaultValue: 2525),
                    enable_ssl = table.Column<bool>(nullable: false, defaultValue: false),
                    user_name = table.Column<string>(nullable: true),
                    password = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_email_settings", x => x.id);
                });

            // email, code, creation_time and expire_time are required. user_id and confirm_time
            // may be null.
            migrationBuilder.CreateTable(
                name: "reset_password_histories",
                columns: table => new
                {
                    id = table.Column<string>(nullable: false),
                    email = table.Column<string>(nullable: false),
                    code = table.Column<string>(nullable: false),
                    user_id = table.Column<string>(nullable: true),
                    creation_time = table.Column<DateTime>(nullable: false),
                    confirm_time = table.Column<DateTime>(nullable: true),
                    expire_time = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_reset_password_histories", x => x.id);
                });
        }

        /// <summary>
        /// Reverses Up: both tables are dropped first, then the column. The tables have no foreign
        /// keys, so the two drops work in either order.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "email_settings");

            migrationBuilder.DropTable(
                name: "reset_password_histories");

            migrationBuilder.DropColumn(
                name: "allow_user_reset_password",
                table: "system_configs");
        }
    }
}
