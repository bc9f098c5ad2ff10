/*
 * Adds, for the Oracle database context, two tables that map a user identified by an external
 * provider and external id to an organization id or to a group id, each row stamped with a
 * modified time. Up creates both tables and Down drops them again.
 */
using System;
using GrapeCity.Enterprise.Identity.Database;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.Oracle
{
    /// <inheritdoc />
    [DbContext(typeof(OracleISDbContext))]
    [Migration("20220905035319_AddExternalUserRolesAndOrgs")]
    public partial class AddExternalUserRolesAndOrgs : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The constraints callback is empty, so this table gets no primary key, foreign key or
            // index here, and the schema accepts duplicate provider, id and organization rows.
            migrationBuilder.CreateTable(
                name: "external_user_organizations",
                columns: table => new
                {
                    external_provider = table.Column<string>(type: "NVARCHAR2(450)", nullable: false),
                    external_id = table.Column<string>(type: "NVARCHAR2(450)", nullable: false),
                    organization_id = table.Column<string>(type: "NVARCHAR2(450)", nullable: false),
                    modified_time = table.Column<DateTime>(type: "TIMESTAMP(7)", nullable: false)
                },
                constraints: table =>
                {
                });

            // Same layout as the organization table, with group_id in place of organization_id,
            // and likewise no constraints.
            migrationBuilder.CreateTable(
                name: "external_user_roles",
                columns: table => new
                {
                    external_provider = table.Column<string>(type: "NVARCHAR2(450)", nullable: false),
                    external_id = table.Column<string>(type: "NVARCHAR2(450)", nullable: false),
                    group_id = table.Column<string>(type: "NVARCHAR2(450)", nullable: false),
                    modified_time = table.Column<DateTime>(type: "TIMESTAMP(7)", nullable: false)
                },
                constraints: table =>
                {
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Neither table declares a foreign key in this migration, so the two drops can run in
            // either order.
            migrationBuilder.DropTable(
                name: "external_user_organizations");

            migrationBuilder.DropTable(
                name: "external_user_roles");
        }
    }
}
