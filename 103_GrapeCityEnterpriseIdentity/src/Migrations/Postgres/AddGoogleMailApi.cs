/*
 * Applies a PostgreSQL schema change through EF Core: Up adds three sender-related columns to
 * email_settings and creates the google_data key/data table, and Down removes the same objects.
 * The paired designer class records the resulting model snapshot.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.Postgres
{
    public partial class AddGoogleMailApi : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is NOT NULL, so the default of 0 is what lets existing email_settings
            // rows receive a value when the column is added.
            migrationBuilder.AddColumn<int>(
                name: "email_sender_type",
                table: "email_settings",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "google_client_id",
                table: "email_settings",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "google_client_secret",
                table: "email_settings",
                nullable: true);

            // Data is capped at 8000 characters, matching the HasMaxLength(8000) in the model.
            migrationBuilder.CreateTable(
                name: "google_data",
                columns: table => new
                {
                    key = table.Column<string>(nullable: false),
                    data = table.Column<string>(maxLength: 8000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_google_data", x => x.key);
                });
        }

        /// <summary>
        /// Rolling back discards every stored google_data row and the values held in the three
        /// dropped columns.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "google_data");

            migrationBuilder.DropColumn(
                name: "email_sender_type",
                table: "email_settings");

            migrationBuilder.DropColumn(
                name: "google_client_id",
                table: "email_settings");

            migrationBuilder.DropColumn(
                name: "google_client_secret",
                table: "email_settings");
        }
    }
}
