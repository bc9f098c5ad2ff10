/*
 * Builds four tables in a SQL Server migration's Up step. The first maps inner role ids to
 * external role names. The other three attach claim types, secrets and scope names to an API
 * resource by its name. Each table is keyed on a pair of string columns. The three child tables
 * hold cascading foreign keys to api_resources, and the scope table also points to api_scopes, so
 * both tables must already exist when these statements run.
 */
using System;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    public partial class Initialize : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "role_mappings",
                columns: table => new
                {
                    inner_role_id = table.Column<string>(nullable: false),
                    external_role = table.Column<string>(nullable: false)
                },
                constraints: table =>
                {
                    // The pair is the key, so one inner role can map to several external roles and
                    // one external role to several inner roles, but the same pair can't be stored
                    // twice.
                    table.PrimaryKey("PK_role_mappings", x => new { x.inner_role_id, x.external_role });
                });

            migrationBuilder.CreateTable(
                name: "api_resource_claims",
                columns: table => new
                {
                    api_resource_name = table.Column<string>(nullable: false),
                    type = table.Column<string>(nullable: false)
                },
                constraints: table =>
                {
                    // A resource can list a given claim type only once, and deleting the
                    // api_resources row removes its claims through the cascade below.
                    table.PrimaryKey("PK_api_resource_claims", x => new { x.api_resource_name, x.type });
                    table.ForeignKey(
                        name: "FK_api_resource_claims_api_resources_api_resource_name",
                        column: x => x.api_resource_name,
                        principalTable: "api_resources",
                        principalColumn: "name",
                        onDelete: ReferentialAction.Cascade);
                });

            // SQL Server fills id as an identity value, but id is not part of the primary key set
            // further down.
            migrationBuilder.CreateTable(
                name: "api_secrets",
                columns: table => new
                {
                    id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn),
                    api_resource_name = table.Column<string>(nullable: false),
                    expiration = table.Column<DateTime>(nullable: true),
                    hash_type = table.Column<string>(maxLength: 250, nullable: false),
                    value = table.Column<string>(nullable: false),
                    type = table.Column<string>(maxLength: 250, nullable: false)
                },
                constraints: table =>
                {
                    // Keying on resource name and type allows a resource at most one secret per
                    // type, whatever its value, hash type or expiration.
                    table.PrimaryKey("PK_api_secrets", x => new { x.api_resource_name, x.type });
                    table.ForeignKey(
                        name: "FK_api_secrets_api_resources_api_resource_name",
                        column: x => x.api_resource_name,
                        principalTable: "api_resources",
                        principalColumn: "name",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "api_resource_scopes",
                columns: table => new
                {
                    api_resource_name = table.Column<string>(nullable: false),
                    api_scope_name = table.Column<string>(nullable: false)
                },
                constraints: table =>
                {
                    // Rows link resources and scopes many-to-many, and each link pair is unique.
                    table.PrimaryKey("PK_api_resource_scopes", x => new { x.api_resource_name, x.api_scope_name });
                    table.ForeignKey(
                        name: "FK_api_resource_scopes_api_resources_api_resource_name",
                        column: x => x.api_resource_name,
                        principalTable: "api_resources",
                        principalColumn: "name",
                        onDelete: ReferentialAction.Cascade);
                    // With this second cascade, deleting a scope from api_scopes also drops it
                    // from every resource that listed it, just as deleting a resource drops its
                    // links.
                    table.ForeignKey(
                        name: "FK_api_resource_scopes_api_scopes_api_scope_name",
                        column: x => x.api_scope_name,
                        principalTable: "api_scopes",
                        principalColumn: "name",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
