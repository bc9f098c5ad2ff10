/*
 * Defines an Entity Framework Core migration for the Oracle identity context that reshapes one
 * table, sdfsdwer. Up drops column lmkds9k5, renames ten columns and adds two required timestamp
 * columns; Down undoes each of these steps. BuildTargetModel then describes every entity, table,
 * key, index and relationship as they stand once Up has run, and EF Core compares against that
 * description when it works out later schema changes. The migrator calls Up when applying this
 * migration and Down when reverting past it. Both methods only queue operations on the
 * MigrationBuilder, which the Oracle provider turns into SQL, so Up, Down and the target model
 * must stay consistent with each other.
 */
using System;
using GrapeCity.Enterprise.Identity.Database;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.Oracle
{
    /// <summary>
    /// Binds the migration to OracleISDbContext, so EF Core lists and applies it only for that
    /// context. Migrations kept for other contexts or providers do not mix with this one even if
    /// they share a name.
    /// </summary>
    [DbContext(typeof(OracleISDbContext))]
    [Migration("20220816071912_RenameAllColumnsForCustomVisualLicenseModel")]
    public class RenameAllColumnsForCustomVisualLicenseModel : Migration
    {
        /// <summary>
        /// Drops the obsolete column first, then renames, then adds. No name appears as both a
        /// source and a target, and the two added names match neither old nor new column names, so
        /// none of the steps can clash with another. The drop is the only step here that loses
        /// data.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Discards every value held in lmkds9k5; nothing in Up copies them elsewhere first.
            // Down recreates a column with this name but cannot bring the data back.
            migrationBuilder.DropColumn(
                name: "lmkds9k5",
                table: "sdfsdwer");

            // RenameColumn keeps the column's data and type and changes only its name. The target
            // model maps the LicenseKey property to the new name v0s1p.
            migrationBuilder.RenameColumn(
                name: "sv23s",
                table: "sdfsdwer",
                newName: "v0s1p");

            // After this rename the target model reads CVID from kfxrr.
            migrationBuilder.RenameColumn(
                name: "sdd4s",
                table: "sdfsdwer",
                newName: "kfxrr");

            // The new column b2ntv backs the Content property in the target model.
            migrationBuilder.RenameColumn(
                name: "s8djg8l",
                table: "sdfsdwer",
                newName: "b2ntv");

            // The new column jjamj backs the LicenseType property in the target model.
            migrationBuilder.RenameColumn(
                name: "lk98sd",
                table: "sdfsdwer",
                newName: "jjamj");

            // The new column a1ly5 backs RegistrationTimeStr, which stays a text column: the
            // rename does not convert any stored value.
            migrationBuilder.RenameColumn(
                name: "kfj87s",
                table: "sdfsdwer",
                newName: "a1ly5");

            // The new column ndjdo backs the Signature property in the target model.
            migrationBuilder.RenameColumn(
                name: "hg8s7d8",
                table: "sdfsdwer",
                newName: "ndjdo");

            // The new column fz1ia backs the Version property in the target model.
            migrationBuilder.RenameColumn(
                name: "dfv234s",
                table: "sdfsdwer",
                newName: "fz1ia");

            // The new column tz7k9 backs the Name property in the target model.
            migrationBuilder.RenameColumn(
                name: "bd4s5",
                table: "sdfsdwer",
                newName: "tz7k9");

            // This renames the key column. The target model makes os01v the key of the entity
            // stored in sdfsdwer, so the primary key carries on under the new name and no key
            // rebuild is requested.
            migrationBuilder.RenameColumn(
                name: "s3f4ds",
                table: "sdfsdwer",
                newName: "os01v");

            // The new column b4efd backs ExpirationDateStr; as with a1ly5, the value stays stored
            // as text.
            migrationBuilder.RenameColumn(
                name: "n87xjf",
                table: "sdfsdwer",
                newName: "b4efd");

            // Adds amlyw, which the target model maps to ModifyTime. The column is NOT NULL, so
            // rows already in the table need a value. The default new DateTime(1, 1, 1, 0, 0, 0,
            // 0) equals DateTime.MinValue, so every existing row reads back as year 1, January 1,
            // midnight until the application writes a real time. TIMESTAMP(7) keeps seven
            // fractional-second digits, which is 100 ns and matches one .NET tick.
            migrationBuilder.AddColumn<DateTime>(
                name: "amlyw",
                table: "sdfsdwer",
                type: "TIMESTAMP(7)",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            // Adds kg25m, which backs CreateTime, with the same minimum-value default. Rows that
            // existed before Up therefore share that placeholder time and carry no real creation
            // time. Code that sorts or filters on CreateTime sees them as the oldest entries.
            migrationBuilder.AddColumn<DateTime>(
                name: "kg25m",
                table: "sdfsdwer",
                type: "TIMESTAMP(7)",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
        }

        /// <summary>
        /// Reverses Up in the opposite overall order: it removes the added columns, renames the ten
        /// columns back, then recreates the dropped one. Because the two sets of names are
        /// disjoint, the renames here can run in a different order from Up and still give the same
        /// result.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Removing amlyw discards every stored modify time; applying Up again would reset them
            // to the minimum-value default.
            migrationBuilder.DropColumn(
                name: "amlyw",
                table: "sdfsdwer");

            // Removing kg25m discards every stored create time in the same way.
            migrationBuilder.DropColumn(
                name: "kg25m",
                table: "sdfsdwer");

            // Each rename below is the exact inverse of one in Up; together they restore all ten
            // previous column names, and row data stays in place.
            migrationBuilder.RenameColumn(
                name: "v0s1p",
                table: "sdfsdwer",
                newName: "sv23s");

            // Inverse of the bd4s5 to tz7k9 rename in Up.
            migrationBuilder.RenameColumn(
                name: "tz7k9",
                table: "sdfsdwer",
                newName: "bd4s5");

            // Inverse of the hg8s7d8 to ndjdo rename in Up.
            migrationBuilder.RenameColumn(
                name: "ndjdo",
                table: "sdfsdwer",
                newName: "hg8s7d8");

            // Inverse of the sdd4s to kfxrr rename in Up.
            migrationBuilder.RenameColumn(
                name: "kfxrr",
                table: "sdfsdwer",
                newName: "sdd4s");

            // Inverse of the lk98sd to jjamj rename in Up.
            migrationBuilder.RenameColumn(
                name: "jjamj",
                table: "sdfsdwer",
                newName: "lk98sd");

            // Inverse of the dfv234s to fz1ia rename in Up.
            migrationBuilder.RenameColumn(
                name: "fz1ia",
                table: "sdfsdwer",
                newName: "dfv234s");

            // Inverse of the s8djg8l to b2ntv rename in Up.
            migrationBuilder.RenameColumn(
                name: "b2ntv",
                table: "sdfsdwer",
                newName: "s8djg8l");

            // Inverse of the kfj87s to a1ly5 rename in Up.
            migrationBuilder.RenameColumn(
                name: "a1ly5",
                table: "sdfsdwer",
                newName: "kfj87s");

            // Restores the earlier name of the key column; the primary key follows the column
            // through the rename.
            migrationBuilder.RenameColumn(
                name: "os01v",
                table: "sdfsdwer",
                newName: "s3f4ds");

            // Inverse of the n87xjf to b4efd rename in Up.
            migrationBuilder.RenameColumn(
                name: "b4efd",
                table: "sdfsdwer",
                newName: "n87xjf");

            // Recreates lmkds9k5 as a nullable NVARCHAR2(2000). Being nullable, it needs no
            // default, and every existing row gets null in it. The values Up dropped are not
            // restored.
            migrationBuilder.AddColumn<string>(
                name: "lmkds9k5",
                table: "sdfsdwer",
                type: "NVARCHAR2(2000)",
                nullable: true);
        }

        /// <summary>
        /// Describes the full model after Up: first every entity's columns, keys and indexes, then
        /// the relationships between entities, and last the collection and reference navigations on
        /// the principal types. EF Core reads this as the state this migration leaves behind.
        /// Editing it without a matching schema change makes the next computed diff wrong.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // ProductVersion records the EF Core version the model was described with.
            // MaxIdentifierLength 128 tells EF Core to shorten any name it derives itself, such as
            // a constraint or index name, to at most 128 characters.
            modelBuilder
                .HasAnnotation("ProductVersion", "6.0.1")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Sets identity columns as the model-wide default strategy for generated numeric keys.
            // Every key declared in this model is a string property, so the default would only
            // matter for a numeric key added later.
            OracleModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            // Entities are named by full type name string rather than by generic type, so this
            // description does not depend on the current shape of the CLR classes. The property
            // names passed below must still match the CLR members when the model is used.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // Key and indexed string columns use NVARCHAR2(450), while free text elsewhere
                    // uses NVARCHAR2(2000). A composite key of two 450-character columns is 900
                    // characters in all.
                    b.Property<string>("ApiResourceName")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("Type")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("type");

                    // The composite key allows one row per resource name and claim type; inserting
                    // the same pair twice fails at the key. The explicit key name replaces the
                    // name EF Core would derive.
                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_ARC_arname_type");

                    // A non-unique index on the leading key column alone, named explicitly so it
                    // matches the existing database object.
                    b.HasIndex("ApiResourceName")
                        .HasDatabaseName("IX_ARC_arname");

                    // A unique index over the same two columns as the key, kept with its own
                    // database name so the schema stays in step with the existing object.
                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasDatabaseName("IX_ARC_arname_type");

                    // The second argument is the schema. Null means no schema prefix, so Oracle
                    // resolves the table in the connecting user's default schema. The cast picks
                    // the overload that takes a schema string.
                    b.ToTable("api_resource_claims", (string)null);
                });

            // The principal type for resource claims, resource scopes and secrets; those
            // relationships are attached further down, keyed by Name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("display_name");

                    // bool properties map to NUMBER(1), which stores 0 for false and 1 for true.
                    b.Property<bool>("Enabled")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("enabled");

                    b.Property<bool>("Required")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("required");

                    // A single string key; because the dependents cascade on delete, removing a
                    // row here also removes its claims, scopes and secrets.
                    b.HasKey("Name");

                    b.ToTable("api_resources", (string)null);
                });

            // Joins resources to scopes through two foreign keys, one to each side. The composite
            // key stops the same resource and scope pair being linked twice.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("ApiScopeName")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("api_scope_name");

                    b.HasKey("ApiResourceName", "ApiScopeName")
                        .HasName("PK_ARS_arname_asname");

                    b.HasIndex("ApiResourceName")
                        .HasDatabaseName("IX_ARS_arname");

                    // Indexes the second key column on its own, since the composite key only helps
                    // lookups that start with ApiResourceName.
                    b.HasIndex("ApiScopeName")
                        .HasDatabaseName("IX_ARS_asname");

                    b.HasIndex("ApiResourceName", "ApiScopeName")
                        .IsUnique()
                        .HasDatabaseName("IX_ARS_arname_asname");

                    b.ToTable("api_resource_scopes", (string)null);
                });

            // Claims attached to a scope, keyed by scope name and claim type, following the same
            // pattern as resource claims.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.Property<string>("ApiScopeName")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("api_scope_name");

                    b.Property<string>("Type")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("type");

                    b.HasKey("ApiScopeName", "Type")
                        .HasName("PK_ASC_asname_type");

                    b.HasIndex("ApiScopeName")
                        .HasDatabaseName("IX_ASC_asname");

                    b.HasIndex("ApiScopeName", "Type")
                        .IsUnique()
                        .HasDatabaseName("IX_ASC_asname_type");

                    b.ToTable("api_scope_claims", (string)null);
                });

            // The principal type for scope claims and for the resource-scope join rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("display_name");

                    b.Property<bool>("Emphasize")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("emphasize");

                    b.Property<bool>("Required")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("required");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("show_in_discovery_document");

                    b.HasKey("Name");

                    b.ToTable("api_scopes", (string)null);
                });

            // Secrets keyed by resource name and type, so a resource can hold at most one secret
            // of each type.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("Type")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("type");

                    // Created is a non-nullable DateTime, so the column is NOT NULL.
                    b.Property<DateTime>("Created")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("created");

                    b.Property<string>("Description")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("description");

                    // Expiration is DateTime?, so the column accepts null.
                    b.Property<DateTime?>("Expiration")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("expiration");

                    b.Property<string>("Value")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("value");

                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_AS_arname_type");

                    b.HasIndex("ApiResourceName")
                        .HasDatabaseName("IX_AS_arname");

                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasDatabaseName("IX_AS_arname_type");

                    b.ToTable("api_secrets", (string)null);
                });

            // Claim mappings use a single string Id key; uniqueness of Name is enforced by a
            // separate index.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClaimMappingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<bool>("IsBuiltIn")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("is_built_in");

                    // IsRequired makes the column NOT NULL even though string properties are
                    // otherwise nullable in this model.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("name");

                    b.Property<string>("PropName")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("prop_name");

                    b.HasKey("Id");

                    // A unique index, so two mappings cannot share a Name.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasDatabaseName("IX_CM_name");

                    // Not unique, so several mappings may point at the same PropName.
                    b.HasIndex("PropName")
                        .HasDatabaseName("IX_CM_pname");

                    b.ToTable("claim_mappings", (string)null);
                });

            // The composite key allows a single Value per claim Type for each client.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("client_id");

                    b.Property<string>("Type")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("type");

                    b.Property<string>("Value")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("value");

                    // The key name is explicit so the constraint keeps its existing database name.
                    b.HasKey("ClientId", "Type")
                        .HasName("PK_CC_cid_type");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CC_cid");

                    b.HasIndex("ClientId", "Type")
                        .IsUnique()
                        .HasDatabaseName("IX_CC_cid_type");

                    b.ToTable("client_claims", (string)null);
                });

            // Each origin can be listed once per client; the key and the unique index both cover
            // that pair.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("client_id");

                    b.Property<string>("Origin")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("origin");

                    b.HasKey("ClientId", "Origin")
                        .HasName("PK_CCO_cid_origin");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CCO_cid");

                    b.HasIndex("ClientId", "Origin")
                        .IsUnique()
                        .HasDatabaseName("IX_CCO_cid_origin");

                    b.ToTable("client_cors_origins", (string)null);
                });

            // The key constraint name and the index names use different abbreviations; both
            // strings must match the database objects exactly as written.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("client_id");

                    b.Property<string>("GrantType")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("grant_type");

                    b.HasKey("ClientId", "GrantType")
                        .HasName("PK_CGR_cid_gt");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CGT_cid");

                    b.HasIndex("ClientId", "GrantType")
                        .IsUnique()
                        .HasDatabaseName("IX_CGT_cid_gt");

                    b.ToTable("client_grant_types", (string)null);
                });

            // One row per client and provider pair, cascade-deleted with the client.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("client_id");

                    b.Property<string>("Provider")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("provider");

                    b.HasKey("ClientId", "Provider")
                        .HasName("PK_CIR_cid_provd");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CIR_cid");

                    b.HasIndex("ClientId", "Provider")
                        .IsUnique()
                        .HasDatabaseName("IX_CIR_cid_provd");

                    b.ToTable("client_idp_restrictions", (string)null);
                });

            // Holds the client settings that every client-child table depends on through ClientId.
            // All integer settings map to NUMBER(10) and all flags to NUMBER(1).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("client_id");

                    // NUMBER(10) holds ten decimal digits, enough for the full Int32 range of
                    // -2,147,483,648 to 2,147,483,647.
                    b.Property<int>("AbsoluteRefreshTokenLifetime")
                        .HasColumnType("NUMBER(10)")
                        .HasColumnName("abs_refresh_token_lifetime");

                    b.Property<int>("AccessTokenLifetime")
                        .HasColumnType("NUMBER(10)")
                        .HasColumnName("access_token_lifetime");

                    b.Property<int>("AccessTokenType")
                        .HasColumnType("NUMBER(10)")
                        .HasColumnName("access_token_type");

                    b.Property<bool>("AllowAccessTokenViaBrowser")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("allow_access_token_via_browser");

                    b.Property<bool>("AllowOfflineAccess")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("allow_offline_access");

                    b.Property<bool>("AllowPlainTextPkce")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("allow_plain_text_pkce");

                    b.Property<bool>("AllowRememberConsent")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("allow_remember_consent");

                    // The column name is shorter than the property name. Since every column name
                    // here is set explicitly, renaming a CLR property does not by itself rename
                    // its column.
                    b.Property<bool>("AlwaysIncludeUserClaimsInIdToken")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("always_include_user_claims");

                    b.Property<bool>("AlwaysSendClientClaims")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("always_send_client_claims");

                    b.Property<int>("AuthCodeLifetime")
                        .HasColumnType("NUMBER(10)")
                        .HasColumnName("auth_code_lifetime");

                    // ClientName and ClientSecret below are required, so inserting a client with
                    // either one null fails with a NOT NULL error.
                    b.Property<string>("ClientName")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("client_name");

                    b.Property<string>("ClientSecret")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("client_secret");

                    b.Property<string>("ClientUri")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("client_uri");

                    // CreationTime is non-nullable, so the column is NOT NULL.
                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("creation_time");

                    b.Property<string>("CreatorId")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("creator_id");

                    b.Property<string>("Description")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("description");

                    b.Property<bool>("EnableLocalLogin")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("enable_local_login");

                    b.Property<bool>("Enabled")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("enabled");

                    b.Property<int>("IdentityTokenLifetime")
                        .HasColumnType("NUMBER(10)")
                        .HasColumnName("identity_token_lifetime");

                    b.Property<bool>("IncludeJwtId")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("include_jwt_id");

                    b.Property<string>("LogoUri")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("logo_uri");

                    b.Property<bool>("LogoutSessionRequired")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("logout_session_required");

                    b.Property<string>("LogoutUri")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("logout_uri");

                    b.Property<bool>("PrefixClientClaims")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("prefix_client_claims");

                    b.Property<string>("ProtocolType")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("protocol_type");

                    b.Property<int>("RefreshTokenExpirationType")
                        .HasColumnType("NUMBER(10)")
                        .HasColumnName("refresh_token_expiration_type");

                    b.Property<int>("RefreshTokenUsage")
                        .HasColumnType("NUMBER(10)")
                        .HasColumnName("refresh_token_usage");

                    b.Property<bool>("RequireClientSecret")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("require_client_secret");

                    b.Property<bool>("RequireConsent")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("require_consent");

                    b.Property<bool>("RequirePkce")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("require_pkce");

                    b.Property<int>("SlidingRefreshTokenLifetime")
                        .HasColumnType("NUMBER(10)")
                        .HasColumnName("sliding_refresh_token_lifetime");

                    // Another column whose name differs from its property; the mapping must be
                    // preserved if the property changes.
                    b.Property<bool>("UpdateAccessTokenClaimsOnRefresh")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("update_token_claims_on_refresh");

                    // Clients are keyed by ClientId alone; deleting one cascades to claims, CORS
                    // origins, grant types, provider restrictions, redirect URIs, logout URIs and
                    // scopes.
                    b.HasKey("ClientId");

                    b.ToTable("clients", (string)null);
                });

            // The key name uses the prefix CPRU while both indexes use CPLRU; each string must
            // match its database object as written.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("client_id");

                    b.Property<string>("PostLogoutRedirectUri")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("post_logout_redirect_uri");

                    b.HasKey("ClientId", "PostLogoutRedirectUri")
                        .HasName("PK_CPRU_cid_plruri");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CPLRU_cid");

                    b.HasIndex("ClientId", "PostLogoutRedirectUri")
                        .IsUnique()
                        .HasDatabaseName("IX_CPLRU_cid_plruri");

                    b.ToTable("client_logout_redirect_uris", (string)null);
                });

            // One row per client and redirect URI pair. Because the URI is part of the key, it is
            // limited to 450 characters.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("client_id");

                    b.Property<string>("RedirectUri")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("redirect_uri");

                    b.HasKey("ClientId", "RedirectUri")
                        .HasName("PK_CRU_cid_reuri");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CRU_cid");

                    b.HasIndex("ClientId", "RedirectUri")
                        .IsUnique()
                        .HasDatabaseName("IX_CRU_cid_ruri");

                    b.ToTable("client_redirect_uris", (string)null);
                });

            // One row per client and scope pair, cascade-deleted with the client.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("client_id");

                    b.Property<string>("Scope")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("scope");

                    b.HasKey("ClientId", "Scope")
                        .HasName("PK_CS_cid_scope");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CS_cid");

                    b.HasIndex("ClientId", "Scope")
                        .IsUnique()
                        .HasDatabaseName("IX_CS_cid_scope");

                    b.ToTable("client_scopes", (string)null);
                });

            // Allowed values for a custom property, stored in custom_property_values with one row
            // per property and value pair.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.Property<string>("CustomizePropertyId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("customize_property_id");

                    b.Property<string>("Value")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("value");

                    b.HasKey("CustomizePropertyId", "Value")
                        .HasName("PK_CPAV_cpid_value");

                    b.HasIndex("CustomizePropertyId")
                        .HasDatabaseName("IX_CPAV_cpid");

                    b.HasIndex("CustomizePropertyId", "Value")
                        .IsUnique()
                        .HasDatabaseName("IX_CPAV_cpid_value");

                    b.ToTable("custom_property_values", (string)null);
                });

            // The principal type for allowed values and for per-user property values.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<bool>("AllowUserEdit")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("allow_user_edit");

                    b.Property<bool>("Multivalued")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("multivalued");

                    b.Property<string>("Name")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("name");

                    b.Property<bool>("ShowInList")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("show_in_list");

                    b.Property<bool>("ShowInProfile")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("show_in_profile");

                    b.HasKey("Id");

                    // The filter limits the unique check to rows whose name is not null, so many
                    // properties may have no name while named ones must differ.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasDatabaseName("IX_CP_name")
                        .HasFilter("\"name\" IS NOT NULL");

                    b.ToTable("customize_properties", (string)null);
                });

            // This is the entity whose table Up reshapes. Its twelve properties are the ten
            // renamed columns plus the two added ones, and lmkds9k5 is absent, exactly the state
            // Up leaves.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomVisualLicenseStorageModel", b =>
                {
                    // ID maps to os01v, the renamed key column; at 450 characters it matches the
                    // other string keys.
                    b.Property<string>("ID")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("os01v");

                    b.Property<string>("CVID")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("kfxrr");

                    b.Property<string>("Content")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("b2ntv");

                    // CreateTime is non-nullable and maps to kg25m, matching the NOT NULL column
                    // Up adds with the minimum-value default.
                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("kg25m");

                    // Expiration and registration times are plain strings here, so the database
                    // neither checks nor compares them as dates.
                    b.Property<string>("ExpirationDateStr")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("b4efd");

                    b.Property<string>("LicenseKey")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("v0s1p");

                    b.Property<string>("LicenseType")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("jjamj");

                    // ModifyTime maps to amlyw, the other NOT NULL timestamp that Up adds.
                    b.Property<DateTime>("ModifyTime")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("amlyw");

                    b.Property<string>("Name")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("tz7k9");

                    b.Property<string>("RegistrationTimeStr")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("a1ly5");

                    b.Property<string>("Signature")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("ndjdo");

                    b.Property<string>("Version")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("fz1ia");

                    b.HasKey("ID");

                    // Maps the entity to sdfsdwer, the table named in every Up and Down step.
                    b.ToTable("sdfsdwer", (string)null);
                });

            // Login providers are keyed by ProviderName; DataSyncingTime is nullable.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalLoginProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("provider_name");

                    b.Property<DateTime?>("DataSyncingTime")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("data_syncing_time");

                    b.Property<string>("Description")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("description");

                    b.Property<string>("SettingsText")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("settings_text");

                    b.HasKey("ProviderName");

                    b.ToTable("external_login_providers", (string)null);
                });

            // Attributes of an external user, one value per attribute name, cascade-deleted with
            // that user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("external_user_id");

                    b.Property<string>("Name")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("name");

                    b.Property<string>("Value")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("value");

                    b.HasKey("ExternalUserId", "Name")
                        .HasName("PK_EUA_euid_name");

                    b.HasIndex("ExternalUserId")
                        .HasDatabaseName("IX_EUA_euid");

                    b.HasIndex("ExternalUserId", "Name")
                        .IsUnique()
                        .HasDatabaseName("IX_EUA_euid_name");

                    b.ToTable("external_user_attributes", (string)null);
                });

            // ExternalUserId is required, but its index is not unique, so more than one row may
            // carry the same external id.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<string>("ExternalProvider")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("external_provider");

                    b.Property<string>("ExternalUserEmail")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("external_user_email");

                    b.Property<string>("ExternalUserId")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("external_user_id");

                    b.Property<string>("ExternalUserMobile")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("external_user_mobile");

                    b.Property<string>("ExternalUserName")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("external_user_name");

                    b.HasKey("Id");

                    // Plain indexes only; the table holds no unique constraint besides the Id key.
                    b.HasIndex("ExternalUserId")
                        .HasDatabaseName("IX_EU_euid");

                    b.HasIndex("ExternalUserName")
                        .HasDatabaseName("IX_EU_euname");

                    b.ToTable("external_users", (string)null);
                });

            // CustomData and TokenData are byte arrays mapped to BLOB columns.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserTokenModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("create_time");

                    b.Property<byte[]>("CustomData")
                        .HasColumnType("BLOB")
                        .HasColumnName("custom_data");

                    b.Property<string>("Provider")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("provider");

                    b.Property<byte[]>("TokenData")
                        .HasColumnType("BLOB")
                        .HasColumnName("token_data");

                    b.Property<string>("UserId")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.ToTable("external_user_tokens", (string)null);
                });

            // A string key with an NCLOB data column.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GoogleDataModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("key");

                    // HasMaxLength(8000) is kept only as model metadata, because the explicit
                    // NCLOB type overrides the column type EF Core would otherwise derive from the
                    // length.
                    b.Property<string>("Data")
                        .HasMaxLength(8000)
                        .HasColumnType("NCLOB")
                        .HasColumnName("data");

                    b.HasKey("Key");

                    b.ToTable("google_data", (string)null);
                });

            // Grants are keyed by Key and have no secondary indexes in this model.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GrantModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("key");

                    b.Property<string>("ClientId")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("client_id");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("creation_time");

                    // The length limit is 1,048,576, which is 1024 × 1024, recorded on an NCLOB
                    // column.
                    b.Property<string>("Data")
                        .HasMaxLength(1048576)
                        .HasColumnType("NCLOB")
                        .HasColumnName("data");

                    // Expiration is nullable.
                    b.Property<DateTime?>("Expiration")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("expiration");

                    b.Property<string>("SubjectId")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("subject_id");

                    b.Property<string>("Type")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("type");

                    b.HasKey("Key");

                    b.ToTable("grants", (string)null);
                });

            // Groups carry Path and ParentGroupId as plain indexed strings.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("creation_time");

                    b.Property<string>("CreatorId")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("creator_id");

                    b.Property<string>("Name")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("name");

                    b.Property<string>("ParentGroupId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("parent_group_id");

                    b.Property<string>("Path")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("path");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasDatabaseName("IX_G_name");

                    b.HasIndex("ParentGroupId")
                        .HasDatabaseName("IX_G_pgid");

                    // Path is unique among rows where it is not null, so two groups cannot share a
                    // path.
                    b.HasIndex("Path")
                        .IsUnique()
                        .HasDatabaseName("IX_G_path")
                        .HasFilter("\"path\" IS NOT NULL");

                    b.ToTable("groups", (string)null);
                });

            // Claims of an identity resource, one row per resource name and claim type.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.Property<string>("IdentityResourceName")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("identity_resource_name");

                    b.Property<string>("Type")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("type");

                    b.HasKey("IdentityResourceName", "Type")
                        .HasName("PK_IRC_irname_type");

                    b.HasIndex("IdentityResourceName")
                        .HasDatabaseName("IX_IRC_irname");

                    b.HasIndex("IdentityResourceName", "Type")
                        .IsUnique()
                        .HasDatabaseName("IX_IRC_irname_type");

                    b.ToTable("identity_resource_claims", (string)null);
                });

            // The principal type for identity resource claims.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("display_name");

                    b.Property<bool>("Emphasize")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("emphasize");

                    b.Property<bool>("Enabled")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("enabled");

                    b.Property<bool>("Required")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("required");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("show_in_discovery_document");

                    b.HasKey("Name");

                    b.ToTable("identity_resources", (string)null);
                });

            // Temporary data keyed by Key with a BLOB payload and a required expiration time.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityTempDataModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("key");

                    b.Property<byte[]>("Data")
                        .HasColumnType("BLOB")
                        .HasColumnName("data");

                    b.Property<DateTime>("ExpirationTime")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("expiration_time");

                    b.HasKey("Key");

                    b.ToTable("identity_temp_data", (string)null);
                });

            // A separate key-value store with three columns. Its table and column names are used
            // here as they stand, and only its key column is NVARCHAR2(450).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LicenseStorageModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("ffz");

                    b.Property<string>("Content")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("c2a4s5");

                    b.Property<string>("CreationDateStr")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("vew3x");

                    b.HasKey("Key");

                    b.ToTable("stnfc", (string)null);
                });

            // Username has a non-unique index, so several log rows may share a username.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LoginLogModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<int>("ErrorCount")
                        .HasColumnType("NUMBER(10)")
                        .HasColumnName("error_count");

                    b.Property<DateTime>("LastTryTimeUTC")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("last_try_time_utc");

                    b.Property<string>("ProviderId")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("provider_id");

                    b.Property<string>("Username")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("username");

                    b.HasKey("Id");

                    b.HasIndex("Username")
                        .HasDatabaseName("IX_LL_name");

                    b.ToTable("login_logs", (string)null);
                });

            // Permissions are keyed by Name. Order is stored in a column named order, which Oracle
            // needs quoted because the name is a reserved word.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.PermissionModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("name");

                    b.Property<string>("Category")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("category");

                    b.Property<string>("Description")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("enabled");

                    b.Property<bool>("IsCustomPermission")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("is_custom_permission");

                    b.Property<string>("Module")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("module");

                    b.Property<int>("Order")
                        .HasColumnType("NUMBER(10)")
                        .HasColumnName("order");

                    b.HasKey("Name");

                    b.ToTable("permissions", (string)null);
                });

            // Reset records are keyed by Id. Code and Email are required; ConfirmTime is nullable.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ResetPasswordModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<string>("Code")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("code");

                    b.Property<DateTime?>("ConfirmTime")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("confirm_time");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("creation_time");

                    b.Property<string>("Email")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("email");

                    b.Property<DateTime>("ExpireTime")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("expire_time");

                    b.Property<string>("UserId")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.ToTable("reset_password_histories", (string)null);
                });

            // The key starts with InnerRoleId, while the indexes start with ExternalRole, so
            // lookups from either side can use an index.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleMappingModel", b =>
                {
                    b.Property<string>("InnerRoleId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("inner_role_id");

                    b.Property<string>("ExternalRole")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("external_role");

                    b.HasKey("InnerRoleId", "ExternalRole")
                        .HasName("PK_RM_irid_er");

                    b.HasIndex("ExternalRole")
                        .HasDatabaseName("IX_RM_er");

                    b.HasIndex("ExternalRole", "InnerRoleId")
                        .IsUnique()
                        .HasDatabaseName("IX_RM_er_ir");

                    b.ToTable("role_mappings", (string)null);
                });

            // Roles can belong to a tenant through TenantId; that relationship is attached further
            // down.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<bool>("AllowEditPermissions")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("allow_edit_permissions");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("create_time");

                    b.Property<string>("CreatorId")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("creator_id");

                    b.Property<bool>("IsBuiltin")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("is_builtin");

                    b.Property<string>("Name")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("name");

                    b.Property<string>("TenantId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasDatabaseName("IX_R_name");

                    b.HasIndex("TenantId")
                        .HasDatabaseName("IX_R_tntid");

                    // Unique only where both name and tenant_id are set: two roles with the same
                    // name in the same tenant are rejected, while rows with either column null are
                    // outside the check.
                    b.HasIndex("Name", "TenantId")
                        .IsUnique()
                        .HasDatabaseName("IX_R_rname_tntid")
                        .HasFilter("\"name\" IS NOT NULL AND \"tenant_id\" IS NOT NULL");

                    b.ToTable("roles", (string)null);
                });

            // Links roles to permission names, one row per pair, cascade-deleted with the role.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.Property<string>("RoleId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("role_id");

                    b.Property<string>("PermissionName")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("permission_name");

                    b.HasKey("RoleId", "PermissionName")
                        .HasName("PK_RP_rid_pname");

                    b.HasIndex("RoleId")
                        .HasDatabaseName("IX_RP_rid");

                    b.HasIndex("RoleId", "PermissionName")
                        .IsUnique()
                        .HasDatabaseName("IX_RP_rid_pname");

                    b.ToTable("role_permissions", (string)null);
                });

            // Security providers are keyed by name; Ordinal is an int column.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SecurityProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("provider_name");

                    b.Property<string>("Description")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("enabled");

                    b.Property<int>("Ordinal")
                        .HasColumnType("NUMBER(10)")
                        .HasColumnName("ordinal");

                    b.Property<string>("SettingsText")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("settings_text");

                    b.HasKey("ProviderName");

                    b.ToTable("security_providers", (string)null);
                });

            // Name is required. Parent and path are plain strings.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("create_time");

                    b.Property<string>("Description")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("enabled");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("name");

                    b.Property<int>("Order")
                        .HasColumnType("NUMBER(10)")
                        .HasColumnName("order");

                    b.Property<string>("ParentTenantId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("parent_tenant_id");

                    b.Property<string>("Path")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("path");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasDatabaseName("IX_T_name");

                    // Path is unique among non-null values.
                    b.HasIndex("Path")
                        .IsUnique()
                        .HasDatabaseName("IX_T_path")
                        .HasFilter("\"path\" IS NOT NULL");

                    // Under one parent, tenant names must differ. Tenants whose parent_tenant_id
                    // is null fall outside this filtered index, so a null parent does not make a
                    // duplicate name an error.
                    b.HasIndex("ParentTenantId", "Name")
                        .IsUnique()
                        .HasDatabaseName("IX_T_ptid_tname")
                        .HasFilter("\"parent_tenant_id\" IS NOT NULL");

                    b.ToTable("tenants", (string)null);
                });

            // Name is required and unique, so no two tenant properties share a name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("description");

                    b.Property<bool>("Multivalued")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("multivalued");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("name");

                    b.Property<bool>("Required")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("required");

                    b.Property<int>("ValueType")
                        .HasColumnType("NUMBER(10)")
                        .HasColumnName("value_type");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasDatabaseName("IX_TP_name");

                    b.ToTable("tenant_props", (string)null);
                });

            // One restriction row per tenant and property pair, holding two flags.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TenantPropId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("tenant_prop_id");

                    b.Property<bool>("AllowSubTenantEditing")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("allow_sub_tenant_editing");

                    b.Property<bool>("AllowSubTenantViewing")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("allow_sub_tenant_viewing");

                    b.HasKey("TenantId", "TenantPropId")
                        .HasName("PK_TPR_tid_pid");

                    // No database name is given, so EF Core derives this index name from its
                    // conventions.
                    b.HasIndex("TenantPropId");

                    b.HasIndex("TenantId", "TenantPropId")
                        .IsUnique()
                        .HasDatabaseName("IX_TPR_tid_tpid");

                    b.ToTable("tenant_prop_restrictions", (string)null);
                });

            // Uses its own Id key, and the index on TenantId and TenantPropId is not unique, so a
            // tenant may hold several values for one property.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<string>("TenantId")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TenantPropId")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("tenant_prop_id");

                    b.Property<string>("Value")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    b.HasIndex("TenantId")
                        .HasDatabaseName("IX_TPV_tid");

                    b.HasIndex("TenantPropId")
                        .HasDatabaseName("IX_TPV_tpid");

                    b.HasIndex("TenantId", "TenantPropId")
                        .HasDatabaseName("IX_TPV_tid_tpid");

                    b.ToTable("tenant_prop_values", (string)null);
                });

            // All three columns are nullable, and the unique index applies only when all three are
            // set; one settings row per tenant, plugin key and group key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<string>("PluginKey")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("plugin_key");

                    b.Property<byte[]>("Settings")
                        .HasColumnType("BLOB")
                        .HasColumnName("settings");

                    b.Property<string>("SettingsGroupKey")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("settings_group_key");

                    b.Property<string>("TenantId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    b.HasIndex("TenantId", "PluginKey", "SettingsGroupKey")
                        .IsUnique()
                        .HasDatabaseName("IX_TS_tid_pkey_grpkey")
                        .HasFilter("\"tenant_id\" IS NOT NULL AND \"plugin_key\" IS NOT NULL AND \"settings_group_key\" IS NOT NULL");

                    b.ToTable("tenant_settings", (string)null);
                });

            // Tokens are unique per username, provider and tenant when all three are non-null.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.Token", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<DateTime>("Creation")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("creation");

                    b.Property<string>("Provider")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("provider");

                    b.Property<string>("TenantId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("Username")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("username");

                    b.HasKey("Id");

                    b.HasIndex("Username", "Provider", "TenantId")
                        .IsUnique()
                        .HasDatabaseName("IX_TK_U_P_T")
                        .HasFilter("\"username\" IS NOT NULL AND \"provider\" IS NOT NULL AND \"tenant_id\" IS NOT NULL");

                    b.ToTable("tokens", (string)null);
                });

            // UserId is both the key and the foreign key to the user, so each user has at most one
            // avatar row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("user_id");

                    b.Property<byte[]>("Image")
                        .HasColumnType("BLOB")
                        .HasColumnName("image");

                    b.Property<DateTime>("LastModified")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("last_modified");

                    b.HasKey("UserId");

                    b.ToTable("user_avatar", (string)null);
                });

            // One claim value per user and claim name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("user_id");

                    b.Property<string>("Name")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("name");

                    b.Property<string>("Value")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("value");

                    b.HasKey("UserId", "Name")
                        .HasName("PK_UC_uid_cname");

                    b.HasIndex("UserId")
                        .HasDatabaseName("IX_UC_uid");

                    b.HasIndex("UserId", "Name")
                        .IsUnique()
                        .HasDatabaseName("IX_UC_uid_name");

                    b.ToTable("user_claims", (string)null);
                });

            // Keyed by user id and provider, so each such pair has one default tenant value.
            // TenantId here is a 2000-character column rather than the 450 used elsewhere.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserDefaultTenantModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("user_id");

                    b.Property<string>("UserProvider")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("user_provider");

                    b.Property<string>("TenantId")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("tenant_id");

                    b.HasKey("UserId", "UserProvider")
                        .HasName("PK_UDT_uid_uidp");

                    b.HasIndex("UserId", "UserProvider")
                        .IsUnique()
                        .HasDatabaseName("IX_UDT_uid_uidp");

                    b.ToTable("user_default_tenants", (string)null);
                });

            // The key starts with GroupId, and a unique index lists the same two columns starting
            // with UserId for lookups by user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    b.Property<string>("GroupId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("group_id");

                    b.Property<string>("UserId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("user_id");

                    b.HasKey("GroupId", "UserId")
                        .HasName("PK_UG_gid_uid");

                    b.HasIndex("GroupId")
                        .HasDatabaseName("IX_UG_gid");

                    b.HasIndex("UserId")
                        .HasDatabaseName("IX_UG_uid");

                    b.HasIndex("UserId", "GroupId")
                        .IsUnique()
                        .HasDatabaseName("IX_UG_uid_gid");

                    b.ToTable("user_groups", (string)null);
                });

            // ExternalUserId is the key, so each external user maps to at most one inner user,
            // while one inner user may have several external ids.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserMappingModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("external_user_id");

                    b.Property<string>("InnerUserId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("inner_user_id");

                    b.HasKey("ExternalUserId");

                    b.HasIndex("ExternalUserId")
                        .HasDatabaseName("IX_UM_euid");

                    b.HasIndex("InnerUserId")
                        .HasDatabaseName("IX_UM_iuid");

                    b.HasIndex("InnerUserId", "ExternalUserId")
                        .IsUnique()
                        .HasDatabaseName("IX_UM_iuid_euid")
                        .HasFilter("\"inner_user_id\" IS NOT NULL");

                    b.ToTable("user_mappings", (string)null);
                });

            // Users are keyed by Id; email and username have plain indexes.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<string>("Avatar")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("avatar");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("TIMESTAMP(7)")
                        .HasColumnName("creation_time");

                    b.Property<string>("Email")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("email");

                    b.Property<bool>("Enabled")
                        .HasColumnType("NUMBER(1)")
                        .HasColumnName("enabled");

                    b.Property<string>("FirstName")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("first_name");

                    b.Property<string>("FullName")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("full_name");

                    b.Property<string>("LastName")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("last_name");

                    b.Property<string>("Mobile")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("mobile");

                    b.Property<string>("OrganizationIdPath")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("organization_id_path");

                    b.Property<string>("PasswordHash")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("password_hash");

                    b.Property<string>("ProviderId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("provider_id");

                    b.Property<string>("Username")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("username");

                    b.HasKey("Id");

                    b.HasIndex("Email")
                        .HasDatabaseName("IX_U_email");

                    b.HasIndex("Username")
                        .HasDatabaseName("IX_U_name");

                    // Unique where both username and provider_id are set, so a username may repeat
                    // across providers but not within one.
                    b.HasIndex("Username", "ProviderId")
                        .IsUnique()
                        .HasDatabaseName("IX_U_name_pid")
                        .HasFilter("\"username\" IS NOT NULL AND \"provider_id\" IS NOT NULL");

                    b.ToTable("users", (string)null);
                });

            // Per-user property values, each linked to a custom property and a user; both links
            // are required.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("id");

                    b.Property<string>("PropertyId")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("property_id");

                    b.Property<string>("PropertyValue")
                        .HasColumnType("NVARCHAR2(2000)")
                        .HasColumnName("property_value");

                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.HasIndex("PropertyId")
                        .HasDatabaseName("IX_UP_pid");

                    b.HasIndex("UserId")
                        .HasDatabaseName("IX_UP_uid");

                    b.HasIndex("UserId", "PropertyId")
                        .HasDatabaseName("IX_UP_uid_pid");

                    b.ToTable("user_properties", (string)null);
                });

            // One row per user and role pair; separate indexes on each column serve lookups from
            // either side.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("user_id");

                    b.Property<string>("RoleId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("role_id");

                    b.HasKey("UserId", "RoleId")
                        .HasName("PK_UR_uid_rid");

                    b.HasIndex("RoleId")
                        .HasDatabaseName("IX_UR_rid");

                    b.HasIndex("UserId")
                        .HasDatabaseName("IX_UR_uid");

                    b.HasIndex("UserId", "RoleId")
                        .IsUnique()
                        .HasDatabaseName("IX_UR_uid_rid");

                    b.ToTable("user_roles", (string)null);
                });

            // The composite key alone prevents duplicate user and tenant pairs; no extra unique
            // index is declared.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("UserId")
                        .HasColumnType("NVARCHAR2(450)")
                        .HasColumnName("user_id");

                    b.HasKey("TenantId", "UserId")
                        .HasName("PK_UT_tid_uid");

                    b.HasIndex("TenantId")
                        .HasDatabaseName("IX_UT_tid");

                    b.HasIndex("UserId")
                        .HasDatabaseName("IX_UT_uid");

                    b.ToTable("user_tenants", (string)null);
                });

            // Relationships start here. Calling Entity again with the same type name returns the
            // same entity, so these settings add to the columns declared above.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // The string passed to WithMany must name the collection on ApiResourceModel
                    // exactly as declared there. Cascade makes the database delete these claim
                    // rows with their resource.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ARC_ar_uc");

                    b.Navigation("ApiResource");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    // The join entity has two required cascading links, so deleting either a
                    // resource or a scope removes the join rows that use it.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiResourceScopes")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ARS_ar_ars");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("ApiResources")
                        .HasForeignKey("ApiScopeName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ARS_as_ar");

                    b.Navigation("ApiResource");

                    b.Navigation("ApiScope");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    // Ties scope claims to their scope with a cascading delete.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiScopeName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ASC_as_uc");

                    b.Navigation("ApiScope");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    // Ties secrets to their resource with a cascading delete.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_AS_ar_as");

                    b.Navigation("ApiResource");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    // Each of the client-child links below is required and cascading, named with
                    // an explicit FK constraint.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("Claims")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CC_clt_clm");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedCorsOrigins")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CCO_clt_aco");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedGrantTypes")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CGT_clt_agt");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("IdentityProviderRestrictions")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CIR_clt_ipr");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("PostLogoutRedirectUris")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CPLRU_clt_plruri");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("RedirectUris")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CRU_clt_ruri");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedScopes")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CS_clt_as");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    // Deleting a custom property removes its allowed values.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CPAV_cp_av");

                    b.Navigation("CustomizeProperty");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    // Deleting an external user removes its attributes.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", "ExternalUser")
                        .WithMany("ExternalAttrs")
                        .HasForeignKey("ExternalUserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_EUA_eu_ea");

                    b.Navigation("ExternalUser");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", "IdentityResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("IdentityResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_IRC_ir_uc");

                    b.Navigation("IdentityResource");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    // Without IsRequired the link is optional and TenantId may be null. The delete
                    // still cascades, so removing a tenant removes its roles.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantRoles")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_R_tntroles");

                    b.Navigation("Tenant");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    // Deleting a role removes its permission rows.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_RP_role_perm");

                    b.Navigation("Role");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    // A restriction needs both its tenant and its property; deleting either one
                    // removes it.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropRestrictions")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_TPR_tnt_tpr");

                    // The inverse collection is named TenantpropRestrictions with a lowercase p,
                    // and it must match the principal-side navigation spelled the same way.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantpropRestrictions")
                        .HasForeignKey("TenantPropId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_TPR_tprop_tpr");

                    b.Navigation("Tenant");

                    b.Navigation("TenantProp");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    // Values cascade from both their tenant and their property.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_TPV_tnt_tpv");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantPropId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_TPV_tp_tpv");

                    b.Navigation("Tenant");

                    b.Navigation("TenantProp");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    // Optional like the role link: TenantId may be null, and deleting a tenant
                    // removes its settings.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantSettings")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TS_tnt_tsets");

                    b.Navigation("Tenant");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    // A one-to-one link, so HasForeignKey names the dependent type to make
                    // UserAvatarModel the side holding UserId.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserAvatar")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UA_user_uatr");

                    b.Navigation("User");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    // The user's collection of these rows is ExtraClaims.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UC_user_uclm");

                    b.Navigation("User");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    // Group membership cascades from both the group and the user.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", "Group")
                        .WithMany("UserGroups")
                        .HasForeignKey("GroupId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UG_grp_ugrp");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserGroups")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UG_user_ugrp");

                    b.Navigation("Group");

                    b.Navigation("User");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    // A user property cascades from both its custom property and its user.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "Property")
                        .WithMany("UserProperties")
                        .HasForeignKey("PropertyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UP_prop_uprop");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserProperties")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UP_user_uprop");

                    b.Navigation("Property");

                    b.Navigation("User");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    // A user role row cascades from both the role and the user.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("UserRoles")
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UR_role_urole");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserRoles")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UR_user_urole");

                    b.Navigation("Role");

                    b.Navigation("User");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    // A user tenant row cascades from both the tenant and the user.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("UserTenants")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UT_tnt_utnt");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserTenants")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UT_user_utnt");

                    b.Navigation("Tenant");

                    b.Navigation("User");
                });

            // The remaining blocks declare the collection navigations on the principal types; each
            // name matches a WithMany or WithOne string above.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", b =>
                {
                    b.Navigation("ApiResourceScopes");

                    b.Navigation("ApiSecrets");

                    b.Navigation("UserClaims");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", b =>
                {
                    b.Navigation("ApiResources");

                    b.Navigation("UserClaims");
                });

            // Seven collections, one for each client-child relationship above.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Navigation("AllowedCorsOrigins");

                    b.Navigation("AllowedGrantTypes");

                    b.Navigation("AllowedScopes");

                    b.Navigation("Claims");

                    b.Navigation("IdentityProviderRestrictions");

                    b.Navigation("PostLogoutRedirectUris");

                    b.Navigation("RedirectUris");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", b =>
                {
                    b.Navigation("AvailableValues");

                    b.Navigation("UserProperties");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", b =>
                {
                    b.Navigation("ExternalAttrs");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", b =>
                {
                    b.Navigation("UserGroups");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", b =>
                {
                    b.Navigation("UserClaims");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.Navigation("Permissions");

                    b.Navigation("UserRoles");
                });

            // Five collections, matching the tenant links from restrictions, values, roles,
            // settings and user tenants.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
                {
                    b.Navigation("TenantPropRestrictions");

                    b.Navigation("TenantPropValues");

                    b.Navigation("TenantRoles");

                    b.Navigation("TenantSettings");

                    b.Navigation("UserTenants");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", b =>
                {
                    b.Navigation("TenantPropValues");

                    // Matches the lowercase spelling used in the restriction relationship.
                    b.Navigation("TenantpropRestrictions");
                });

            // UserAvatar is the single reference from the one-to-one link; the other five are
            // collections.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserModel", b =>
                {
                    b.Navigation("ExtraClaims");

                    b.Navigation("UserAvatar");

                    b.Navigation("UserGroups");

                    b.Navigation("UserProperties");

                    b.Navigation("UserRoles");

                    b.Navigation("UserTenants");
                });
        }
    }
}
