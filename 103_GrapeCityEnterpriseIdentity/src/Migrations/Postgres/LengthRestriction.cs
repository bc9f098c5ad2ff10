/*
 * Renames the PostgreSQL schema's constraints, indexes, three tables and three columns to short
 * names, and caps the grants data column at 8000 characters. Up first drops the foreign keys and
 * composite primary keys, then renames the tables, indexes and columns, alters the column, and
 * finally re-creates the same keys under new names. Down runs the same steps in reverse and
 * restores every earlier name. Drops name the tables as they are before the rename and re-adds
 * name them as they are after it, so the order of the phases matters. The paired BuildTargetModel
 * snapshot records the end state.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.Postgres
{
    public partial class LengthRestriction : Migration
    {
        /// <summary>
        /// Moves the schema forward by dropping and re-creating keys to rename them. No key changes
        /// its columns or its delete rule, so the rows in these tables are checked against the same
        /// rules before and after. The one data-facing change is the length limit on grants.data.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Foreign keys are dropped first because MigrationBuilder has no operation that
            // renames a key constraint. Each one is re-created under its short name in the
            // AddForeignKey phase near the end of Up. Between this drop and that re-add, the
            // database does not enforce these references.
            migrationBuilder.DropForeignKey(
                name: "FK_api_resource_claims_api_resources_api_resource_name",
                table: "api_resource_claims");

            // api_resource_scopes has two foreign keys, one to api_resources and one to
            // api_scopes, so both are dropped here. Both come back later as FK_ARS_ar_ars and
            // FK_ARS_as_ar, still with cascade delete.
            migrationBuilder.DropForeignKey(
                name: "FK_api_resource_scopes_api_resources_api_resource_name",
                table: "api_resource_scopes");

            migrationBuilder.DropForeignKey(
                name: "FK_api_resource_scopes_api_scopes_api_scope_name",
                table: "api_resource_scopes");

            migrationBuilder.DropForeignKey(
                name: "FK_api_scope_claims_api_scopes_api_scope_name",
                table: "api_scope_claims");

            migrationBuilder.DropForeignKey(
                name: "FK_api_secrets_api_resources_api_resource_name",
                table: "api_secrets");

            migrationBuilder.DropForeignKey(
                name: "FK_client_claims_clients_client_id",
                table: "client_claims");

            migrationBuilder.DropForeignKey(
                name: "FK_client_cors_origins_clients_client_id",
                table: "client_cors_origins");

            migrationBuilder.DropForeignKey(
                name: "FK_client_grant_types_clients_client_id",
                table: "client_grant_types");

            // This table is renamed to client_idp_restrictions further down, so the drop has to
            // use the current table name. If this drop were moved after the RenameTable call, the
            // table lookup would miss and the migration would fail at this step.
            migrationBuilder.DropForeignKey(
                name: "FK_client_identity_provider_restrictions_clients_client_id",
                table: "client_identity_provider_restrictions");

            migrationBuilder.DropForeignKey(
                name: "FK_client_post_logout_redirect_uris_clients_client_id",
                table: "client_post_logout_redirect_uris");

            migrationBuilder.DropForeignKey(
                name: "FK_client_redirect_uris_clients_client_id",
                table: "client_redirect_uris");

            migrationBuilder.DropForeignKey(
                name: "FK_client_scopes_clients_client_id",
                table: "client_scopes");

            // The tilde is part of the stored constraint name and must be given exactly, because
            // the drop matches by name. The full generated name would exceed the 63-character
            // identifier limit that the model snapshot declares. The stored form is cut to that
            // limit and ends in this marker.
            migrationBuilder.DropForeignKey(
                name: "FK_customize_property_available_values_customize_properties_cu~",
                table: "customize_property_available_values");

            migrationBuilder.DropForeignKey(
                name: "FK_external_user_attributes_external_users_external_user_id",
                table: "external_user_attributes");

            // This is another constraint name stored in tilde-shortened form. It has to match the
            // database byte for byte, or the drop cannot find the constraint.
            migrationBuilder.DropForeignKey(
                name: "FK_identity_resource_claims_identity_resources_identity_resour~",
                table: "identity_resource_claims");

            migrationBuilder.DropForeignKey(
                name: "FK_role_permissions_roles_role_id",
                table: "role_permissions");

            // tenant_prop_values references both tenants and tenant_props, so two constraints are
            // dropped here. They return as FK_TPV_tnt_tpv and FK_TPV_tp_tpv.
            migrationBuilder.DropForeignKey(
                name: "FK_tenant_prop_values_tenants_tenant_id",
                table: "tenant_prop_values");

            migrationBuilder.DropForeignKey(
                name: "FK_tenant_prop_values_tenant_props_tenant_prop_id",
                table: "tenant_prop_values");

            migrationBuilder.DropForeignKey(
                name: "FK_user_claims_users_user_id",
                table: "user_claims");

            migrationBuilder.DropForeignKey(
                name: "FK_user_groups_groups_group_id",
                table: "user_groups");

            migrationBuilder.DropForeignKey(
                name: "FK_user_groups_users_user_id",
                table: "user_groups");

            migrationBuilder.DropForeignKey(
                name: "FK_user_properties_customize_properties_property_id",
                table: "user_properties");

            migrationBuilder.DropForeignKey(
                name: "FK_user_properties_users_user_id",
                table: "user_properties");

            migrationBuilder.DropForeignKey(
                name: "FK_user_roles_roles_role_id",
                table: "user_roles");

            migrationBuilder.DropForeignKey(
                name: "FK_user_roles_users_user_id",
                table: "user_roles");

            // user_tenants also has two foreign keys. The user_id one points at users.id, and
            // user_id is also this table's own single-column key, which this migration leaves in
            // place.
            migrationBuilder.DropForeignKey(
                name: "FK_user_tenants_tenants_tenant_id",
                table: "user_tenants");

            migrationBuilder.DropForeignKey(
                name: "FK_user_tenants_users_user_id",
                table: "user_tenants");

            // The composite primary keys are dropped only to give them new names. Every
            // AddPrimaryKey later in Up uses the same column list in the same order. Single-column
            // keys, such as those of clients, users and user_tenants, are not in this list and
            // keep their names.
            migrationBuilder.DropPrimaryKey(
                name: "PK_user_roles",
                table: "user_roles");

            migrationBuilder.DropPrimaryKey(
                name: "PK_user_properties",
                table: "user_properties");

            migrationBuilder.DropPrimaryKey(
                name: "PK_user_groups",
                table: "user_groups");

            migrationBuilder.DropPrimaryKey(
                name: "PK_user_claims",
                table: "user_claims");

            migrationBuilder.DropPrimaryKey(
                name: "PK_tenant_prop_values",
                table: "tenant_prop_values");

            migrationBuilder.DropPrimaryKey(
                name: "PK_role_permissions",
                table: "role_permissions");

            // role_mappings has no foreign key in this schema, so only its primary key needs
            // renaming. Its two indexes are renamed separately further down.
            migrationBuilder.DropPrimaryKey(
                name: "PK_role_mappings",
                table: "role_mappings");

            migrationBuilder.DropPrimaryKey(
                name: "PK_identity_resource_claims",
                table: "identity_resource_claims");

            migrationBuilder.DropPrimaryKey(
                name: "PK_external_user_attributes",
                table: "external_user_attributes");

            migrationBuilder.DropPrimaryKey(
                name: "PK_client_scopes",
                table: "client_scopes");

            migrationBuilder.DropPrimaryKey(
                name: "PK_client_redirect_uris",
                table: "client_redirect_uris");

            migrationBuilder.DropPrimaryKey(
                name: "PK_client_grant_types",
                table: "client_grant_types");

            migrationBuilder.DropPrimaryKey(
                name: "PK_client_cors_origins",
                table: "client_cors_origins");

            migrationBuilder.DropPrimaryKey(
                name: "PK_client_claims",
                table: "client_claims");

            migrationBuilder.DropPrimaryKey(
                name: "PK_api_secrets",
                table: "api_secrets");

            migrationBuilder.DropPrimaryKey(
                name: "PK_api_scope_claims",
                table: "api_scope_claims");

            migrationBuilder.DropPrimaryKey(
                name: "PK_api_resource_scopes",
                table: "api_resource_scopes");

            migrationBuilder.DropPrimaryKey(
                name: "PK_api_resource_claims",
                table: "api_resource_claims");

            // These three primary key drops cover the tables that are renamed next. They name the
            // old tables, so they must run before the RenameTable calls. Their replacements are
            // added under the new table names.
            migrationBuilder.DropPrimaryKey(
                name: "PK_customize_property_available_values",
                table: "customize_property_available_values");

            migrationBuilder.DropPrimaryKey(
                name: "PK_client_post_logout_redirect_uris",
                table: "client_post_logout_redirect_uris");

            migrationBuilder.DropPrimaryKey(
                name: "PK_client_identity_provider_restrictions",
                table: "client_identity_provider_restrictions");

            // PostgreSQL renames a table in place, and the rows and indexes go with it. The index
            // names stay as they were, which is why the RenameIndex calls for this table further
            // down pass the new table name with the old index name.
            migrationBuilder.RenameTable(
                name: "customize_property_available_values",
                newName: "custom_property_values");

            // After this rename, the table matches the "client_logout_redirect_uris" name that the
            // snapshot maps ClientPostLogoutRedirectUriModel to. The column
            // post_logout_redirect_uri keeps its longer name.
            migrationBuilder.RenameTable(
                name: "client_post_logout_redirect_uris",
                newName: "client_logout_redirect_uris");

            // This is the last of the three table renames. All index and key operations on this
            // table after this point must use client_idp_restrictions.
            migrationBuilder.RenameTable(
                name: "client_identity_provider_restrictions",
                newName: "client_idp_restrictions");

            // Index renames touch only the name. The indexed columns, uniqueness and stored
            // entries are unchanged. This one is a unique index over username and provider_id, so
            // the same username can appear once per provider.
            migrationBuilder.RenameIndex(
                name: "IX_users_username_provider_id",
                table: "users",
                newName: "IX_U_name_pid");

            // This rename keeps the unique index over email plus provider_id. For example, one
            // address can still exist for two different provider_id values, but not twice for the
            // same one.
            migrationBuilder.RenameIndex(
                name: "IX_users_email_provider_id",
                table: "users",
                newName: "IX_U_email_pid");

            migrationBuilder.RenameIndex(
                name: "IX_users_username",
                table: "users",
                newName: "IX_U_name");

            migrationBuilder.RenameIndex(
                name: "IX_users_email",
                table: "users",
                newName: "IX_U_email");

            // This is the only index on user_tenants that is renamed. The table's primary key on
            // user_id is left with its current name.
            migrationBuilder.RenameIndex(
                name: "IX_user_tenants_tenant_id",
                table: "user_tenants",
                newName: "IX_UT_tid");

            migrationBuilder.RenameIndex(
                name: "IX_user_roles_user_id_role_id",
                table: "user_roles",
                newName: "IX_UR_uid_rid");

            migrationBuilder.RenameIndex(
                name: "IX_user_roles_user_id",
                table: "user_roles",
                newName: "IX_UR_uid");

            migrationBuilder.RenameIndex(
                name: "IX_user_roles_role_id",
                table: "user_roles",
                newName: "IX_UR_rid");

            // Only the two user_id-based indexes on user_properties are renamed. The snapshot
            // declares the property_id index without a name, so it keeps the name it already has.
            migrationBuilder.RenameIndex(
                name: "IX_user_properties_user_id_property_id",
                table: "user_properties",
                newName: "IX_UP_uid_pid");

            migrationBuilder.RenameIndex(
                name: "IX_user_properties_user_id",
                table: "user_properties",
                newName: "IX_UP_uid");

            // user_mappings has three indexes renamed. The composite one is unique over
            // inner_user_id plus external_user_id, in that column order.
            migrationBuilder.RenameIndex(
                name: "IX_user_mappings_inner_user_id_external_user_id",
                table: "user_mappings",
                newName: "IX_UM_iuid_euid");

            migrationBuilder.RenameIndex(
                name: "IX_user_mappings_inner_user_id",
                table: "user_mappings",
                newName: "IX_UM_iuid");

            migrationBuilder.RenameIndex(
                name: "IX_user_mappings_external_user_id",
                table: "user_mappings",
                newName: "IX_UM_euid");

            // This unique index lists user_id before group_id, while the table's primary key lists
            // group_id first. Both orders are kept as they are, so lookups that start with either
            // column can use an index.
            migrationBuilder.RenameIndex(
                name: "IX_user_groups_user_id_group_id",
                table: "user_groups",
                newName: "IX_UG_uid_gid");

            migrationBuilder.RenameIndex(
                name: "IX_user_groups_user_id",
                table: "user_groups",
                newName: "IX_UG_uid");

            migrationBuilder.RenameIndex(
                name: "IX_user_groups_group_id",
                table: "user_groups",
                newName: "IX_UG_gid");

            migrationBuilder.RenameIndex(
                name: "IX_user_claims_user_id_name",
                table: "user_claims",
                newName: "IX_UC_uid_name");

            migrationBuilder.RenameIndex(
                name: "IX_user_claims_user_id",
                table: "user_claims",
                newName: "IX_UC_uid");

            // The unique index on tenants.name is renamed but stays unique. A second tenant with
            // an existing name is still rejected.
            migrationBuilder.RenameIndex(
                name: "IX_tenants_name",
                table: "tenants",
                newName: "IX_T_name");

            migrationBuilder.RenameIndex(
                name: "IX_tenant_props_name",
                table: "tenant_props",
                newName: "IX_TP_name");

            // Only the composite unique index on tenant_prop_values is renamed. The snapshot gives
            // its tenant_prop_id index no name, so that index is left alone, the same as
            // user_properties' property_id index.
            migrationBuilder.RenameIndex(
                name: "IX_tenant_prop_values_tenant_id_tenant_prop_id",
                table: "tenant_prop_values",
                newName: "IX_TPV_tid_tpid");

            migrationBuilder.RenameIndex(
                name: "IX_roles_name",
                table: "roles",
                newName: "IX_R_name");

            migrationBuilder.RenameIndex(
                name: "IX_role_permissions_role_id_permission_name",
                table: "role_permissions",
                newName: "IX_RP_rid_pname");

            migrationBuilder.RenameIndex(
                name: "IX_role_permissions_role_id",
                table: "role_permissions",
                newName: "IX_RP_rid");

            // The unique index on role_mappings starts with external_role, while its primary key
            // starts with inner_role_id. The same pair is covered in both orders.
            migrationBuilder.RenameIndex(
                name: "IX_role_mappings_external_role_inner_role_id",
                table: "role_mappings",
                newName: "IX_RM_er_ir");

            migrationBuilder.RenameIndex(
                name: "IX_role_mappings_external_role",
                table: "role_mappings",
                newName: "IX_RM_er");

            // login_logs has a single, non-unique username index, renamed here. The table's key is
            // untouched.
            migrationBuilder.RenameIndex(
                name: "IX_login_logs_username",
                table: "login_logs",
                newName: "IX_LL_name");

            migrationBuilder.RenameIndex(
                name: "IX_identity_resource_claims_identity_resource_name_type",
                table: "identity_resource_claims",
                newName: "IX_IRC_irname_type");

            migrationBuilder.RenameIndex(
                name: "IX_identity_resource_claims_identity_resource_name",
                table: "identity_resource_claims",
                newName: "IX_IRC_irname");

            // groups.path keeps its unique constraint under the new name, so two groups still
            // cannot share a path. The name and parent_group_id indexes that follow stay
            // non-unique.
            migrationBuilder.RenameIndex(
                name: "IX_groups_path",
                table: "groups",
                newName: "IX_G_path");

            migrationBuilder.RenameIndex(
                name: "IX_groups_parent_group_id",
                table: "groups",
                newName: "IX_G_pgid");

            migrationBuilder.RenameIndex(
                name: "IX_groups_name",
                table: "groups",
                newName: "IX_G_name");

            // external_users has two non-unique indexes, on external_user_name and
            // external_user_id. Both are renamed while the table's id key stays as it is.
            migrationBuilder.RenameIndex(
                name: "IX_external_users_external_user_name",
                table: "external_users",
                newName: "IX_EU_euname");

            migrationBuilder.RenameIndex(
                name: "IX_external_users_external_user_id",
                table: "external_users",
                newName: "IX_EU_euid");

            migrationBuilder.RenameIndex(
                name: "IX_external_user_attributes_external_user_id_name",
                table: "external_user_attributes",
                newName: "IX_EUA_euid_name");

            migrationBuilder.RenameIndex(
                name: "IX_external_user_attributes_external_user_id",
                table: "external_user_attributes",
                newName: "IX_EUA_euid");

            // The unique index on customize_properties.name is renamed. This table is the
            // principal for both the renamed custom_property_values table and user_properties.
            migrationBuilder.RenameIndex(
                name: "IX_customize_properties_name",
                table: "customize_properties",
                newName: "IX_CP_name");

            // Column renames in PostgreSQL keep the data, type and nullability. Only the clients
            // table has columns renamed, and each new name matches the column name the snapshot
            // gives to the corresponding ClientModel property.
            migrationBuilder.RenameColumn(
                name: "update_access_token_claims_on_refresh",
                table: "clients",
                newName: "update_token_claims_on_refresh");

            migrationBuilder.RenameColumn(
                name: "always_include_user_claims_in_id_token",
                table: "clients",
                newName: "always_include_user_claims");

            // After this rename, AbsoluteRefreshTokenLifetime maps to abs_refresh_token_lifetime.
            // Any raw SQL that uses the old column name stops working once this step has run.
            migrationBuilder.RenameColumn(
                name: "absolute_refresh_token_lifetime",
                table: "clients",
                newName: "abs_refresh_token_lifetime");

            // The renames now move on to the client child tables. None of them is renamed, so the
            // current table names are used here.
            migrationBuilder.RenameIndex(
                name: "IX_client_scopes_client_id_scope",
                table: "client_scopes",
                newName: "IX_CS_cid_scope");

            migrationBuilder.RenameIndex(
                name: "IX_client_scopes_client_id",
                table: "client_scopes",
                newName: "IX_CS_cid");

            migrationBuilder.RenameIndex(
                name: "IX_client_redirect_uris_client_id_redirect_uri",
                table: "client_redirect_uris",
                newName: "IX_CRU_cid_ruri");

            migrationBuilder.RenameIndex(
                name: "IX_client_redirect_uris_client_id",
                table: "client_redirect_uris",
                newName: "IX_CRU_cid");

            migrationBuilder.RenameIndex(
                name: "IX_client_grant_types_client_id_grant_type",
                table: "client_grant_types",
                newName: "IX_CGT_cid_gt");

            migrationBuilder.RenameIndex(
                name: "IX_client_grant_types_client_id",
                table: "client_grant_types",
                newName: "IX_CGT_cid");

            migrationBuilder.RenameIndex(
                name: "IX_client_cors_origins_client_id_origin",
                table: "client_cors_origins",
                newName: "IX_CCO_cid_origin");

            migrationBuilder.RenameIndex(
                name: "IX_client_cors_origins_client_id",
                table: "client_cors_origins",
                newName: "IX_CCO_cid");

            migrationBuilder.RenameIndex(
                name: "IX_client_claims_client_id_type",
                table: "client_claims",
                newName: "IX_CC_cid_type");

            migrationBuilder.RenameIndex(
                name: "IX_client_claims_client_id",
                table: "client_claims",
                newName: "IX_CC_cid");

            // claim_mappings.name keeps its unique index and prop_name keeps its non-unique one.
            // Only the names change.
            migrationBuilder.RenameIndex(
                name: "IX_claim_mappings_prop_name",
                table: "claim_mappings",
                newName: "IX_CM_pname");

            migrationBuilder.RenameIndex(
                name: "IX_claim_mappings_name",
                table: "claim_mappings",
                newName: "IX_CM_name");

            // The unique pair (api_resource_name, type) on api_secrets survives the rename. For
            // example, a resource can have one secret per type value.
            migrationBuilder.RenameIndex(
                name: "IX_api_secrets_api_resource_name_type",
                table: "api_secrets",
                newName: "IX_AS_arname_type");

            migrationBuilder.RenameIndex(
                name: "IX_api_secrets_api_resource_name",
                table: "api_secrets",
                newName: "IX_AS_arname");

            migrationBuilder.RenameIndex(
                name: "IX_api_scope_claims_api_scope_name_type",
                table: "api_scope_claims",
                newName: "IX_ASC_asname_type");

            migrationBuilder.RenameIndex(
                name: "IX_api_scope_claims_api_scope_name",
                table: "api_scope_claims",
                newName: "IX_ASC_asname");

            // api_resource_scopes has three indexes: the unique pair and one index on each column.
            // All three are renamed here.
            migrationBuilder.RenameIndex(
                name: "IX_api_resource_scopes_api_resource_name_api_scope_name",
                table: "api_resource_scopes",
                newName: "IX_ARS_arname_asname");

            migrationBuilder.RenameIndex(
                name: "IX_api_resource_scopes_api_scope_name",
                table: "api_resource_scopes",
                newName: "IX_ARS_asname");

            migrationBuilder.RenameIndex(
                name: "IX_api_resource_scopes_api_resource_name",
                table: "api_resource_scopes",
                newName: "IX_ARS_arname");

            migrationBuilder.RenameIndex(
                name: "IX_api_resource_claims_api_resource_name_type",
                table: "api_resource_claims",
                newName: "IX_ARC_arname_type");

            migrationBuilder.RenameIndex(
                name: "IX_api_resource_claims_api_resource_name",
                table: "api_resource_claims",
                newName: "IX_ARC_arname");

            // These renames run after RenameTable, so the table argument is the new name. The old
            // index name still begins with the old table name because PostgreSQL did not change
            // it. That name is exactly 63 characters long, tilde included.
            migrationBuilder.RenameIndex(
                name: "IX_customize_property_available_values_customize_property_id_v~",
                table: "custom_property_values",
                newName: "IX_CPAV_cpid_value");

            // This old index name is 60 characters, under the 63-character limit, so it was stored
            // in full with no tilde. Compare it with the 63-character shortened name in the call
            // just above.
            migrationBuilder.RenameIndex(
                name: "IX_customize_property_available_values_customize_property_id",
                table: "custom_property_values",
                newName: "IX_CPAV_cpid");

            // The old index name here is again the tilde-shortened stored form, so it must match
            // character for character.
            migrationBuilder.RenameIndex(
                name: "IX_client_post_logout_redirect_uris_client_id_post_logout_redi~",
                table: "client_logout_redirect_uris",
                newName: "IX_CPLRU_cid_plruri");

            migrationBuilder.RenameIndex(
                name: "IX_client_post_logout_redirect_uris_client_id",
                table: "client_logout_redirect_uris",
                newName: "IX_CPLRU_cid");

            // These are the last index renames. Both use the renamed table client_idp_restrictions
            // and the index names that still carry the old table name.
            migrationBuilder.RenameIndex(
                name: "IX_client_identity_provider_restrictions_client_id_provider",
                table: "client_idp_restrictions",
                newName: "IX_CIR_cid_provd");

            migrationBuilder.RenameIndex(
                name: "IX_client_identity_provider_restrictions_client_id",
                table: "client_idp_restrictions",
                newName: "IX_CIR_cid");

            // Npgsql maps a string with a maximum length to character varying(8000), where before
            // it had no limit. PostgreSQL checks existing rows during the change, so a row whose
            // data holds more than 8000 characters makes this step fail. After the change, writing
            // an 8001-character value is rejected. The column stays nullable.
            migrationBuilder.AlterColumn<string>(
                name: "data",
                table: "grants",
                maxLength: 8000,
                nullable: true,
                oldClrType: typeof(string),
                oldNullable: true);

            // The primary keys are re-created under short names with the same columns in the same
            // order. Adding a key builds a unique index, so the rows are checked again. Duplicates
            // could have been inserted while the key was absent earlier in this migration.
            migrationBuilder.AddPrimaryKey(
                name: "PK_UR_uid_rid",
                table: "user_roles",
                columns: new[] { "user_id", "role_id" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_UP_uid_pid",
                table: "user_properties",
                columns: new[] { "user_id", "property_id" });

            // The user_groups key keeps group_id first, matching HasKey("GroupId", "UserId") in
            // the snapshot. Changing this order would change which lookups the key's index helps.
            migrationBuilder.AddPrimaryKey(
                name: "PK_UG_gid_uid",
                table: "user_groups",
                columns: new[] { "group_id", "user_id" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_UC_uid_cname",
                table: "user_claims",
                columns: new[] { "user_id", "name" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_TPV_tid_tpid",
                table: "tenant_prop_values",
                columns: new[] { "tenant_id", "tenant_prop_id" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_RP_rid_pname",
                table: "role_permissions",
                columns: new[] { "role_id", "permission_name" });

            // role_mappings gets its key back as (inner_role_id, external_role). For example, one
            // inner role can map to many external roles, but each pair can appear only once.
            migrationBuilder.AddPrimaryKey(
                name: "PK_RM_irid_er",
                table: "role_mappings",
                columns: new[] { "inner_role_id", "external_role" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_IRC_irname_type",
                table: "identity_resource_claims",
                columns: new[] { "identity_resource_name", "type" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_EUA_euid_name",
                table: "external_user_attributes",
                columns: new[] { "external_user_id", "name" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_CS_cid_scope",
                table: "client_scopes",
                columns: new[] { "client_id", "scope" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_CRU_cid_reuri",
                table: "client_redirect_uris",
                columns: new[] { "client_id", "redirect_uri" });

            // This is the client_grant_types key, with the constraint name exactly as the
            // snapshot's HasName has it. A mismatch between the two would make the next generated
            // migration try to rename the key again.
            migrationBuilder.AddPrimaryKey(
                name: "PK_CGR_cid_gt",
                table: "client_grant_types",
                columns: new[] { "client_id", "grant_type" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_CCO_cid_origin",
                table: "client_cors_origins",
                columns: new[] { "client_id", "origin" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_CC_cid_type",
                table: "client_claims",
                columns: new[] { "client_id", "type" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_AS_arname_type",
                table: "api_secrets",
                columns: new[] { "api_resource_name", "type" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_ASC_asname_type",
                table: "api_scope_claims",
                columns: new[] { "api_scope_name", "type" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_ARS_arname_asname",
                table: "api_resource_scopes",
                columns: new[] { "api_resource_name", "api_scope_name" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_ARC_arname_type",
                table: "api_resource_claims",
                columns: new[] { "api_resource_name", "type" });

            // This is the first key added on a renamed table. It uses custom_property_values, the
            // name this table has after RenameTable, with its column customize_property_id
            // unchanged.
            migrationBuilder.AddPrimaryKey(
                name: "PK_CPAV_cpid_value",
                table: "custom_property_values",
                columns: new[] { "customize_property_id", "value" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_CPRU_cid_plruri",
                table: "client_logout_redirect_uris",
                columns: new[] { "client_id", "post_logout_redirect_uri" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_CIR_cid_provd",
                table: "client_idp_restrictions",
                columns: new[] { "client_id", "provider" });

            // The foreign keys are re-created last, after every referencing table has its final
            // name and key. Each one keeps cascade delete. For example, deleting an api_resources
            // row removes its api_resource_claims rows. PostgreSQL checks existing rows when each
            // constraint is added.
            migrationBuilder.AddForeignKey(
                name: "FK_ARC_ar_uc",
                table: "api_resource_claims",
                column: "api_resource_name",
                principalTable: "api_resources",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_ARS_ar_ars",
                table: "api_resource_scopes",
                column: "api_resource_name",
                principalTable: "api_resources",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            // The second foreign key on api_resource_scopes points at api_scopes.name. Deleting a
            // scope therefore removes its resource links, as deleting a resource does through
            // FK_ARS_ar_ars.
            migrationBuilder.AddForeignKey(
                name: "FK_ARS_as_ar",
                table: "api_resource_scopes",
                column: "api_scope_name",
                principalTable: "api_scopes",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_ASC_as_uc",
                table: "api_scope_claims",
                column: "api_scope_name",
                principalTable: "api_scopes",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_AS_ar_as",
                table: "api_secrets",
                column: "api_resource_name",
                principalTable: "api_resources",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            // From here on, the client child tables reference clients.client_id with cascade. For
            // example, deleting client "web" also deletes its rows in client_claims,
            // client_cors_origins, client_grant_types, client_idp_restrictions,
            // client_logout_redirect_uris, client_redirect_uris and client_scopes.
            migrationBuilder.AddForeignKey(
                name: "FK_CC_clt_clm",
                table: "client_claims",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_CCO_clt_aco",
                table: "client_cors_origins",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_CGT_clt_agt",
                table: "client_grant_types",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            // This constraint is added on the renamed table client_idp_restrictions. It would fail
            // if it ran before the RenameTable call above.
            migrationBuilder.AddForeignKey(
                name: "FK_CIR_clt_ipr",
                table: "client_idp_restrictions",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_CPLRU_clt_plruri",
                table: "client_logout_redirect_uris",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_CRU_clt_ruri",
                table: "client_redirect_uris",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_CS_clt_as",
                table: "client_scopes",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            // custom_property_values references customize_properties.id, not name. Renaming a
            // property therefore keeps its available values attached.
            migrationBuilder.AddForeignKey(
                name: "FK_CPAV_cp_av",
                table: "custom_property_values",
                column: "customize_property_id",
                principalTable: "customize_properties",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_EUA_eu_ea",
                table: "external_user_attributes",
                column: "external_user_id",
                principalTable: "external_users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_IRC_ir_uc",
                table: "identity_resource_claims",
                column: "identity_resource_name",
                principalTable: "identity_resources",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_RP_role_perm",
                table: "role_permissions",
                column: "role_id",
                principalTable: "roles",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            // tenant_prop_values is cleared from both sides: deleting a tenant or deleting a
            // tenant property removes the matching value rows.
            migrationBuilder.AddForeignKey(
                name: "FK_TPV_tnt_tpv",
                table: "tenant_prop_values",
                column: "tenant_id",
                principalTable: "tenants",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_TPV_tp_tpv",
                table: "tenant_prop_values",
                column: "tenant_prop_id",
                principalTable: "tenant_props",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_UC_user_uclm",
                table: "user_claims",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            // A user_groups row depends on both a group and a user, and deleting either one
            // removes the link row. The group_id constraint is added first and the user_id one
            // next.
            migrationBuilder.AddForeignKey(
                name: "FK_UG_grp_ugrp",
                table: "user_groups",
                column: "group_id",
                principalTable: "groups",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_UG_user_ugrp",
                table: "user_groups",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_UP_prop_uprop",
                table: "user_properties",
                column: "property_id",
                principalTable: "customize_properties",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_UP_user_uprop",
                table: "user_properties",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_UR_role_urole",
                table: "user_roles",
                column: "role_id",
                principalTable: "roles",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_UR_user_urole",
                table: "user_roles",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            // Deleting a tenant cascades through this key to its user_tenants rows, but not to the
            // users themselves. The users table is the principal here, not a dependent.
            migrationBuilder.AddForeignKey(
                name: "FK_UT_tnt_utnt",
                table: "user_tenants",
                column: "tenant_id",
                principalTable: "tenants",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            // user_id is also the primary key of user_tenants, so each user can have at most one
            // tenant row. The snapshot models this as WithOne("UserTenant").
            migrationBuilder.AddForeignKey(
                name: "FK_UT_user_utnt",
                table: "user_tenants",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Undoes Up in the same phase order: short-named foreign keys, then short-named primary
        /// keys, then table, index and column renames back, then the length limit, then the earlier
        /// keys and foreign keys. Names restored here must match the ones Up drops, so that
        /// applying Up again finds them.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // These drop the short-named foreign keys that Up created. Tables are still under
            // their new names, so client_idp_restrictions and the others are named that way here.
            migrationBuilder.DropForeignKey(
                name: "FK_ARC_ar_uc",
                table: "api_resource_claims");

            migrationBuilder.DropForeignKey(
                name: "FK_ARS_ar_ars",
                table: "api_resource_scopes");

            migrationBuilder.DropForeignKey(
                name: "FK_ARS_as_ar",
                table: "api_resource_scopes");

            migrationBuilder.DropForeignKey(
                name: "FK_ASC_as_uc",
                table: "api_scope_claims");

            migrationBuilder.DropForeignKey(
                name: "FK_AS_ar_as",
                table: "api_secrets");

            migrationBuilder.DropForeignKey(
                name: "FK_CC_clt_clm",
                table: "client_claims");

            migrationBuilder.DropForeignKey(
                name: "FK_CCO_clt_aco",
                table: "client_cors_origins");

            migrationBuilder.DropForeignKey(
                name: "FK_CGT_clt_agt",
                table: "client_grant_types");

            migrationBuilder.DropForeignKey(
                name: "FK_CIR_clt_ipr",
                table: "client_idp_restrictions");

            migrationBuilder.DropForeignKey(
                name: "FK_CPLRU_clt_plruri",
                table: "client_logout_redirect_uris");

            migrationBuilder.DropForeignKey(
                name: "FK_CRU_clt_ruri",
                table: "client_redirect_uris");

            migrationBuilder.DropForeignKey(
                name: "FK_CS_clt_as",
                table: "client_scopes");

            migrationBuilder.DropForeignKey(
                name: "FK_CPAV_cp_av",
                table: "custom_property_values");

            migrationBuilder.DropForeignKey(
                name: "FK_EUA_eu_ea",
                table: "external_user_attributes");

            migrationBuilder.DropForeignKey(
                name: "FK_IRC_ir_uc",
                table: "identity_resource_claims");

            migrationBuilder.DropForeignKey(
                name: "FK_RP_role_perm",
                table: "role_permissions");

            migrationBuilder.DropForeignKey(
                name: "FK_TPV_tnt_tpv",
                table: "tenant_prop_values");

            migrationBuilder.DropForeignKey(
                name: "FK_TPV_tp_tpv",
                table: "tenant_prop_values");

            migrationBuilder.DropForeignKey(
                name: "FK_UC_user_uclm",
                table: "user_claims");

            migrationBuilder.DropForeignKey(
                name: "FK_UG_grp_ugrp",
                table: "user_groups");

            migrationBuilder.DropForeignKey(
                name: "FK_UG_user_ugrp",
                table: "user_groups");

            migrationBuilder.DropForeignKey(
                name: "FK_UP_prop_uprop",
                table: "user_properties");

            migrationBuilder.DropForeignKey(
                name: "FK_UP_user_uprop",
                table: "user_properties");

            migrationBuilder.DropForeignKey(
                name: "FK_UR_role_urole",
                table: "user_roles");

            migrationBuilder.DropForeignKey(
                name: "FK_UR_user_urole",
                table: "user_roles");

            migrationBuilder.DropForeignKey(
                name: "FK_UT_tnt_utnt",
                table: "user_tenants");

            migrationBuilder.DropForeignKey(
                name: "FK_UT_user_utnt",
                table: "user_tenants");

            // The short-named primary keys are dropped next. For the three renamed tables, this
            // must happen before the rename back, because these calls use the new table names.
            migrationBuilder.DropPrimaryKey(
                name: "PK_UR_uid_rid",
                table: "user_roles");

            migrationBuilder.DropPrimaryKey(
                name: "PK_UP_uid_pid",
                table: "user_properties");

            migrationBuilder.DropPrimaryKey(
                name: "PK_UG_gid_uid",
                table: "user_groups");

            migrationBuilder.DropPrimaryKey(
                name: "PK_UC_uid_cname",
                table: "user_claims");

            migrationBuilder.DropPrimaryKey(
                name: "PK_TPV_tid_tpid",
                table: "tenant_prop_values");

            migrationBuilder.DropPrimaryKey(
                name: "PK_RP_rid_pname",
                table: "role_permissions");

            migrationBuilder.DropPrimaryKey(
                name: "PK_RM_irid_er",
                table: "role_mappings");

            migrationBuilder.DropPrimaryKey(
                name: "PK_IRC_irname_type",
                table: "identity_resource_claims");

            migrationBuilder.DropPrimaryKey(
                name: "PK_EUA_euid_name",
                table: "external_user_attributes");

            migrationBuilder.DropPrimaryKey(
                name: "PK_CS_cid_scope",
                table: "client_scopes");

            migrationBuilder.DropPrimaryKey(
                name: "PK_CRU_cid_reuri",
                table: "client_redirect_uris");

            migrationBuilder.DropPrimaryKey(
                name: "PK_CGR_cid_gt",
                table: "client_grant_types");

            migrationBuilder.DropPrimaryKey(
                name: "PK_CCO_cid_origin",
                table: "client_cors_origins");

            migrationBuilder.DropPrimaryKey(
                name: "PK_CC_cid_type",
                table: "client_claims");

            migrationBuilder.DropPrimaryKey(
                name: "PK_AS_arname_type",
                table: "api_secrets");

            migrationBuilder.DropPrimaryKey(
                name: "PK_ASC_asname_type",
                table: "api_scope_claims");

            migrationBuilder.DropPrimaryKey(
                name: "PK_ARS_arname_asname",
                table: "api_resource_scopes");

            migrationBuilder.DropPrimaryKey(
                name: "PK_ARC_arname_type",
                table: "api_resource_claims");

            migrationBuilder.DropPrimaryKey(
                name: "PK_CPAV_cpid_value",
                table: "custom_property_values");

            migrationBuilder.DropPrimaryKey(
                name: "PK_CPRU_cid_plruri",
                table: "client_logout_redirect_uris");

            migrationBuilder.DropPrimaryKey(
                name: "PK_CIR_cid_provd",
                table: "client_idp_restrictions");

            // Renames the three tables back. Index and key names do not follow the table in
            // PostgreSQL, so the short index names are restored separately below.
            migrationBuilder.RenameTable(
                name: "custom_property_values",
                newName: "customize_property_available_values");

            migrationBuilder.RenameTable(
                name: "client_logout_redirect_uris",
                newName: "client_post_logout_redirect_uris");

            migrationBuilder.RenameTable(
                name: "client_idp_restrictions",
                newName: "client_identity_provider_restrictions");

            // This reverses each index rename. The index definitions and uniqueness are never
            // touched, so only the name returns to its earlier form.
            migrationBuilder.RenameIndex(
                name: "IX_U_name_pid",
                table: "users",
                newName: "IX_users_username_provider_id");

            migrationBuilder.RenameIndex(
                name: "IX_U_email_pid",
                table: "users",
                newName: "IX_users_email_provider_id");

            migrationBuilder.RenameIndex(
                name: "IX_U_name",
                table: "users",
                newName: "IX_users_username");

            migrationBuilder.RenameIndex(
                name: "IX_U_email",
                table: "users",
                newName: "IX_users_email");

            migrationBuilder.RenameIndex(
                name: "IX_UT_tid",
                table: "user_tenants",
                newName: "IX_user_tenants_tenant_id");

            migrationBuilder.RenameIndex(
                name: "IX_UR_uid_rid",
                table: "user_roles",
                newName: "IX_user_roles_user_id_role_id");

            migrationBuilder.RenameIndex(
                name: "IX_UR_uid",
                table: "user_roles",
                newName: "IX_user_roles_user_id");

            migrationBuilder.RenameIndex(
                name: "IX_UR_rid",
                table: "user_roles",
                newName: "IX_user_roles_role_id");

            migrationBuilder.RenameIndex(
                name: "IX_UP_uid_pid",
                table: "user_properties",
                newName: "IX_user_properties_user_id_property_id");

            migrationBuilder.RenameIndex(
                name: "IX_UP_uid",
                table: "user_properties",
                newName: "IX_user_properties_user_id");

            migrationBuilder.RenameIndex(
                name: "IX_UM_iuid_euid",
                table: "user_mappings",
                newName: "IX_user_mappings_inner_user_id_external_user_id");

            migrationBuilder.RenameIndex(
                name: "IX_UM_iuid",
                table: "user_mappings",
                newName: "IX_user_mappings_inner_user_id");

            migrationBuilder.RenameIndex(
                name: "IX_UM_euid",
                table: "user_mappings",
                newName: "IX_user_mappings_external_user_id");

            migrationBuilder.RenameIndex(
                name: "IX_UG_uid_gid",
                table: "user_groups",
                newName: "IX_user_groups_user_id_group_id");

            migrationBuilder.RenameIndex(
                name: "IX_UG_uid",
                table: "user_groups",
                newName: "IX_user_groups_user_id");

            migrationBuilder.RenameIndex(
                name: "IX_UG_gid",
                table: "user_groups",
                newName: "IX_user_groups_group_id");

            migrationBuilder.RenameIndex(
                name: "IX_UC_uid_name",
                table: "user_claims",
                newName: "IX_user_claims_user_id_name");

            migrationBuilder.RenameIndex(
                name: "IX_UC_uid",
                table: "user_claims",
                newName: "IX_user_claims_user_id");

            migrationBuilder.RenameIndex(
                name: "IX_T_name",
                table: "tenants",
                newName: "IX_tenants_name");

            migrationBuilder.RenameIndex(
                name: "IX_TP_name",
                table: "tenant_props",
                newName: "IX_tenant_props_name");

            migrationBuilder.RenameIndex(
                name: "IX_TPV_tid_tpid",
                table: "tenant_prop_values",
                newName: "IX_tenant_prop_values_tenant_id_tenant_prop_id");

            migrationBuilder.RenameIndex(
                name: "IX_R_name",
                table: "roles",
                newName: "IX_roles_name");

            migrationBuilder.RenameIndex(
                name: "IX_RP_rid_pname",
                table: "role_permissions",
                newName: "IX_role_permissions_role_id_permission_name");

            migrationBuilder.RenameIndex(
                name: "IX_RP_rid",
                table: "role_permissions",
                newName: "IX_role_permissions_role_id");

            migrationBuilder.RenameIndex(
                name: "IX_RM_er_ir",
                table: "role_mappings",
                newName: "IX_role_mappings_external_role_inner_role_id");

            migrationBuilder.RenameIndex(
                name: "IX_RM_er",
                table: "role_mappings",
                newName: "IX_role_mappings_external_role");

            migrationBuilder.RenameIndex(
                name: "IX_LL_name",
                table: "login_logs",
                newName: "IX_login_logs_username");

            migrationBuilder.RenameIndex(
                name: "IX_IRC_irname_type",
                table: "identity_resource_claims",
                newName: "IX_identity_resource_claims_identity_resource_name_type");

            migrationBuilder.RenameIndex(
                name: "IX_IRC_irname",
                table: "identity_resource_claims",
                newName: "IX_identity_resource_claims_identity_resource_name");

            migrationBuilder.RenameIndex(
                name: "IX_G_path",
                table: "groups",
                newName: "IX_groups_path");

            migrationBuilder.RenameIndex(
                name: "IX_G_pgid",
                table: "groups",
                newName: "IX_groups_parent_group_id");

            migrationBuilder.RenameIndex(
                name: "IX_G_name",
                table: "groups",
                newName: "IX_groups_name");

            migrationBuilder.RenameIndex(
                name: "IX_EU_euname",
                table: "external_users",
                newName: "IX_external_users_external_user_name");

            migrationBuilder.RenameIndex(
                name: "IX_EU_euid",
                table: "external_users",
                newName: "IX_external_users_external_user_id");

            migrationBuilder.RenameIndex(
                name: "IX_EUA_euid_name",
                table: "external_user_attributes",
                newName: "IX_external_user_attributes_external_user_id_name");

            migrationBuilder.RenameIndex(
                name: "IX_EUA_euid",
                table: "external_user_attributes",
                newName: "IX_external_user_attributes_external_user_id");

            migrationBuilder.RenameIndex(
                name: "IX_CP_name",
                table: "customize_properties",
                newName: "IX_customize_properties_name");

            // The clients columns get their longer names back with their data intact. The next
            // three calls mirror the three column renames in Up.
            migrationBuilder.RenameColumn(
                name: "update_token_claims_on_refresh",
                table: "clients",
                newName: "update_access_token_claims_on_refresh");

            migrationBuilder.RenameColumn(
                name: "always_include_user_claims",
                table: "clients",
                newName: "always_include_user_claims_in_id_token");

            migrationBuilder.RenameColumn(
                name: "abs_refresh_token_lifetime",
                table: "clients",
                newName: "absolute_refresh_token_lifetime");

            migrationBuilder.RenameIndex(
                name: "IX_CS_cid_scope",
                table: "client_scopes",
                newName: "IX_client_scopes_client_id_scope");

            migrationBuilder.RenameIndex(
                name: "IX_CS_cid",
                table: "client_scopes",
                newName: "IX_client_scopes_client_id");

            migrationBuilder.RenameIndex(
                name: "IX_CRU_cid_ruri",
                table: "client_redirect_uris",
                newName: "IX_client_redirect_uris_client_id_redirect_uri");

            migrationBuilder.RenameIndex(
                name: "IX_CRU_cid",
                table: "client_redirect_uris",
                newName: "IX_client_redirect_uris_client_id");

            migrationBuilder.RenameIndex(
                name: "IX_CGT_cid_gt",
                table: "client_grant_types",
                newName: "IX_client_grant_types_client_id_grant_type");

            migrationBuilder.RenameIndex(
                name: "IX_CGT_cid",
                table: "client_grant_types",
                newName: "IX_client_grant_types_client_id");

            migrationBuilder.RenameIndex(
                name: "IX_CCO_cid_origin",
                table: "client_cors_origins",
                newName: "IX_client_cors_origins_client_id_origin");

            migrationBuilder.RenameIndex(
                name: "IX_CCO_cid",
                table: "client_cors_origins",
                newName: "IX_client_cors_origins_client_id");

            migrationBuilder.RenameIndex(
                name: "IX_CC_cid_type",
                table: "client_claims",
                newName: "IX_client_claims_client_id_type");

            migrationBuilder.RenameIndex(
                name: "IX_CC_cid",
                table: "client_claims",
                newName: "IX_client_claims_client_id");

            migrationBuilder.RenameIndex(
                name: "IX_CM_pname",
                table: "claim_mappings",
                newName: "IX_claim_mappings_prop_name");

            migrationBuilder.RenameIndex(
                name: "IX_CM_name",
                table: "claim_mappings",
                newName: "IX_claim_mappings_name");

            migrationBuilder.RenameIndex(
                name: "IX_AS_arname_type",
                table: "api_secrets",
                newName: "IX_api_secrets_api_resource_name_type");

            migrationBuilder.RenameIndex(
                name: "IX_AS_arname",
                table: "api_secrets",
                newName: "IX_api_secrets_api_resource_name");

            migrationBuilder.RenameIndex(
                name: "IX_ASC_asname_type",
                table: "api_scope_claims",
                newName: "IX_api_scope_claims_api_scope_name_type");

            migrationBuilder.RenameIndex(
                name: "IX_ASC_asname",
                table: "api_scope_claims",
                newName: "IX_api_scope_claims_api_scope_name");

            migrationBuilder.RenameIndex(
                name: "IX_ARS_arname_asname",
                table: "api_resource_scopes",
                newName: "IX_api_resource_scopes_api_resource_name_api_scope_name");

            migrationBuilder.RenameIndex(
                name: "IX_ARS_asname",
                table: "api_resource_scopes",
                newName: "IX_api_resource_scopes_api_scope_name");

            migrationBuilder.RenameIndex(
                name: "IX_ARS_arname",
                table: "api_resource_scopes",
                newName: "IX_api_resource_scopes_api_resource_name");

            migrationBuilder.RenameIndex(
                name: "IX_ARC_arname_type",
                table: "api_resource_claims",
                newName: "IX_api_resource_claims_api_resource_name_type");

            migrationBuilder.RenameIndex(
                name: "IX_ARC_arname",
                table: "api_resource_claims",
                newName: "IX_api_resource_claims_api_resource_name");

            // This runs after the table was renamed back, so it uses
            // customize_property_available_values. The restored name must be the exact
            // 63-character shortened form Up expects to find.
            migrationBuilder.RenameIndex(
                name: "IX_CPAV_cpid_value",
                table: "customize_property_available_values",
                newName: "IX_customize_property_available_values_customize_property_id_v~");

            migrationBuilder.RenameIndex(
                name: "IX_CPAV_cpid",
                table: "customize_property_available_values",
                newName: "IX_customize_property_available_values_customize_property_id");

            // This restores the tilde-shortened index name on client_post_logout_redirect_uris,
            // now under its restored table name.
            migrationBuilder.RenameIndex(
                name: "IX_CPLRU_cid_plruri",
                table: "client_post_logout_redirect_uris",
                newName: "IX_client_post_logout_redirect_uris_client_id_post_logout_redi~");

            migrationBuilder.RenameIndex(
                name: "IX_CPLRU_cid",
                table: "client_post_logout_redirect_uris",
                newName: "IX_client_post_logout_redirect_uris_client_id");

            migrationBuilder.RenameIndex(
                name: "IX_CIR_cid_provd",
                table: "client_identity_provider_restrictions",
                newName: "IX_client_identity_provider_restrictions_client_id_provider");

            migrationBuilder.RenameIndex(
                name: "IX_CIR_cid",
                table: "client_identity_provider_restrictions",
                newName: "IX_client_identity_provider_restrictions_client_id");

            // Removes the 8000-character cap, and Npgsql then maps the column back to an unbounded
            // type. Widening never shortens stored values, so this step cannot fail on existing
            // data the way Up's change can.
            migrationBuilder.AlterColumn<string>(
                name: "data",
                table: "grants",
                nullable: true,
                oldMaxLength: 8000,
                oldClrType: typeof(string),
                oldNullable: true);

            // The earlier primary key names are re-added with the same column order Up used. Any
            // duplicate pair inserted between the key drop and this point would make the add fail.
            migrationBuilder.AddPrimaryKey(
                name: "PK_user_roles",
                table: "user_roles",
                columns: new[] { "user_id", "role_id" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_user_properties",
                table: "user_properties",
                columns: new[] { "user_id", "property_id" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_user_groups",
                table: "user_groups",
                columns: new[] { "group_id", "user_id" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_user_claims",
                table: "user_claims",
                columns: new[] { "user_id", "name" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_tenant_prop_values",
                table: "tenant_prop_values",
                columns: new[] { "tenant_id", "tenant_prop_id" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_role_permissions",
                table: "role_permissions",
                columns: new[] { "role_id", "permission_name" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_role_mappings",
                table: "role_mappings",
                columns: new[] { "inner_role_id", "external_role" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_identity_resource_claims",
                table: "identity_resource_claims",
                columns: new[] { "identity_resource_name", "type" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_external_user_attributes",
                table: "external_user_attributes",
                columns: new[] { "external_user_id", "name" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_client_scopes",
                table: "client_scopes",
                columns: new[] { "client_id", "scope" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_client_redirect_uris",
                table: "client_redirect_uris",
                columns: new[] { "client_id", "redirect_uri" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_client_grant_types",
                table: "client_grant_types",
                columns: new[] { "client_id", "grant_type" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_client_cors_origins",
                table: "client_cors_origins",
                columns: new[] { "client_id", "origin" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_client_claims",
                table: "client_claims",
                columns: new[] { "client_id", "type" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_api_secrets",
                table: "api_secrets",
                columns: new[] { "api_resource_name", "type" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_api_scope_claims",
                table: "api_scope_claims",
                columns: new[] { "api_scope_name", "type" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_api_resource_scopes",
                table: "api_resource_scopes",
                columns: new[] { "api_resource_name", "api_scope_name" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_api_resource_claims",
                table: "api_resource_claims",
                columns: new[] { "api_resource_name", "type" });

            // The three renamed tables are named by their restored names, so these keys must come
            // after the RenameTable calls above.
            migrationBuilder.AddPrimaryKey(
                name: "PK_customize_property_available_values",
                table: "customize_property_available_values",
                columns: new[] { "customize_property_id", "value" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_client_post_logout_redirect_uris",
                table: "client_post_logout_redirect_uris",
                columns: new[] { "client_id", "post_logout_redirect_uri" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_client_identity_provider_restrictions",
                table: "client_identity_provider_restrictions",
                columns: new[] { "client_id", "provider" });

            // The earlier foreign key names are re-created with cascade delete, referencing the
            // same principal columns as in Up.
            migrationBuilder.AddForeignKey(
                name: "FK_api_resource_claims_api_resources_api_resource_name",
                table: "api_resource_claims",
                column: "api_resource_name",
                principalTable: "api_resources",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_api_resource_scopes_api_resources_api_resource_name",
                table: "api_resource_scopes",
                column: "api_resource_name",
                principalTable: "api_resources",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_api_resource_scopes_api_scopes_api_scope_name",
                table: "api_resource_scopes",
                column: "api_scope_name",
                principalTable: "api_scopes",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_api_scope_claims_api_scopes_api_scope_name",
                table: "api_scope_claims",
                column: "api_scope_name",
                principalTable: "api_scopes",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_api_secrets_api_resources_api_resource_name",
                table: "api_secrets",
                column: "api_resource_name",
                principalTable: "api_resources",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_client_claims_clients_client_id",
                table: "client_claims",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_client_cors_origins_clients_client_id",
                table: "client_cors_origins",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_client_grant_types_clients_client_id",
                table: "client_grant_types",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_client_identity_provider_restrictions_clients_client_id",
                table: "client_identity_provider_restrictions",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_client_post_logout_redirect_uris_clients_client_id",
                table: "client_post_logout_redirect_uris",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_client_redirect_uris_clients_client_id",
                table: "client_redirect_uris",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_client_scopes_clients_client_id",
                table: "client_scopes",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            // This tilde-ended name is given exactly as Up's drop expects it, so the two methods
            // can run back and forth.
            migrationBuilder.AddForeignKey(
                name: "FK_customize_property_available_values_customize_properties_cu~",
                table: "customize_property_available_values",
                column: "customize_property_id",
                principalTable: "customize_properties",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_external_user_attributes_external_users_external_user_id",
                table: "external_user_attributes",
                column: "external_user_id",
                principalTable: "external_users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_identity_resource_claims_identity_resources_identity_resour~",
                table: "identity_resource_claims",
                column: "identity_resource_name",
                principalTable: "identity_resources",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_role_permissions_roles_role_id",
                table: "role_permissions",
                column: "role_id",
                principalTable: "roles",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_tenant_prop_values_tenants_tenant_id",
                table: "tenant_prop_values",
                column: "tenant_id",
                principalTable: "tenants",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_tenant_prop_values_tenant_props_tenant_prop_id",
                table: "tenant_prop_values",
                column: "tenant_prop_id",
                principalTable: "tenant_props",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_user_claims_users_user_id",
                table: "user_claims",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_user_groups_groups_group_id",
                table: "user_groups",
                column: "group_id",
                principalTable: "groups",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_user_groups_users_user_id",
                table: "user_groups",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_user_properties_customize_properties_property_id",
                table: "user_properties",
                column: "property_id",
                principalTable: "customize_properties",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_user_properties_users_user_id",
                table: "user_properties",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_user_roles_roles_role_id",
                table: "user_roles",
                column: "role_id",
                principalTable: "roles",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_user_roles_users_user_id",
                table: "user_roles",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_user_tenants_tenants_tenant_id",
                table: "user_tenants",
                column: "tenant_id",
                principalTable: "tenants",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            // This is the final step of Down: user_tenants.user_id again references users.id with
            // cascade, leaving the same key structure as before, under its earlier constraint
            // names.
            migrationBuilder.AddForeignKey(
                name: "FK_user_tenants_users_user_id",
                table: "user_tenants",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);
        }
    }
}
