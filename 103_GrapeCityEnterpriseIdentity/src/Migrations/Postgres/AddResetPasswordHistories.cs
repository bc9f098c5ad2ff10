/*
 * Applies a PostgreSQL schema change: Up adds an allow_user_reset_password flag to system_configs
 * and creates the email_settings and reset_password_histories tables, and Down removes all three.
 * The other part of this partial class carries the DbContext and Migration attributes and the
 * model snapshot that the change produces.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

namespace GrapeCity.Enterprise.Identity.Migrations.Postgres
{
    public partial class AddResetPasswordHistories : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of true fills every existing system_configs row, because a non-nullable
            // column cannot be added to a populated table without one.
            migrationBuilder.AddColumn<bool>(
                name: "allow_user_reset_password",
                table: "system_configs",
                nullable: false,
                defaultValue: true);

            // The database supplies enable_ssl as false and server_port as 2525 when an insert
            // omits them, but id has no default.
            migrationBuilder.CreateTable(
                name: "email_settings",
                columns: table => new
                {
                    id = table.Column<string>(nullable: false),
                    enable_ssl = table.Column<bool>(nullable: false, defaultValue: false),
                    password = table.Column<string>(nullable: true),
                    sender_email = table.Column<string>(nullable: true),
                    sender_name = table.Column<string>(nullable: true),
                    server_address = table.Column<string>(nullable: true),
                    server_port = table.Column<int>(nullable: false, defaultValue: 2525),
                    user_name = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_email_settings", x => x.id);
                });

            // Only confirm_time and user_id may be null here, and no index or foreign key links
            // user_id to users.
            migrationBuilder.CreateTable(
                name: "reset_password_histories",
                columns: table => new
                {
                    id = table.Column<string>(nullable: false),
                    code = table.Column<string>(nullable: false),
                    confirm_time = table.Column<DateTime>(nullable: true),
                    creation_time = table.Column<DateTime>(nullable: false),
                    email = table.Column<string>(nullable: false),
                    expire_time = table.Column<DateTime>(nullable: false),
                    user_id = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_reset_password_histories", x => x.id);
                });
        }

        /// <summary>
        /// Dropping these tables and the column discards every row and value they hold.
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
