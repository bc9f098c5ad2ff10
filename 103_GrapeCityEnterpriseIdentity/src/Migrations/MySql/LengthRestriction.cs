/*
 * Renames the database's keys, indexes, three tables and three clients columns to shorter names,
 * and records the entity model that results. Up drops the foreign keys first, then the composite
 * primary keys, renames the tables, swaps each index for one with the same columns under a new
 * name, renames the columns, and only then adds the primary and foreign keys back under new names.
 * Down runs the same sequence in mirror form and restores the names the schema had before Up.
 * BuildTargetModel describes the model as it stands after Up, with the key, index and constraint
 * names that Down relies on. Every drop finds its object by name alone, so names must agree
 * exactly across all three methods.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GrapeCity.Enterprise.Identity.Database;

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
    /// <summary>
    /// DbContext binds the migration to MySqlISDbContext, so the tools list and apply it only for
    /// that context. The Migration id must stay unique among that context's migrations, because
    /// migrations run in ascending id order and the history table records this id once Up has run.
    /// </summary>
    [DbContext(typeof(MySqlISDbContext))]
    [Migration("20191017091806_LengthRestriction")]
    public class LengthRestriction : Migration
    {
        /// <summary>
        /// The order of the blocks is what makes this work. MySQL refuses to drop a primary key or
        /// index that a foreign key still depends on, so every foreign key goes first. The foreign
        /// keys come back last, when each can use an index that already exists instead of MySQL
        /// creating one of its own. MySQL also commits each DDL statement by itself, so a failure
        /// partway leaves the earlier steps applied, and rerunning Up from the start then fails on
        /// the first object that is already gone.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old primary key and the old index on api_resource_name are both dropped further
            // down, and MySQL will not drop either while this constraint relies on one of them.
            // The constraint returns at the end of Up as FK_ARC_ar_uc with the same column, parent
            // and cascade rule.
            migrationBuilder.DropForeignKey(
                name: "FK_api_resource_claims_api_resources_api_resource_name",
                table: "api_resource_claims");

            // api_resource_scopes has two parents: api_resources through api_resource_name and
            // api_scopes through api_scope_name. Both links are dropped here and come back as
            // FK_ARS_ar_ars and FK_ARS_as_ar.
            migrationBuilder.DropForeignKey(
                name: "FK_api_resource_scopes_api_resources_api_resource_name",
                table: "api_resource_scopes");

            migrationBuilder.DropForeignKey(
                name: "FK_api_resource_scopes_api_scopes_api_scope_name",
                table: "api_resource_scopes");

            // api_scope_claims depends on api_scopes through api_scope_name; the link returns
            // later as FK_ASC_as_uc.
            migrationBuilder.DropForeignKey(
                name: "FK_api_scope_claims_api_scopes_api_scope_name",
                table: "api_scope_claims");

            // api_secrets depends on api_resources through api_resource_name; its composite key
            // (api_resource_name, type) is dropped further down, which this constraint would
            // otherwise block.
            migrationBuilder.DropForeignKey(
                name: "FK_api_secrets_api_resources_api_resource_name",
                table: "api_secrets");

            // The seven drops from here to client_scopes cover every child of clients.client_id in
            // the model: claims, CORS origins, grant types, identity provider restrictions, post
            // logout redirect URIs, redirect URIs and scopes. All seven come back at the end of
            // Up, three of them on tables renamed in between.
            migrationBuilder.DropForeignKey(
                name: "FK_client_claims_clients_client_id",
                table: "client_claims");

            migrationBuilder.DropForeignKey(
                name: "FK_client_cors_origins_clients_client_id",
                table: "client_cors_origins");

            migrationBuilder.DropForeignKey(
                name: "FK_client_grant_types_clients_client_id",
                table: "client_grant_types");

            // client_identity_provider_restrictions is renamed to client_idp_restrictions further
            // down; its link to clients returns as FK_CIR_clt_ipr on the new table name.
            migrationBuilder.DropForeignKey(
                name: "FK_client_identity_provider_restrictions_clients_client_id",
                table: "client_identity_provider_restrictions");

            // client_post_logout_redirect_uris is renamed to client_logout_redirect_uris below;
            // its constraint comes back as FK_CPLRU_clt_plruri.
            migrationBuilder.DropForeignKey(
                name: "FK_client_post_logout_redirect_uris_clients_client_id",
                table: "client_post_logout_redirect_uris");

            migrationBuilder.DropForeignKey(
                name: "FK_client_redirect_uris_clients_client_id",
                table: "client_redirect_uris");

            migrationBuilder.DropForeignKey(
                name: "FK_client_scopes_clients_client_id",
                table: "client_scopes");

            // The name ends in ~ because it was cut to fit the 64-character identifier limit. The
            // drop must repeat the cut form exactly as the database stores it; the full-length
            // name would not be found.
            migrationBuilder.DropForeignKey(
                name: "FK_customize_property_available_values_customize_properties_cus~",
                table: "customize_property_available_values");

            // external_user_attributes depends on external_users.id through external_user_id; the
            // link returns as FK_EUA_eu_ea.
            migrationBuilder.DropForeignKey(
                name: "FK_external_user_attributes_external_users_external_user_id",
                table: "external_user_attributes");

            // Also a cut name. identity_resource_claims depends on identity_resources.name, and
            // the constraint returns later as FK_IRC_ir_uc.
            migrationBuilder.DropForeignKey(
                name: "FK_identity_resource_claims_identity_resources_identity_resourc~",
                table: "identity_resource_claims");

            // role_permissions depends on roles.id through role_id; the key (role_id,
            // permission_name) that may back this link is dropped below.
            migrationBuilder.DropForeignKey(
                name: "FK_role_permissions_roles_role_id",
                table: "role_permissions");

            // tenant_prop_values has two parents, tenants and tenant_props. Both links must go
            // before its composite key (tenant_id, tenant_prop_id) can be dropped, and both come
            // back as FK_TPV_tnt_tpv and FK_TPV_tp_tpv.
            migrationBuilder.DropForeignKey(
                name: "FK_tenant_prop_values_tenants_tenant_id",
                table: "tenant_prop_values");

            migrationBuilder.DropForeignKey(
                name: "FK_tenant_prop_values_tenant_props_tenant_prop_id",
                table: "tenant_prop_values");

            // user_claims depends on users.id through user_id, which leads its key (user_id,
            // name).
            migrationBuilder.DropForeignKey(
                name: "FK_user_claims_users_user_id",
                table: "user_claims");

            // The join tables user_groups, user_properties and user_roles each lose two
            // constraints in the lines that follow, one for each side of the join, because each
            // has its composite key and indexes replaced below.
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

            // user_tenants keeps its primary key in this migration, but its tenant_id index is
            // swapped below, and MySQL would refuse to drop that index while this constraint still
            // used it. The user_id link goes too and returns as FK_UT_user_utnt.
            migrationBuilder.DropForeignKey(
                name: "FK_user_tenants_tenants_tenant_id",
                table: "user_tenants");

            migrationBuilder.DropForeignKey(
                name: "FK_user_tenants_users_user_id",
                table: "user_tenants");

            // Primary keys are dropped only after every foreign key is gone. Until AddPrimaryKey
            // runs, user_roles has no key; the old unique index on (user_id, role_id) still
            // rejects a duplicate pair until it is dropped below, and the new unique index takes
            // over straight after that.
            migrationBuilder.DropPrimaryKey(
                name: "PK_user_roles",
                table: "user_roles");

            // user_properties is keyed by (user_id, property_id); the key comes back as
            // PK_UP_uid_pid on the same columns.
            migrationBuilder.DropPrimaryKey(
                name: "PK_user_properties",
                table: "user_properties");

            // The user_groups key is (group_id, user_id), with the group first. That is the
            // reverse of its unique index (user_id, group_id), and the re-added PK_UG_gid_uid
            // keeps the same order.
            migrationBuilder.DropPrimaryKey(
                name: "PK_user_groups",
                table: "user_groups");

            // The user_claims key (user_id, name) lets a user hold one row per claim name; it
            // returns as PK_UC_uid_cname.
            migrationBuilder.DropPrimaryKey(
                name: "PK_user_claims",
                table: "user_claims");

            // tenant_prop_values loses its key (tenant_id, tenant_prop_id) here, after both of its
            // foreign keys were dropped above.
            migrationBuilder.DropPrimaryKey(
                name: "PK_tenant_prop_values",
                table: "tenant_prop_values");

            // The role_permissions key is (role_id, permission_name); permission_name is plain
            // text in the model, with no relationship to the permissions table.
            migrationBuilder.DropPrimaryKey(
                name: "PK_role_permissions",
                table: "role_permissions");

            // role_mappings has no foreign keys in the model, so no constraint drop above was
            // needed before this key could go. The key returns as PK_RM_irid_er on (inner_role_id,
            // external_role).
            migrationBuilder.DropPrimaryKey(
                name: "PK_role_mappings",
                table: "role_mappings");

            // identity_resource_claims is keyed by (identity_resource_name, type), so one resource
            // lists a claim type once.
            migrationBuilder.DropPrimaryKey(
                name: "PK_identity_resource_claims",
                table: "identity_resource_claims");

            // external_user_attributes is keyed by (external_user_id, name): an external user has
            // at most one value for each attribute name.
            migrationBuilder.DropPrimaryKey(
                name: "PK_external_user_attributes",
                table: "external_user_attributes");

            // From here to client_claims come the client child tables that keep their names. Each
            // key is client_id plus one value column, for example client_scopes (client_id,
            // scope).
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

            // api_secrets is keyed by (api_resource_name, type), so a resource holds at most one
            // secret of each type.
            migrationBuilder.DropPrimaryKey(
                name: "PK_api_secrets",
                table: "api_secrets");

            // The api_scope_claims, api_resource_scopes and api_resource_claims keys follow the
            // same pattern: a parent name plus a claim type or a scope name.
            migrationBuilder.DropPrimaryKey(
                name: "PK_api_scope_claims",
                table: "api_scope_claims");

            migrationBuilder.DropPrimaryKey(
                name: "PK_api_resource_scopes",
                table: "api_resource_scopes");

            migrationBuilder.DropPrimaryKey(
                name: "PK_api_resource_claims",
                table: "api_resource_claims");

            // The three tables renamed next lose their keys here, under the old names. MySQL
            // ignores a name given to a primary key and always calls it PRIMARY, so the key names
            // in this file matter to the EF model and to Down rather than to the database itself.
            migrationBuilder.DropPrimaryKey(
                name: "PK_customize_property_available_values",
                table: "customize_property_available_values");

            migrationBuilder.DropPrimaryKey(
                name: "PK_client_post_logout_redirect_uris",
                table: "client_post_logout_redirect_uris");

            migrationBuilder.DropPrimaryKey(
                name: "PK_client_identity_provider_restrictions",
                table: "client_identity_provider_restrictions");

            // The rename keeps the rows and the indexes, so those indexes still carry names built
            // from the old table name. That is why the index drops further down pass names
            // starting with customize_property_available_values together with the new table name
            // custom_property_values. Every later statement in Up must use the new table name.
            migrationBuilder.RenameTable(
                name: "customize_property_available_values",
                newName: "custom_property_values");

            // Only the table is renamed; the post_logout_redirect_uri column keeps its name, as
            // the new index and key below show.
            migrationBuilder.RenameTable(
                name: "client_post_logout_redirect_uris",
                newName: "client_logout_redirect_uris");

            // After this, client_idp_restrictions is the only name for the table within Up, while
            // its old indexes keep the long names until they are swapped below.
            migrationBuilder.RenameTable(
                name: "client_identity_provider_restrictions",
                newName: "client_idp_restrictions");

            // Each index from here on is dropped and created again with the same columns and the
            // same uniqueness, under a shorter name. On tables whose primary key was dropped
            // above, a unique rule goes unchecked between the drop and the matching CreateIndex,
            // so the drop and create of each unique index must stay next to each other.
            migrationBuilder.DropIndex(
                name: "IX_users_username_provider_id",
                table: "users");

            // (username, provider_id) is unique: a username of admin can exist once under each
            // provider_id, and a second row with the same pair is rejected. Both columns are
            // nullable in the model, and MySQL does not treat rows that hold NULL in either column
            // as duplicates.
            migrationBuilder.CreateIndex(
                name: "IX_U_name_pid",
                table: "users",
                columns: new[] { "username", "provider_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_users_email_provider_id",
                table: "users");

            // The same rule applies to email: an address can appear once per provider_id, and rows
            // with a NULL email never clash.
            migrationBuilder.CreateIndex(
                name: "IX_U_email_pid",
                table: "users",
                columns: new[] { "email", "provider_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_users_username",
                table: "users");

            // Non-unique: several users under different providers may share a username, and this
            // index serves lookups by username alone.
            migrationBuilder.CreateIndex(
                name: "IX_U_name",
                table: "users",
                column: "username");

            migrationBuilder.DropIndex(
                name: "IX_users_email",
                table: "users");

            // Plain index on email alone, non-unique for the same reason as the username index
            // above it.
            migrationBuilder.CreateIndex(
                name: "IX_U_email",
                table: "users",
                column: "email");

            migrationBuilder.DropIndex(
                name: "IX_user_tenants_tenant_id",
                table: "user_tenants");

            // tenant_id is not part of the user_tenants key, which is user_id alone, so this index
            // is what FK_UT_tnt_utnt can use when it is added at the end of Up.
            migrationBuilder.CreateIndex(
                name: "IX_UT_tid",
                table: "user_tenants",
                column: "tenant_id");

            migrationBuilder.DropIndex(
                name: "IX_user_roles_user_id_role_id",
                table: "user_roles");

            // While user_roles has no primary key, this unique index is the only rule against a
            // second identical (user_id, role_id) row.
            migrationBuilder.CreateIndex(
                name: "IX_UR_uid_rid",
                table: "user_roles",
                columns: new[] { "user_id", "role_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_user_roles_user_id",
                table: "user_roles");

            // user_id leads the primary key added later, so MySQL could back FK_UR_user_urole with
            // either index; this one exists because the model declares IX_UR_uid.
            migrationBuilder.CreateIndex(
                name: "IX_UR_uid",
                table: "user_roles",
                column: "user_id");

            migrationBuilder.DropIndex(
                name: "IX_user_roles_role_id",
                table: "user_roles");

            // role_id is second in the key (user_id, role_id), and MySQL can use an index for a
            // foreign key only through its leading columns, so this index is the one
            // FK_UR_role_urole can rely on.
            migrationBuilder.CreateIndex(
                name: "IX_UR_rid",
                table: "user_roles",
                column: "role_id");

            migrationBuilder.DropIndex(
                name: "IX_user_properties_user_id_property_id",
                table: "user_properties");

            // The unique (user_id, property_id) index holds the line for user_properties until
            // PK_UP_uid_pid is added on the same columns.
            migrationBuilder.CreateIndex(
                name: "IX_UP_uid_pid",
                table: "user_properties",
                columns: new[] { "user_id", "property_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_user_properties_user_id",
                table: "user_properties");

            // Only the user_id index of user_properties is renamed. The index on property_id keeps
            // its conventional name, matching the unnamed HasIndex("PropertyId") in
            // BuildTargetModel, and it is the index FK_UP_prop_uprop can use.
            migrationBuilder.CreateIndex(
                name: "IX_UP_uid",
                table: "user_properties",
                column: "user_id");

            migrationBuilder.DropIndex(
                name: "IX_user_mappings_inner_user_id_external_user_id",
                table: "user_mappings");

            // user_mappings has no foreign keys and no key change here, so its indexes could be
            // swapped at any point in Up. The unique pair (inner_user_id, external_user_id) stops
            // the same mapping being stored twice.
            migrationBuilder.CreateIndex(
                name: "IX_UM_iuid_euid",
                table: "user_mappings",
                columns: new[] { "inner_user_id", "external_user_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_user_mappings_inner_user_id",
                table: "user_mappings");

            // Lookups by the inner user go through this index; a single inner_user_id may appear
            // on many rows, one for each external id it is mapped to.
            migrationBuilder.CreateIndex(
                name: "IX_UM_iuid",
                table: "user_mappings",
                column: "inner_user_id");

            migrationBuilder.DropIndex(
                name: "IX_user_mappings_external_user_id",
                table: "user_mappings");

            // In the model, external_user_id alone is the key of user_mappings, so each external
            // id maps to at most one inner user; this additional index on the same column is the
            // one the model names IX_UM_euid.
            migrationBuilder.CreateIndex(
                name: "IX_UM_euid",
                table: "user_mappings",
                column: "external_user_id");

            migrationBuilder.DropIndex(
                name: "IX_user_groups_user_id_group_id",
                table: "user_groups");

            // This unique index is (user_id, group_id), the reverse of the key (group_id,
            // user_id), so an index leads with each of the two columns.
            migrationBuilder.CreateIndex(
                name: "IX_UG_uid_gid",
                table: "user_groups",
                columns: new[] { "user_id", "group_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_user_groups_user_id",
                table: "user_groups");

            // user_id is second in the key of user_groups, so this index is the one
            // FK_UG_user_ugrp can use.
            migrationBuilder.CreateIndex(
                name: "IX_UG_uid",
                table: "user_groups",
                column: "user_id");

            migrationBuilder.DropIndex(
                name: "IX_user_groups_group_id",
                table: "user_groups");

            // group_id already leads the key; this plain index is the one the model declares as
            // IX_UG_gid.
            migrationBuilder.CreateIndex(
                name: "IX_UG_gid",
                table: "user_groups",
                column: "group_id");

            migrationBuilder.DropIndex(
                name: "IX_user_claims_user_id_name",
                table: "user_claims");

            // One row per user and claim name: a user with a row for department cannot get a
            // second department row, and a new value has to replace the old one.
            migrationBuilder.CreateIndex(
                name: "IX_UC_uid_name",
                table: "user_claims",
                columns: new[] { "user_id", "name" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_user_claims_user_id",
                table: "user_claims");

            // Index on user_id alone for reading all the claims of one user; it matches IX_UC_uid
            // in the model.
            migrationBuilder.CreateIndex(
                name: "IX_UC_uid",
                table: "user_claims",
                column: "user_id");

            migrationBuilder.DropIndex(
                name: "IX_tenants_name",
                table: "tenants");

            // Tenant names are unique and, per the model, required, so every tenant has a distinct
            // non-null name.
            migrationBuilder.CreateIndex(
                name: "IX_T_name",
                table: "tenants",
                column: "name",
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_tenant_props_name",
                table: "tenant_props");

            // tenant_props names are unique and required, as for tenants.
            migrationBuilder.CreateIndex(
                name: "IX_TP_name",
                table: "tenant_props",
                column: "name",
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_tenant_prop_values_tenant_id_tenant_prop_id",
                table: "tenant_prop_values");

            // A tenant can hold one value for each tenant property: tenant t1 may set property p1
            // once, and a second (t1, p1) row is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_TPV_tid_tpid",
                table: "tenant_prop_values",
                columns: new[] { "tenant_id", "tenant_prop_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_roles_name",
                table: "roles");

            // Role names are unique but nullable in the model; MySQL lets any number of rows keep
            // a NULL name.
            migrationBuilder.CreateIndex(
                name: "IX_R_name",
                table: "roles",
                column: "name",
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_role_permissions_role_id_permission_name",
                table: "role_permissions");

            // One row per role and permission name, so granting the same permission to a role
            // twice fails rather than adding a second row.
            migrationBuilder.CreateIndex(
                name: "IX_RP_rid_pname",
                table: "role_permissions",
                columns: new[] { "role_id", "permission_name" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_role_permissions_role_id",
                table: "role_permissions");

            // role_id leads the key of role_permissions; this plain index is the one the model
            // names IX_RP_rid.
            migrationBuilder.CreateIndex(
                name: "IX_RP_rid",
                table: "role_permissions",
                column: "role_id");

            migrationBuilder.DropIndex(
                name: "IX_role_mappings_external_role_inner_role_id",
                table: "role_mappings");

            // The unique index puts external_role first, the reverse of the key (inner_role_id,
            // external_role), so lookups by external role can use it.
            migrationBuilder.CreateIndex(
                name: "IX_RM_er_ir",
                table: "role_mappings",
                columns: new[] { "external_role", "inner_role_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_role_mappings_external_role",
                table: "role_mappings");

            // Plain index on external_role alone; an external role may map to several inner roles.
            migrationBuilder.CreateIndex(
                name: "IX_RM_er",
                table: "role_mappings",
                column: "external_role");

            migrationBuilder.DropIndex(
                name: "IX_login_logs_username",
                table: "login_logs");

            // login_logs has only this index besides its id key, and it serves lookups of a user's
            // login records by username.
            migrationBuilder.CreateIndex(
                name: "IX_LL_name",
                table: "login_logs",
                column: "username");

            migrationBuilder.DropIndex(
                name: "IX_identity_resource_claims_identity_resource_name_type",
                table: "identity_resource_claims");

            // An identity resource lists each claim type once; this matches the key
            // (identity_resource_name, type) added below.
            migrationBuilder.CreateIndex(
                name: "IX_IRC_irname_type",
                table: "identity_resource_claims",
                columns: new[] { "identity_resource_name", "type" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_identity_resource_claims_identity_resource_name",
                table: "identity_resource_claims");

            // The plain index on identity_resource_name is the one the model declares as
            // IX_IRC_irname.
            migrationBuilder.CreateIndex(
                name: "IX_IRC_irname",
                table: "identity_resource_claims",
                column: "identity_resource_name");

            migrationBuilder.DropIndex(
                name: "IX_groups_path",
                table: "groups");

            // The group path is unique while the name is not: two groups may both be called sales,
            // but only under different paths.
            migrationBuilder.CreateIndex(
                name: "IX_G_path",
                table: "groups",
                column: "path",
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_groups_parent_group_id",
                table: "groups");

            // parent_group_id is indexed but has no foreign key in the model, so nothing in the
            // database ties it to an existing group.
            migrationBuilder.CreateIndex(
                name: "IX_G_pgid",
                table: "groups",
                column: "parent_group_id");

            migrationBuilder.DropIndex(
                name: "IX_groups_name",
                table: "groups");

            // Non-unique name index on groups, matching IX_G_name in the model.
            migrationBuilder.CreateIndex(
                name: "IX_G_name",
                table: "groups",
                column: "name");

            migrationBuilder.DropIndex(
                name: "IX_external_users_external_user_name",
                table: "external_users");

            // external_user_name is required in the model but not unique; this index serves
            // lookups by it.
            migrationBuilder.CreateIndex(
                name: "IX_EU_euname",
                table: "external_users",
                column: "external_user_name");

            migrationBuilder.DropIndex(
                name: "IX_external_users_external_user_id",
                table: "external_users");

            // external_user_id is not unique in external_users; two rows may share it, and lookups
            // by it use this index.
            migrationBuilder.CreateIndex(
                name: "IX_EU_euid",
                table: "external_users",
                column: "external_user_id");

            migrationBuilder.DropIndex(
                name: "IX_external_user_attributes_external_user_id_name",
                table: "external_user_attributes");

            // An external user holds one value per attribute name, the same rule as the key
            // (external_user_id, name) added later.
            migrationBuilder.CreateIndex(
                name: "IX_EUA_euid_name",
                table: "external_user_attributes",
                columns: new[] { "external_user_id", "name" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_external_user_attributes_external_user_id",
                table: "external_user_attributes");

            // The plain external_user_id index is the one FK_EUA_eu_ea can use, although that
            // column also leads the key.
            migrationBuilder.CreateIndex(
                name: "IX_EUA_euid",
                table: "external_user_attributes",
                column: "external_user_id");

            migrationBuilder.DropIndex(
                name: "IX_customize_properties_name",
                table: "customize_properties");

            // Names in customize_properties are unique but nullable, so several rows may have no
            // name.
            migrationBuilder.CreateIndex(
                name: "IX_CP_name",
                table: "customize_properties",
                column: "name",
                unique: true);

            // RenameColumn keeps the data and only changes the name. ClientModel keeps the
            // property name UpdateAccessTokenClaimsOnRefresh and maps it to the new column in
            // BuildTargetModel, so LINQ queries are unaffected, but SQL written against the old
            // column name would fail.
            migrationBuilder.RenameColumn(
                name: "update_access_token_claims_on_refresh",
                table: "clients",
                newName: "update_token_claims_on_refresh");

            // The property AlwaysIncludeUserClaimsInIdToken keeps its full name; only the clients
            // column is shortened to always_include_user_claims.
            migrationBuilder.RenameColumn(
                name: "always_include_user_claims_in_id_token",
                table: "clients",
                newName: "always_include_user_claims");

            // AbsoluteRefreshTokenLifetime now maps to abs_refresh_token_lifetime, an int column
            // whose values are kept as they are.
            migrationBuilder.RenameColumn(
                name: "absolute_refresh_token_lifetime",
                table: "clients",
                newName: "abs_refresh_token_lifetime");

            migrationBuilder.DropIndex(
                name: "IX_client_scopes_client_id_scope",
                table: "client_scopes");

            // A client lists each scope once: (c1, openid) can exist once, while another client
            // may list openid too.
            migrationBuilder.CreateIndex(
                name: "IX_CS_cid_scope",
                table: "client_scopes",
                columns: new[] { "client_id", "scope" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_client_scopes_client_id",
                table: "client_scopes");

            // client_id leads every client child key; this plain index is the one the model
            // declares as IX_CS_cid.
            migrationBuilder.CreateIndex(
                name: "IX_CS_cid",
                table: "client_scopes",
                column: "client_id");

            migrationBuilder.DropIndex(
                name: "IX_client_redirect_uris_client_id_redirect_uri",
                table: "client_redirect_uris");

            // The same redirect URI may be registered by many clients but only once for each
            // client.
            migrationBuilder.CreateIndex(
                name: "IX_CRU_cid_ruri",
                table: "client_redirect_uris",
                columns: new[] { "client_id", "redirect_uri" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_client_redirect_uris_client_id",
                table: "client_redirect_uris");

            // Plain client_id index on client_redirect_uris, named IX_CRU_cid in the model.
            migrationBuilder.CreateIndex(
                name: "IX_CRU_cid",
                table: "client_redirect_uris",
                column: "client_id");

            migrationBuilder.DropIndex(
                name: "IX_client_grant_types_client_id_grant_type",
                table: "client_grant_types");

            // A client lists each grant type once; adding the same grant type again for one client
            // fails on this index.
            migrationBuilder.CreateIndex(
                name: "IX_CGT_cid_gt",
                table: "client_grant_types",
                columns: new[] { "client_id", "grant_type" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_client_grant_types_client_id",
                table: "client_grant_types");

            // Plain client_id index on client_grant_types, matching IX_CGT_cid.
            migrationBuilder.CreateIndex(
                name: "IX_CGT_cid",
                table: "client_grant_types",
                column: "client_id");

            migrationBuilder.DropIndex(
                name: "IX_client_cors_origins_client_id_origin",
                table: "client_cors_origins");

            // Each CORS origin appears at most once per client.
            migrationBuilder.CreateIndex(
                name: "IX_CCO_cid_origin",
                table: "client_cors_origins",
                columns: new[] { "client_id", "origin" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_client_cors_origins_client_id",
                table: "client_cors_origins");

            // Plain client_id index on client_cors_origins, matching IX_CCO_cid.
            migrationBuilder.CreateIndex(
                name: "IX_CCO_cid",
                table: "client_cors_origins",
                column: "client_id");

            migrationBuilder.DropIndex(
                name: "IX_client_claims_client_id_type",
                table: "client_claims");

            // client_claims allows one value per claim type per client, so a second row with the
            // same type for the same client is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_CC_cid_type",
                table: "client_claims",
                columns: new[] { "client_id", "type" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_client_claims_client_id",
                table: "client_claims");

            // Plain client_id index on client_claims, matching IX_CC_cid.
            migrationBuilder.CreateIndex(
                name: "IX_CC_cid",
                table: "client_claims",
                column: "client_id");

            migrationBuilder.DropIndex(
                name: "IX_claim_mappings_prop_name",
                table: "claim_mappings");

            // prop_name is required in the model but not unique, so several claim mappings may
            // point at the same property.
            migrationBuilder.CreateIndex(
                name: "IX_CM_pname",
                table: "claim_mappings",
                column: "prop_name");

            migrationBuilder.DropIndex(
                name: "IX_claim_mappings_name",
                table: "claim_mappings");

            // Claim mapping names are unique and required, so each name maps to exactly one row.
            migrationBuilder.CreateIndex(
                name: "IX_CM_name",
                table: "claim_mappings",
                column: "name",
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_api_secrets_api_resource_name_type",
                table: "api_secrets");

            // One secret per type for each API resource: a second secret of the same type for
            // resource r1 is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_AS_arname_type",
                table: "api_secrets",
                columns: new[] { "api_resource_name", "type" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_api_secrets_api_resource_name",
                table: "api_secrets");

            // Plain api_resource_name index on api_secrets, matching IX_AS_arname.
            migrationBuilder.CreateIndex(
                name: "IX_AS_arname",
                table: "api_secrets",
                column: "api_resource_name");

            migrationBuilder.DropIndex(
                name: "IX_api_scope_claims_api_scope_name_type",
                table: "api_scope_claims");

            // An API scope lists each claim type once, matching the key (api_scope_name, type).
            migrationBuilder.CreateIndex(
                name: "IX_ASC_asname_type",
                table: "api_scope_claims",
                columns: new[] { "api_scope_name", "type" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_api_scope_claims_api_scope_name",
                table: "api_scope_claims");

            // Plain api_scope_name index on api_scope_claims, matching IX_ASC_asname.
            migrationBuilder.CreateIndex(
                name: "IX_ASC_asname",
                table: "api_scope_claims",
                column: "api_scope_name");

            migrationBuilder.DropIndex(
                name: "IX_api_resource_scopes_api_resource_name_api_scope_name",
                table: "api_resource_scopes");

            // A resource and scope pair is linked once; (r1, s1) can exist once, while r1 may link
            // many scopes and s1 many resources.
            migrationBuilder.CreateIndex(
                name: "IX_ARS_arname_asname",
                table: "api_resource_scopes",
                columns: new[] { "api_resource_name", "api_scope_name" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_api_resource_scopes_api_scope_name",
                table: "api_resource_scopes");

            // api_scope_name is second in the api_resource_scopes key, so this index is the one
            // FK_ARS_as_ar can use.
            migrationBuilder.CreateIndex(
                name: "IX_ARS_asname",
                table: "api_resource_scopes",
                column: "api_scope_name");

            migrationBuilder.DropIndex(
                name: "IX_api_resource_scopes_api_resource_name",
                table: "api_resource_scopes");

            // Plain api_resource_name index on api_resource_scopes, matching IX_ARS_arname.
            migrationBuilder.CreateIndex(
                name: "IX_ARS_arname",
                table: "api_resource_scopes",
                column: "api_resource_name");

            migrationBuilder.DropIndex(
                name: "IX_api_resource_claims_api_resource_name_type",
                table: "api_resource_claims");

            // An API resource lists each claim type once, matching the key (api_resource_name,
            // type).
            migrationBuilder.CreateIndex(
                name: "IX_ARC_arname_type",
                table: "api_resource_claims",
                columns: new[] { "api_resource_name", "type" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_api_resource_claims_api_resource_name",
                table: "api_resource_claims");

            // Plain api_resource_name index on api_resource_claims, matching IX_ARC_arname.
            migrationBuilder.CreateIndex(
                name: "IX_ARC_arname",
                table: "api_resource_claims",
                column: "api_resource_name");

            // The table was renamed above, so the table argument is the new name while the index
            // name is still the old, cut one; both must be given as the database holds them at
            // this point.
            migrationBuilder.DropIndex(
                name: "IX_customize_property_available_values_customize_property_id_va~",
                table: "custom_property_values");

            // Each allowed value is listed once per property: property p1 may offer red once, and
            // another property may offer red as well.
            migrationBuilder.CreateIndex(
                name: "IX_CPAV_cpid_value",
                table: "custom_property_values",
                columns: new[] { "customize_property_id", "value" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_customize_property_available_values_customize_property_id",
                table: "custom_property_values");

            // Plain index on customize_property_id in custom_property_values, matching
            // IX_CPAV_cpid.
            migrationBuilder.CreateIndex(
                name: "IX_CPAV_cpid",
                table: "custom_property_values",
                column: "customize_property_id");

            // Cut name on the renamed table; as with the custom property index above, the old name
            // is paired with the new table name.
            migrationBuilder.DropIndex(
                name: "IX_client_post_logout_redirect_uris_client_id_post_logout_redir~",
                table: "client_logout_redirect_uris");

            // The column keeps its name, post_logout_redirect_uri; only the table and the index
            // names change.
            migrationBuilder.CreateIndex(
                name: "IX_CPLRU_cid_plruri",
                table: "client_logout_redirect_uris",
                columns: new[] { "client_id", "post_logout_redirect_uri" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_client_post_logout_redirect_uris_client_id",
                table: "client_logout_redirect_uris");

            // Plain client_id index on client_logout_redirect_uris, matching IX_CPLRU_cid.
            migrationBuilder.CreateIndex(
                name: "IX_CPLRU_cid",
                table: "client_logout_redirect_uris",
                column: "client_id");

            // This old index name is spelled out in full and lives on the renamed table
            // client_idp_restrictions.
            migrationBuilder.DropIndex(
                name: "IX_client_identity_provider_restrictions_client_id_provider",
                table: "client_idp_restrictions");

            // Each provider is listed at most once per client in the restriction list.
            migrationBuilder.CreateIndex(
                name: "IX_CIR_cid_provd",
                table: "client_idp_restrictions",
                columns: new[] { "client_id", "provider" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_client_identity_provider_restrictions_client_id",
                table: "client_idp_restrictions");

            // Plain client_id index on client_idp_restrictions, matching IX_CIR_cid.
            migrationBuilder.CreateIndex(
                name: "IX_CIR_cid",
                table: "client_idp_restrictions",
                column: "client_id");

            // Keys are added back only after every index swap. Adding a key fails if duplicate
            // rows got in while the table had none, and the unique indexes created above stop that
            // during the window. Down drops these keys by the exact names given here.
            migrationBuilder.AddPrimaryKey(
                name: "PK_UR_uid_rid",
                table: "user_roles",
                columns: new[] { "user_id", "role_id" });

            // Same columns as the key dropped earlier, (user_id, property_id), now named
            // PK_UP_uid_pid.
            migrationBuilder.AddPrimaryKey(
                name: "PK_UP_uid_pid",
                table: "user_properties",
                columns: new[] { "user_id", "property_id" });

            // The column order stays group_id then user_id, matching HasKey("GroupId", "UserId")
            // in the model.
            migrationBuilder.AddPrimaryKey(
                name: "PK_UG_gid_uid",
                table: "user_groups",
                columns: new[] { "group_id", "user_id" });

            // PK_UC_uid_cname covers (user_id, name) in user_claims.
            migrationBuilder.AddPrimaryKey(
                name: "PK_UC_uid_cname",
                table: "user_claims",
                columns: new[] { "user_id", "name" });

            // Same (tenant_id, tenant_prop_id) key on tenant_prop_values, now named
            // PK_TPV_tid_tpid.
            migrationBuilder.AddPrimaryKey(
                name: "PK_TPV_tid_tpid",
                table: "tenant_prop_values",
                columns: new[] { "tenant_id", "tenant_prop_id" });

            // PK_RP_rid_pname covers (role_id, permission_name) in role_permissions.
            migrationBuilder.AddPrimaryKey(
                name: "PK_RP_rid_pname",
                table: "role_permissions",
                columns: new[] { "role_id", "permission_name" });

            // role_mappings gets (inner_role_id, external_role) back, the order used by HasKey in
            // the model.
            migrationBuilder.AddPrimaryKey(
                name: "PK_RM_irid_er",
                table: "role_mappings",
                columns: new[] { "inner_role_id", "external_role" });

            // PK_IRC_irname_type covers (identity_resource_name, type).
            migrationBuilder.AddPrimaryKey(
                name: "PK_IRC_irname_type",
                table: "identity_resource_claims",
                columns: new[] { "identity_resource_name", "type" });

            // PK_EUA_euid_name covers (external_user_id, name).
            migrationBuilder.AddPrimaryKey(
                name: "PK_EUA_euid_name",
                table: "external_user_attributes",
                columns: new[] { "external_user_id", "name" });

            // The client child tables get back client_id plus their value column, from
            // client_scopes down to client_claims.
            migrationBuilder.AddPrimaryKey(
                name: "PK_CS_cid_scope",
                table: "client_scopes",
                columns: new[] { "client_id", "scope" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_CRU_cid_reuri",
                table: "client_redirect_uris",
                columns: new[] { "client_id", "redirect_uri" });

            // The key name PK_CGR_cid_gt is spelled differently from the index IX_CGT_cid_gt; Down
            // and the model use PK_CGR_cid_gt, so it must stay as written.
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

            // The api tables get back their pairs of parent name and type or scope name, under the
            // short names the model uses.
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

            // Keys for the three renamed tables are added on their new names, with the same
            // columns as before.
            migrationBuilder.AddPrimaryKey(
                name: "PK_CPAV_cpid_value",
                table: "custom_property_values",
                columns: new[] { "customize_property_id", "value" });

            // Spelled PK_CPRU_cid_plruri, unlike the IX_CPLRU indexes; the model and Down use this
            // exact name.
            migrationBuilder.AddPrimaryKey(
                name: "PK_CPRU_cid_plruri",
                table: "client_logout_redirect_uris",
                columns: new[] { "client_id", "post_logout_redirect_uri" });

            migrationBuilder.AddPrimaryKey(
                name: "PK_CIR_cid_provd",
                table: "client_idp_restrictions",
                columns: new[] { "client_id", "provider" });

            // Foreign keys come last so each finds its parent key and a child index in place.
            // Cascade means that deleting api resource r1 also deletes every api_resource_claims
            // row whose api_resource_name is r1.
            migrationBuilder.AddForeignKey(
                name: "FK_ARC_ar_uc",
                table: "api_resource_claims",
                column: "api_resource_name",
                principalTable: "api_resources",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            // Deleting an API resource removes its rows in api_resource_scopes; the scope rows in
            // api_scopes stay.
            migrationBuilder.AddForeignKey(
                name: "FK_ARS_ar_ars",
                table: "api_resource_scopes",
                column: "api_resource_name",
                principalTable: "api_resources",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            // Deleting an API scope removes its links to resources in api_resource_scopes; the
            // resources stay.
            migrationBuilder.AddForeignKey(
                name: "FK_ARS_as_ar",
                table: "api_resource_scopes",
                column: "api_scope_name",
                principalTable: "api_scopes",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            // Deleting an API scope also removes its claim rows in api_scope_claims.
            migrationBuilder.AddForeignKey(
                name: "FK_ASC_as_uc",
                table: "api_scope_claims",
                column: "api_scope_name",
                principalTable: "api_scopes",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            // Deleting an API resource removes its secrets as well as its claims and scope links.
            migrationBuilder.AddForeignKey(
                name: "FK_AS_ar_as",
                table: "api_secrets",
                column: "api_resource_name",
                principalTable: "api_resources",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            // The seven client links that follow all reference clients.client_id with cascade, so
            // deleting client c1 clears its rows from all seven child tables in one statement.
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

            // Added on the renamed table client_idp_restrictions, which only exists under that
            // name from the RenameTable step onward.
            migrationBuilder.AddForeignKey(
                name: "FK_CIR_clt_ipr",
                table: "client_idp_restrictions",
                column: "client_id",
                principalTable: "clients",
                principalColumn: "client_id",
                onDelete: ReferentialAction.Cascade);

            // Added on client_logout_redirect_uris, the renamed table, using its unchanged
            // client_id column.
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

            // custom_property_values rows go when their customize_properties row is deleted; the
            // principal column is id.
            migrationBuilder.AddForeignKey(
                name: "FK_CPAV_cp_av",
                table: "custom_property_values",
                column: "customize_property_id",
                principalTable: "customize_properties",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            // Deleting an external user removes its attribute rows.
            migrationBuilder.AddForeignKey(
                name: "FK_EUA_eu_ea",
                table: "external_user_attributes",
                column: "external_user_id",
                principalTable: "external_users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            // Deleting an identity resource removes its claim rows.
            migrationBuilder.AddForeignKey(
                name: "FK_IRC_ir_uc",
                table: "identity_resource_claims",
                column: "identity_resource_name",
                principalTable: "identity_resources",
                principalColumn: "name",
                onDelete: ReferentialAction.Cascade);

            // Deleting a role removes its permission rows; the permissions table itself is
            // untouched.
            migrationBuilder.AddForeignKey(
                name: "FK_RP_role_perm",
                table: "role_permissions",
                column: "role_id",
                principalTable: "roles",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            // tenant_prop_values has two cascades: deleting tenant t1 removes t1's values, and
            // deleting a property, shown next, removes every tenant's value for it.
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

            // The five user links that follow all cascade from users.id, so deleting a user clears
            // that user's claims, groups, properties, roles and tenant row.
            migrationBuilder.AddForeignKey(
                name: "FK_UC_user_uclm",
                table: "user_claims",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            // Deleting a group removes its membership rows in user_groups; the users themselves
            // stay.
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

            // Deleting a customize property removes each user's value for it, just as
            // FK_CPAV_cp_av removes its allowed values.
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

            // Deleting a role removes its assignments to users.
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

            // Deleting a tenant removes the user_tenants rows that point at it; the users stay.
            migrationBuilder.AddForeignKey(
                name: "FK_UT_tnt_utnt",
                table: "user_tenants",
                column: "tenant_id",
                principalTable: "tenants",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            // user_id is the whole key of user_tenants, so this link is one-to-one: a user has at
            // most one tenant row.
            migrationBuilder.AddForeignKey(
                name: "FK_UT_user_utnt",
                table: "user_tenants",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Reverses Up under the same ordering rule: new foreign keys first, then new keys, then
        /// tables renamed back, then index and column swaps, then the old keys and foreign keys.
        /// Because the tables are renamed back before the index work, every index statement after
        /// that uses the old table names.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each drop here names a constraint as Up created it, so renaming a constraint in Up
            // requires the same change here.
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

            // Keys are dropped by the names Up gave them; MySQL then holds no key on these tables
            // until the old names are added back near the end of Down.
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

            // From here on the tables carry their old names again, so the index drops below must
            // use customize_property_available_values and the other two old names.
            migrationBuilder.RenameTable(
                name: "custom_property_values",
                newName: "customize_property_available_values");

            migrationBuilder.RenameTable(
                name: "client_logout_redirect_uris",
                newName: "client_post_logout_redirect_uris");

            migrationBuilder.RenameTable(
                name: "client_idp_restrictions",
                newName: "client_identity_provider_restrictions");

            // The index swaps below mirror Up pair for pair, recreating each old name with the
            // same columns and uniqueness.
            migrationBuilder.DropIndex(
                name: "IX_U_name_pid",
                table: "users");

            // Restores the unique (username, provider_id) index under its earlier, longer name.
            migrationBuilder.CreateIndex(
                name: "IX_users_username_provider_id",
                table: "users",
                columns: new[] { "username", "provider_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_U_email_pid",
                table: "users");

            migrationBuilder.CreateIndex(
                name: "IX_users_email_provider_id",
                table: "users",
                columns: new[] { "email", "provider_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_U_name",
                table: "users");

            migrationBuilder.CreateIndex(
                name: "IX_users_username",
                table: "users",
                column: "username");

            migrationBuilder.DropIndex(
                name: "IX_U_email",
                table: "users");

            migrationBuilder.CreateIndex(
                name: "IX_users_email",
                table: "users",
                column: "email");

            migrationBuilder.DropIndex(
                name: "IX_UT_tid",
                table: "user_tenants");

            // Back under the conventional name; this is the index the restored
            // FK_user_tenants_tenants_tenant_id can use.
            migrationBuilder.CreateIndex(
                name: "IX_user_tenants_tenant_id",
                table: "user_tenants",
                column: "tenant_id");

            migrationBuilder.DropIndex(
                name: "IX_UR_uid_rid",
                table: "user_roles");

            // The unique pair keeps user_roles free of duplicates until the old key is added back.
            migrationBuilder.CreateIndex(
                name: "IX_user_roles_user_id_role_id",
                table: "user_roles",
                columns: new[] { "user_id", "role_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_UR_uid",
                table: "user_roles");

            migrationBuilder.CreateIndex(
                name: "IX_user_roles_user_id",
                table: "user_roles",
                column: "user_id");

            migrationBuilder.DropIndex(
                name: "IX_UR_rid",
                table: "user_roles");

            migrationBuilder.CreateIndex(
                name: "IX_user_roles_role_id",
                table: "user_roles",
                column: "role_id");

            migrationBuilder.DropIndex(
                name: "IX_UP_uid_pid",
                table: "user_properties");

            migrationBuilder.CreateIndex(
                name: "IX_user_properties_user_id_property_id",
                table: "user_properties",
                columns: new[] { "user_id", "property_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_UP_uid",
                table: "user_properties");

            migrationBuilder.CreateIndex(
                name: "IX_user_properties_user_id",
                table: "user_properties",
                column: "user_id");

            migrationBuilder.DropIndex(
                name: "IX_UM_iuid_euid",
                table: "user_mappings");

            // user_mappings gets back its earlier index names; nothing else on that table changes
            // in either direction.
            migrationBuilder.CreateIndex(
                name: "IX_user_mappings_inner_user_id_external_user_id",
                table: "user_mappings",
                columns: new[] { "inner_user_id", "external_user_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_UM_iuid",
                table: "user_mappings");

            migrationBuilder.CreateIndex(
                name: "IX_user_mappings_inner_user_id",
                table: "user_mappings",
                column: "inner_user_id");

            migrationBuilder.DropIndex(
                name: "IX_UM_euid",
                table: "user_mappings");

            migrationBuilder.CreateIndex(
                name: "IX_user_mappings_external_user_id",
                table: "user_mappings",
                column: "external_user_id");

            migrationBuilder.DropIndex(
                name: "IX_UG_uid_gid",
                table: "user_groups");

            migrationBuilder.CreateIndex(
                name: "IX_user_groups_user_id_group_id",
                table: "user_groups",
                columns: new[] { "user_id", "group_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_UG_uid",
                table: "user_groups");

            migrationBuilder.CreateIndex(
                name: "IX_user_groups_user_id",
                table: "user_groups",
                column: "user_id");

            migrationBuilder.DropIndex(
                name: "IX_UG_gid",
                table: "user_groups");

            migrationBuilder.CreateIndex(
                name: "IX_user_groups_group_id",
                table: "user_groups",
                column: "group_id");

            migrationBuilder.DropIndex(
                name: "IX_UC_uid_name",
                table: "user_claims");

            migrationBuilder.CreateIndex(
                name: "IX_user_claims_user_id_name",
                table: "user_claims",
                columns: new[] { "user_id", "name" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_UC_uid",
                table: "user_claims");

            migrationBuilder.CreateIndex(
                name: "IX_user_claims_user_id",
                table: "user_claims",
                column: "user_id");

            migrationBuilder.DropIndex(
                name: "IX_T_name",
                table: "tenants");

            // Unique name indexes for tenants, tenant_props and roles return under their
            // conventional names in the lines around here.
            migrationBuilder.CreateIndex(
                name: "IX_tenants_name",
                table: "tenants",
                column: "name",
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_TP_name",
                table: "tenant_props");

            migrationBuilder.CreateIndex(
                name: "IX_tenant_props_name",
                table: "tenant_props",
                column: "name",
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_TPV_tid_tpid",
                table: "tenant_prop_values");

            migrationBuilder.CreateIndex(
                name: "IX_tenant_prop_values_tenant_id_tenant_prop_id",
                table: "tenant_prop_values",
                columns: new[] { "tenant_id", "tenant_prop_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_R_name",
                table: "roles");

            migrationBuilder.CreateIndex(
                name: "IX_roles_name",
                table: "roles",
                column: "name",
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_RP_rid_pname",
                table: "role_permissions");

            migrationBuilder.CreateIndex(
                name: "IX_role_permissions_role_id_permission_name",
                table: "role_permissions",
                columns: new[] { "role_id", "permission_name" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_RP_rid",
                table: "role_permissions");

            migrationBuilder.CreateIndex(
                name: "IX_role_permissions_role_id",
                table: "role_permissions",
                column: "role_id");

            migrationBuilder.DropIndex(
                name: "IX_RM_er_ir",
                table: "role_mappings");

            // The external_role first order is kept, as in Up.
            migrationBuilder.CreateIndex(
                name: "IX_role_mappings_external_role_inner_role_id",
                table: "role_mappings",
                columns: new[] { "external_role", "inner_role_id" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_RM_er",
                table: "role_mappings");

            migrationBuilder.CreateIndex(
                name: "IX_role_mappings_external_role",
                table: "role_mappings",
                column: "external_role");

            migrationBuilder.DropIndex(
                name: "IX_LL_name",
                table: "login_logs");

            migrationBuilder.CreateIndex(
                name: "IX_login_logs_username",
                table: "login_logs",
                column: "username");

            migrationBuilder.DropIndex(
                name: "IX_IRC_irname_type",
                table: "identity_resource_claims");

            migrationBuilder.CreateIndex(
                name: "IX_identity_resource_claims_identity_resource_name_type",
                table: "identity_resource_claims",
                columns: new[] { "identity_resource_name", "type" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_IRC_irname",
                table: "identity_resource_claims");

            migrationBuilder.CreateIndex(
                name: "IX_identity_resource_claims_identity_resource_name",
                table: "identity_resource_claims",
                column: "identity_resource_name");

            migrationBuilder.DropIndex(
                name: "IX_G_path",
                table: "groups");

            // The unique path index returns as IX_groups_path.
            migrationBuilder.CreateIndex(
                name: "IX_groups_path",
                table: "groups",
                column: "path",
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_G_pgid",
                table: "groups");

            migrationBuilder.CreateIndex(
                name: "IX_groups_parent_group_id",
                table: "groups",
                column: "parent_group_id");

            migrationBuilder.DropIndex(
                name: "IX_G_name",
                table: "groups");

            migrationBuilder.CreateIndex(
                name: "IX_groups_name",
                table: "groups",
                column: "name");

            migrationBuilder.DropIndex(
                name: "IX_EU_euname",
                table: "external_users");

            migrationBuilder.CreateIndex(
                name: "IX_external_users_external_user_name",
                table: "external_users",
                column: "external_user_name");

            migrationBuilder.DropIndex(
                name: "IX_EU_euid",
                table: "external_users");

            migrationBuilder.CreateIndex(
                name: "IX_external_users_external_user_id",
                table: "external_users",
                column: "external_user_id");

            migrationBuilder.DropIndex(
                name: "IX_EUA_euid_name",
                table: "external_user_attributes");

            migrationBuilder.CreateIndex(
                name: "IX_external_user_attributes_external_user_id_name",
                table: "external_user_attributes",
                columns: new[] { "external_user_id", "name" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_EUA_euid",
                table: "external_user_attributes");

            migrationBuilder.CreateIndex(
                name: "IX_external_user_attributes_external_user_id",
                table: "external_user_attributes",
                column: "external_user_id");

            migrationBuilder.DropIndex(
                name: "IX_CP_name",
                table: "customize_properties");

            migrationBuilder.CreateIndex(
                name: "IX_customize_properties_name",
                table: "customize_properties",
                column: "name",
                unique: true);

            // The clients columns get their full names back; the data stays as it is, as in Up.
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

            migrationBuilder.DropIndex(
                name: "IX_CS_cid_scope",
                table: "client_scopes");

            migrationBuilder.CreateIndex(
                name: "IX_client_scopes_client_id_scope",
                table: "client_scopes",
                columns: new[] { "client_id", "scope" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_CS_cid",
                table: "client_scopes");

            migrationBuilder.CreateIndex(
                name: "IX_client_scopes_client_id",
                table: "client_scopes",
                column: "client_id");

            migrationBuilder.DropIndex(
                name: "IX_CRU_cid_ruri",
                table: "client_redirect_uris");

            migrationBuilder.CreateIndex(
                name: "IX_client_redirect_uris_client_id_redirect_uri",
                table: "client_redirect_uris",
                columns: new[] { "client_id", "redirect_uri" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_CRU_cid",
                table: "client_redirect_uris");

            migrationBuilder.CreateIndex(
                name: "IX_client_redirect_uris_client_id",
                table: "client_redirect_uris",
                column: "client_id");

            migrationBuilder.DropIndex(
                name: "IX_CGT_cid_gt",
                table: "client_grant_types");

            migrationBuilder.CreateIndex(
                name: "IX_client_grant_types_client_id_grant_type",
                table: "client_grant_types",
                columns: new[] { "client_id", "grant_type" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_CGT_cid",
                table: "client_grant_types");

            migrationBuilder.CreateIndex(
                name: "IX_client_grant_types_client_id",
                table: "client_grant_types",
                column: "client_id");

            migrationBuilder.DropIndex(
                name: "IX_CCO_cid_origin",
                table: "client_cors_origins");

            migrationBuilder.CreateIndex(
                name: "IX_client_cors_origins_client_id_origin",
                table: "client_cors_origins",
                columns: new[] { "client_id", "origin" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_CCO_cid",
                table: "client_cors_origins");

            migrationBuilder.CreateIndex(
                name: "IX_client_cors_origins_client_id",
                table: "client_cors_origins",
                column: "client_id");

            migrationBuilder.DropIndex(
                name: "IX_CC_cid_type",
                table: "client_claims");

            migrationBuilder.CreateIndex(
                name: "IX_client_claims_client_id_type",
                table: "client_claims",
                columns: new[] { "client_id", "type" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_CC_cid",
                table: "client_claims");

            migrationBuilder.CreateIndex(
                name: "IX_client_claims_client_id",
                table: "client_claims",
                column: "client_id");

            migrationBuilder.DropIndex(
                name: "IX_CM_pname",
                table: "claim_mappings");

            migrationBuilder.CreateIndex(
                name: "IX_claim_mappings_prop_name",
                table: "claim_mappings",
                column: "prop_name");

            migrationBuilder.DropIndex(
                name: "IX_CM_name",
                table: "claim_mappings");

            migrationBuilder.CreateIndex(
                name: "IX_claim_mappings_name",
                table: "claim_mappings",
                column: "name",
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_AS_arname_type",
                table: "api_secrets");

            migrationBuilder.CreateIndex(
                name: "IX_api_secrets_api_resource_name_type",
                table: "api_secrets",
                columns: new[] { "api_resource_name", "type" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_AS_arname",
                table: "api_secrets");

            migrationBuilder.CreateIndex(
                name: "IX_api_secrets_api_resource_name",
                table: "api_secrets",
                column: "api_resource_name");

            migrationBuilder.DropIndex(
                name: "IX_ASC_asname_type",
                table: "api_scope_claims");

            migrationBuilder.CreateIndex(
                name: "IX_api_scope_claims_api_scope_name_type",
                table: "api_scope_claims",
                columns: new[] { "api_scope_name", "type" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_ASC_asname",
                table: "api_scope_claims");

            migrationBuilder.CreateIndex(
                name: "IX_api_scope_claims_api_scope_name",
                table: "api_scope_claims",
                column: "api_scope_name");

            migrationBuilder.DropIndex(
                name: "IX_ARS_arname_asname",
                table: "api_resource_scopes");

            migrationBuilder.CreateIndex(
                name: "IX_api_resource_scopes_api_resource_name_api_scope_name",
                table: "api_resource_scopes",
                columns: new[] { "api_resource_name", "api_scope_name" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_ARS_asname",
                table: "api_resource_scopes");

            migrationBuilder.CreateIndex(
                name: "IX_api_resource_scopes_api_scope_name",
                table: "api_resource_scopes",
                column: "api_scope_name");

            migrationBuilder.DropIndex(
                name: "IX_ARS_arname",
                table: "api_resource_scopes");

            migrationBuilder.CreateIndex(
                name: "IX_api_resource_scopes_api_resource_name",
                table: "api_resource_scopes",
                column: "api_resource_name");

            migrationBuilder.DropIndex(
                name: "IX_ARC_arname_type",
                table: "api_resource_claims");

            migrationBuilder.CreateIndex(
                name: "IX_api_resource_claims_api_resource_name_type",
                table: "api_resource_claims",
                columns: new[] { "api_resource_name", "type" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_ARC_arname",
                table: "api_resource_claims");

            migrationBuilder.CreateIndex(
                name: "IX_api_resource_claims_api_resource_name",
                table: "api_resource_claims",
                column: "api_resource_name");

            // The table was renamed back at the start of Down, so the new short index name is
            // dropped from the old table name.
            migrationBuilder.DropIndex(
                name: "IX_CPAV_cpid_value",
                table: "customize_property_available_values");

            // The restored name is the cut form ending in ~, exactly as it existed before Up.
            migrationBuilder.CreateIndex(
                name: "IX_customize_property_available_values_customize_property_id_va~",
                table: "customize_property_available_values",
                columns: new[] { "customize_property_id", "value" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_CPAV_cpid",
                table: "customize_property_available_values");

            migrationBuilder.CreateIndex(
                name: "IX_customize_property_available_values_customize_property_id",
                table: "customize_property_available_values",
                column: "customize_property_id");

            migrationBuilder.DropIndex(
                name: "IX_CPLRU_cid_plruri",
                table: "client_post_logout_redirect_uris");

            // Also a cut name; it has to match the name Up drops so that Up can be applied again.
            migrationBuilder.CreateIndex(
                name: "IX_client_post_logout_redirect_uris_client_id_post_logout_redir~",
                table: "client_post_logout_redirect_uris",
                columns: new[] { "client_id", "post_logout_redirect_uri" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_CPLRU_cid",
                table: "client_post_logout_redirect_uris");

            migrationBuilder.CreateIndex(
                name: "IX_client_post_logout_redirect_uris_client_id",
                table: "client_post_logout_redirect_uris",
                column: "client_id");

            migrationBuilder.DropIndex(
                name: "IX_CIR_cid_provd",
                table: "client_identity_provider_restrictions");

            // Restored on client_identity_provider_restrictions, the old table name.
            migrationBuilder.CreateIndex(
                name: "IX_client_identity_provider_restrictions_client_id_provider",
                table: "client_identity_provider_restrictions",
                columns: new[] { "client_id", "provider" },
                unique: true);

            migrationBuilder.DropIndex(
                name: "IX_CIR_cid",
                table: "client_identity_provider_restrictions");

            migrationBuilder.CreateIndex(
                name: "IX_client_identity_provider_restrictions_client_id",
                table: "client_identity_provider_restrictions",
                column: "client_id");

            // The old key names come back with the same columns as in Up, including the group_id,
            // user_id order for user_groups.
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

            // The old foreign keys return with the same columns, parents and cascade rule as the
            // ones Up adds, only under the earlier names, two of which are cut forms ending in ~.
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

            migrationBuilder.AddForeignKey(
                name: "FK_customize_property_available_values_customize_properties_cus~",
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
                name: "FK_identity_resource_claims_identity_resources_identity_resourc~",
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

            migrationBuilder.AddForeignKey(
                name: "FK_user_tenants_users_user_id",
                table: "user_tenants",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// The model as it stands once Up has run; the Migration base class exposes it as
        /// TargetModel. Names for keys, indexes and constraints here must match what Up creates, or
        /// later migrations would refer to objects that do not exist.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // The 64 in MaxIdentifierLength is the database's identifier length limit; the names
            // ending in ~ in Up and Down are ones cut to fit it. ProductVersion only records the
            // tooling and has no effect on the schema.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Entities are named by their full type name as a string rather than by their CLR
            // type, so this model describes the schema without depending on the current model
            // classes.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    // The composite key and both indexes carry explicit names that match Up;
                    // without HasName the conventional names would not match the database.
                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_ARC_arname_type");

                    b.HasIndex("ApiResourceName")
                        .HasName("IX_ARC_arname");

                    // A unique index on exactly the key columns: it repeats the key's rule under a
                    // separate name.
                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_ARC_arname_type");

                    b.ToTable("api_resource_claims");
                });

            // API resources are keyed by name, which is the column the claim, scope and secret
            // tables point at.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name");

                    // bool properties map to non-null columns, so every row has an explicit value
                    // for enabled and required.
                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<bool>("Required")
                        .HasColumnName("required");

                    b.HasKey("Name");

                    b.ToTable("api_resources");
                });

            // A pure join table between api_resources and api_scopes, keyed by the pair of names.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("ApiScopeName")
                        .HasColumnName("api_scope_name");

                    b.HasKey("ApiResourceName", "ApiScopeName")
                        .HasName("PK_ARS_arname_asname");

                    b.HasIndex("ApiResourceName")
                        .HasName("IX_ARS_arname");

                    // The api_scope_name index backs lookups and the link to api_scopes, since
                    // that column is second in the key.
                    b.HasIndex("ApiScopeName")
                        .HasName("IX_ARS_asname");

                    b.HasIndex("ApiResourceName", "ApiScopeName")
                        .IsUnique()
                        .HasName("IX_ARS_arname_asname");

                    b.ToTable("api_resource_scopes");
                });

            // Claim types per API scope, keyed by (api_scope_name, type).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.Property<string>("ApiScopeName")
                        .HasColumnName("api_scope_name");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.HasKey("ApiScopeName", "Type")
                        .HasName("PK_ASC_asname_type");

                    b.HasIndex("ApiScopeName")
                        .HasName("IX_ASC_asname");

                    b.HasIndex("ApiScopeName", "Type")
                        .IsUnique()
                        .HasName("IX_ASC_asname_type");

                    b.ToTable("api_scope_claims");
                });

            // API scopes are keyed by name; api_resource_scopes and api_scope_claims point at it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", b =>
                {
                    b.Property<string>("Name")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name");

                    b.Property<bool>("Emphasize")
                        .HasColumnName("emphasize");

                    b.Property<bool>("Required")
                        .HasColumnName("required");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnName("show_in_discovery_document");

                    b.HasKey("Name");

                    b.ToTable("api_scopes");
                });

            // Secrets per API resource, keyed by (api_resource_name, type), so each resource holds
            // at most one secret per type.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    // created is a non-nullable DateTime, while expiration is nullable, so a
                    // secret can have no expiry at all.
                    b.Property<DateTime>("Created")
                        .HasColumnName("created");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<DateTime?>("Expiration")
                        .HasColumnName("expiration");

                    b.Property<string>("Value")
                        .HasColumnName("value");

                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_AS_arname_type");

                    b.HasIndex("ApiResourceName")
                        .HasName("IX_AS_arname");

                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_AS_arname_type");

                    b.ToTable("api_secrets");
                });

            // Claim mappings are keyed by id, with name and prop_name both required.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClaimMappingModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<bool>("IsBuiltIn")
                        .HasColumnName("is_built_in");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name");

                    b.Property<string>("PropName")
                        .IsRequired()
                        .HasColumnName("prop_name");

                    b.HasKey("Id");

                    // The name is unique while prop_name has only a plain index, matching
                    // IX_CM_name and IX_CM_pname in Up.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_CM_name");

                    b.HasIndex("PropName")
                        .HasName("IX_CM_pname");

                    b.ToTable("claim_mappings");
                });

            // One row per client and claim type, with value as a nullable extra column.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.Property<string>("Value")
                        .HasColumnName("value");

                    b.HasKey("ClientId", "Type")
                        .HasName("PK_CC_cid_type");

                    b.HasIndex("ClientId")
                        .HasName("IX_CC_cid");

                    b.HasIndex("ClientId", "Type")
                        .IsUnique()
                        .HasName("IX_CC_cid_type");

                    b.ToTable("client_claims");
                });

            // CORS origins per client; the table has only the two key columns.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("Origin")
                        .HasColumnName("origin");

                    b.HasKey("ClientId", "Origin")
                        .HasName("PK_CCO_cid_origin");

                    b.HasIndex("ClientId")
                        .HasName("IX_CCO_cid");

                    b.HasIndex("ClientId", "Origin")
                        .IsUnique()
                        .HasName("IX_CCO_cid_origin");

                    b.ToTable("client_cors_origins");
                });

            // Grant types per client, keyed by (client_id, grant_type).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("GrantType")
                        .HasColumnName("grant_type");

                    // The key name PK_CGR_cid_gt is the spelling Up uses; the indexes use CGT.
                    b.HasKey("ClientId", "GrantType")
                        .HasName("PK_CGR_cid_gt");

                    b.HasIndex("ClientId")
                        .HasName("IX_CGT_cid");

                    b.HasIndex("ClientId", "GrantType")
                        .IsUnique()
                        .HasName("IX_CGT_cid_gt");

                    b.ToTable("client_grant_types");
                });

            // Maps to client_idp_restrictions, the name set by RenameTable in Up.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("Provider")
                        .HasColumnName("provider");

                    b.HasKey("ClientId", "Provider")
                        .HasName("PK_CIR_cid_provd");

                    b.HasIndex("ClientId")
                        .HasName("IX_CIR_cid");

                    b.HasIndex("ClientId", "Provider")
                        .IsUnique()
                        .HasName("IX_CIR_cid_provd");

                    b.ToTable("client_idp_restrictions");
                });

            // Clients are keyed by client_id, which all seven client child tables point at.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Property<string>("ClientId")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("client_id");

                    // The property keeps the long name AbsoluteRefreshTokenLifetime while the
                    // column is the shortened abs_refresh_token_lifetime, one of the three renamed
                    // in Up.
                    b.Property<int>("AbsoluteRefreshTokenLifetime")
                        .HasColumnName("abs_refresh_token_lifetime");

                    b.Property<int>("AccessTokenLifetime")
                        .HasColumnName("access_token_lifetime");

                    // Stored as a plain int; the model records no conversion for it.
                    b.Property<int>("AccessTokenType")
                        .HasColumnName("access_token_type");

                    b.Property<bool>("AllowAccessTokenViaBrowser")
                        .HasColumnName("allow_access_token_via_browser");

                    b.Property<bool>("AllowOfflineAccess")
                        .HasColumnName("allow_offline_access");

                    b.Property<bool>("AllowPlainTextPkce")
                        .HasColumnName("allow_plain_text_pkce");

                    b.Property<bool>("AllowRememberConsent")
                        .HasColumnName("allow_remember_consent");

                    // Also renamed in Up: the property name ends in InIdToken, the column does
                    // not.
                    b.Property<bool>("AlwaysIncludeUserClaimsInIdToken")
                        .HasColumnName("always_include_user_claims");

                    b.Property<bool>("AlwaysSendClientClaims")
                        .HasColumnName("always_send_client_claims");

                    b.Property<int>("AuthCodeLifetime")
                        .HasColumnName("auth_code_lifetime");

                    // client_name and client_secret are the two required string columns; the other
                    // strings on clients are nullable.
                    b.Property<string>("ClientName")
                        .IsRequired()
                        .HasColumnName("client_name");

                    b.Property<string>("ClientSecret")
                        .IsRequired()
                        .HasColumnName("client_secret");

                    b.Property<string>("ClientUri")
                        .HasColumnName("client_uri");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<bool>("EnableLocalLogin")
                        .HasColumnName("enable_local_login");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<int>("IdentityTokenLifetime")
                        .HasColumnName("identity_token_lifetime");

                    b.Property<bool>("IncludeJwtId")
                        .HasColumnName("include_jwt_id");

                    b.Property<string>("LogoUri")
                        .HasColumnName("logo_uri");

                    b.Property<bool>("LogoutSessionRequired")
                        .HasColumnName("logout_session_required");

                    b.Property<string>("LogoutUri")
                        .HasColumnName("logout_uri");

                    b.Property<bool>("PrefixClientClaims")
                        .HasColumnName("prefix_client_claims");

                    b.Property<string>("ProtocolType")
                        .HasColumnName("protocol_type");

                    b.Property<int>("RefreshTokenExpirationType")
                        .HasColumnName("refresh_token_expiration_type");

                    b.Property<int>("RefreshTokenUsage")
                        .HasColumnName("refresh_token_usage");

                    b.Property<bool>("RequireClientSecret")
                        .HasColumnName("require_client_secret");

                    b.Property<bool>("RequireConsent")
                        .HasColumnName("require_consent");

                    b.Property<bool>("RequirePkce")
                        .HasColumnName("require_pkce");

                    b.Property<int>("SlidingRefreshTokenLifetime")
                        .HasColumnName("sliding_refresh_token_lifetime");

                    // The third renamed column: the property name keeps Access, the column
                    // update_token_claims_on_refresh drops it.
                    b.Property<bool>("UpdateAccessTokenClaimsOnRefresh")
                        .HasColumnName("update_token_claims_on_refresh");

                    b.HasKey("ClientId");

                    b.ToTable("clients");
                });

            // Maps to client_logout_redirect_uris while the entity and column names keep
            // PostLogout.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("PostLogoutRedirectUri")
                        .HasColumnName("post_logout_redirect_uri");

                    // The key name is spelled PK_CPRU while the indexes below use CPLRU; both
                    // spellings match Up.
                    b.HasKey("ClientId", "PostLogoutRedirectUri")
                        .HasName("PK_CPRU_cid_plruri");

                    b.HasIndex("ClientId")
                        .HasName("IX_CPLRU_cid");

                    b.HasIndex("ClientId", "PostLogoutRedirectUri")
                        .IsUnique()
                        .HasName("IX_CPLRU_cid_plruri");

                    b.ToTable("client_logout_redirect_uris");
                });

            // Redirect URIs per client, keyed by (client_id, redirect_uri).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("RedirectUri")
                        .HasColumnName("redirect_uri");

                    b.HasKey("ClientId", "RedirectUri")
                        .HasName("PK_CRU_cid_reuri");

                    b.HasIndex("ClientId")
                        .HasName("IX_CRU_cid");

                    b.HasIndex("ClientId", "RedirectUri")
                        .IsUnique()
                        .HasName("IX_CRU_cid_ruri");

                    b.ToTable("client_redirect_uris");
                });

            // Scopes per client, keyed by (client_id, scope).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("Scope")
                        .HasColumnName("scope");

                    b.HasKey("ClientId", "Scope")
                        .HasName("PK_CS_cid_scope");

                    b.HasIndex("ClientId")
                        .HasName("IX_CS_cid");

                    b.HasIndex("ClientId", "Scope")
                        .IsUnique()
                        .HasName("IX_CS_cid_scope");

                    b.ToTable("client_scopes");
                });

            // Maps to custom_property_values, the name set by RenameTable in Up, while the column
            // is still customize_property_id.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.Property<string>("CustomizePropertyId")
                        .HasColumnName("customize_property_id");

                    b.Property<string>("Value")
                        .HasColumnName("value");

                    b.HasKey("CustomizePropertyId", "Value")
                        .HasName("PK_CPAV_cpid_value");

                    b.HasIndex("CustomizePropertyId")
                        .HasName("IX_CPAV_cpid");

                    b.HasIndex("CustomizePropertyId", "Value")
                        .IsUnique()
                        .HasName("IX_CPAV_cpid_value");

                    b.ToTable("custom_property_values");
                });

            // Customize properties are keyed by id; users' values and the allowed values both
            // point at it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<string>("Name")
                        .HasColumnName("name");

                    b.Property<bool>("ShowInList")
                        .HasColumnName("show_in_list");

                    b.HasKey("Id");

                    // Unique but nullable, so any number of properties may have no name.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_CP_name");

                    b.ToTable("customize_properties");
                });

            // External login providers are keyed by provider_name and have no relationships or
            // indexes in the model.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalLoginProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("provider_name");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<string>("SettingsText")
                        .HasColumnName("settings_text");

                    b.HasKey("ProviderName");

                    b.ToTable("external_login_providers");
                });

            // Attributes per external user, keyed by (external_user_id, name).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnName("external_user_id");

                    b.Property<string>("Name")
                        .HasColumnName("name");

                    b.Property<string>("Value")
                        .HasColumnName("value");

                    b.HasKey("ExternalUserId", "Name")
                        .HasName("PK_EUA_euid_name");

                    b.HasIndex("ExternalUserId")
                        .HasName("IX_EUA_euid");

                    b.HasIndex("ExternalUserId", "Name")
                        .IsUnique()
                        .HasName("IX_EUA_euid_name");

                    b.ToTable("external_user_attributes");
                });

            // External users are keyed by id; the separate external_user_id column is required but
            // not unique.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    // external_provider, external_user_id and external_user_name are required;
                    // email and mobile may be null.
                    b.Property<string>("ExternalProvider")
                        .IsRequired()
                        .HasColumnName("external_provider");

                    b.Property<string>("ExternalUserEmail")
                        .HasColumnName("external_user_email");

                    b.Property<string>("ExternalUserId")
                        .IsRequired()
                        .HasColumnName("external_user_id");

                    b.Property<string>("ExternalUserMobile")
                        .HasColumnName("external_user_mobile");

                    b.Property<string>("ExternalUserName")
                        .IsRequired()
                        .HasColumnName("external_user_name");

                    b.HasKey("Id");

                    b.HasIndex("ExternalUserId")
                        .HasName("IX_EU_euid");

                    b.HasIndex("ExternalUserName")
                        .HasName("IX_EU_euname");

                    b.ToTable("external_users");
                });

            // Grants are keyed by a column named key, and the model gives them no indexes or
            // relationships.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GrantModel", b =>
                {
                    b.Property<string>("Key")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("key");

                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time");

                    // The only property in the model with a maximum length; every other string
                    // uses the provider's default mapping.
                    b.Property<string>("Data")
                        .HasColumnName("data")
                        .HasMaxLength(8000);

                    b.Property<DateTime?>("Expiration")
                        .HasColumnName("expiration");

                    b.Property<string>("SubjectId")
                        .HasColumnName("subject_id");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.HasKey("Key");

                    b.ToTable("grants");
                });

            // Groups are keyed by id; parent_group_id is a plain nullable column with an index but
            // no relationship in the model.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id");

                    b.Property<string>("Name")
                        .HasColumnName("name");

                    b.Property<string>("ParentGroupId")
                        .HasColumnName("parent_group_id");

                    b.Property<string>("Path")
                        .HasColumnName("path");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasName("IX_G_name");

                    b.HasIndex("ParentGroupId")
                        .HasName("IX_G_pgid");

                    // Path is the one unique column on groups, as IX_G_path enforces.
                    b.HasIndex("Path")
                        .IsUnique()
                        .HasName("IX_G_path");

                    b.ToTable("groups");
                });

            // Claim types per identity resource, keyed by (identity_resource_name, type).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.Property<string>("IdentityResourceName")
                        .HasColumnName("identity_resource_name");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.HasKey("IdentityResourceName", "Type")
                        .HasName("PK_IRC_irname_type");

                    b.HasIndex("IdentityResourceName")
                        .HasName("IX_IRC_irname");

                    b.HasIndex("IdentityResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_IRC_irname_type");

                    b.ToTable("identity_resource_claims");
                });

            // Identity resources are keyed by name, which identity_resource_claims points at.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name");

                    b.Property<bool>("Emphasize")
                        .HasColumnName("emphasize");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<bool>("Required")
                        .HasColumnName("required");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnName("show_in_discovery_document");

                    b.HasKey("Name");

                    b.ToTable("identity_resources");
                });

            // Not touched by Up or Down; its entry only carries the existing mapping into this
            // model.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LicenseStorageModel", b =>
                {
                    b.Property<string>("Key")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("ffz");

                    b.Property<string>("Content")
                        .HasColumnName("$$cas245");

                    b.Property<string>("CreationDateStr")
                        .HasColumnName("vew3x");

                    b.HasKey("Key");

                    b.ToTable("$$zz_z");
                });

            // Login logs are keyed by id, with a non-null error_count and last_try_time_utc per
            // row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LoginLogModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<int>("ErrorCount")
                        .HasColumnName("error_count");

                    b.Property<DateTime>("LastTryTimeUTC")
                        .HasColumnName("last_try_time_utc");

                    b.Property<string>("ProviderId")
                        .HasColumnName("provider_id");

                    b.Property<string>("Username")
                        .HasColumnName("username");

                    b.HasKey("Id");

                    b.HasIndex("Username")
                        .HasName("IX_LL_name");

                    b.ToTable("login_logs");
                });

            // Permissions are keyed by name; order is a reserved word in SQL and works as a column
            // name because the provider quotes identifiers.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.PermissionModel", b =>
                {
                    b.Property<string>("Name")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<int>("Order")
                        .HasColumnName("order");

                    b.HasKey("Name");

                    b.ToTable("permissions");
                });

            // Keyed by (inner_role_id, external_role) with no relationships, so inner_role_id is
            // not tied to roles in the database.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleMappingModel", b =>
                {
                    b.Property<string>("InnerRoleId")
                        .HasColumnName("inner_role_id");

                    b.Property<string>("ExternalRole")
                        .HasColumnName("external_role");

                    b.HasKey("InnerRoleId", "ExternalRole")
                        .HasName("PK_RM_irid_er");

                    b.HasIndex("ExternalRole")
                        .HasName("IX_RM_er");

                    // The unique index lists the same two columns in the opposite order to the
                    // key.
                    b.HasIndex("ExternalRole", "InnerRoleId")
                        .IsUnique()
                        .HasName("IX_RM_er_ir");

                    b.ToTable("role_mappings");
                });

            // Roles are keyed by id, with a unique but nullable name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<bool>("AllowEditPermissions")
                        .HasColumnName("allow_edit_permissions");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("create_time");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id");

                    b.Property<bool>("IsBuiltin")
                        .HasColumnName("is_builtin");

                    b.Property<string>("Name")
                        .HasColumnName("name");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_R_name");

                    b.ToTable("roles");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.Property<string>("RoleId")
                        .HasColumnName("role_id");

                    b.Property<string>("PermissionName")
                        .HasColumnName("permission_name");

                    b.HasKey("RoleId", "PermissionName")
                        .HasName("PK_RP_rid_pname");

                    b.HasIndex("RoleId")
                        .HasName("IX_RP_rid");

                    b.HasIndex("RoleId", "PermissionName")
                        .IsUnique()
                        .HasName("IX_RP_rid_pname");

                    b.ToTable("role_permissions");
                });

            // Security providers are keyed by provider_name, with an ordinal int and an enabled
            // flag, and have no indexes.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SecurityProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("provider_name");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<int>("Ordinal")
                        .HasColumnName("ordinal");

                    b.Property<string>("SettingsText")
                        .HasColumnName("settings_text");

                    b.HasKey("ProviderName");

                    b.ToTable("security_providers");
                });

            // System configs are keyed by company_name, so there is one row per distinct
            // company_name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SystemConfigModel", b =>
                {
                    b.Property<string>("CompanyName")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("company_name");

                    b.Property<string>("BgImage")
                        .HasColumnName("bg_image");

                    b.Property<int>("LockedTime")
                        .HasColumnName("locked_time");

                    b.Property<string>("LoginPageTip")
                        .HasColumnName("login_page_tip");

                    b.Property<string>("Logo")
                        .HasColumnName("logo");

                    b.Property<int>("PasswordPolicy")
                        .HasColumnName("password_policy");

                    b.Property<string>("SysIcon")
                        .HasColumnName("sys_icon");

                    b.HasKey("CompanyName");

                    b.ToTable("system_configs");
                });

            // Tenants are keyed by id, with a required, unique name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<string>("FromEmail")
                        .HasColumnName("from_email");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_T_name");

                    b.ToTable("tenants");
                });

            // Tenant properties are keyed by id; value_type is stored as an int.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name");

                    b.Property<bool>("Required")
                        .HasColumnName("required");

                    b.Property<int>("ValueType")
                        .HasColumnName("value_type");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_TP_name");

                    b.ToTable("tenant_props");
                });

            // Values per tenant and property, keyed by (tenant_id, tenant_prop_id).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TenantPropId")
                        .HasColumnName("tenant_prop_id");

                    b.Property<string>("Value")
                        .HasColumnName("value");

                    b.HasKey("TenantId", "TenantPropId")
                        .HasName("PK_TPV_tid_tpid");

                    // Unnamed, so it keeps its conventional name; Up neither drops nor renames
                    // this index.
                    b.HasIndex("TenantPropId");

                    b.HasIndex("TenantId", "TenantPropId")
                        .IsUnique()
                        .HasName("IX_TPV_tid_tpid");

                    b.ToTable("tenant_prop_values");
                });

            // Extra claims per user, keyed by (user_id, name).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id");

                    b.Property<string>("Name")
                        .HasColumnName("name");

                    b.Property<string>("Value")
                        .HasColumnName("value");

                    b.HasKey("UserId", "Name")
                        .HasName("PK_UC_uid_cname");

                    b.HasIndex("UserId")
                        .HasName("IX_UC_uid");

                    b.HasIndex("UserId", "Name")
                        .IsUnique()
                        .HasName("IX_UC_uid_name");

                    b.ToTable("user_claims");
                });

            // Membership rows between users and groups, keyed with group_id first.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    b.Property<string>("GroupId")
                        .HasColumnName("group_id");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id");

                    b.HasKey("GroupId", "UserId")
                        .HasName("PK_UG_gid_uid");

                    b.HasIndex("GroupId")
                        .HasName("IX_UG_gid");

                    b.HasIndex("UserId")
                        .HasName("IX_UG_uid");

                    // Unique on (user_id, group_id), the reverse of the key order.
                    b.HasIndex("UserId", "GroupId")
                        .IsUnique()
                        .HasName("IX_UG_uid_gid");

                    b.ToTable("user_groups");
                });

            // Keyed by external_user_id alone, so one external id maps to a single inner user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserMappingModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("external_user_id");

                    b.Property<string>("InnerUserId")
                        .HasColumnName("inner_user_id");

                    b.HasKey("ExternalUserId");

                    b.HasIndex("ExternalUserId")
                        .HasName("IX_UM_euid");

                    b.HasIndex("InnerUserId")
                        .HasName("IX_UM_iuid");

                    b.HasIndex("InnerUserId", "ExternalUserId")
                        .IsUnique()
                        .HasName("IX_UM_iuid_euid");

                    b.ToTable("user_mappings");
                });

            // Users are keyed by id; username and email are nullable, which affects the unique
            // indexes below.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<string>("Avatar")
                        .HasColumnName("avatar");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time");

                    b.Property<string>("Email")
                        .HasColumnName("email");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<string>("FirstName")
                        .HasColumnName("first_name");

                    b.Property<string>("LastName")
                        .HasColumnName("last_name");

                    b.Property<string>("Mobile")
                        .HasColumnName("mobile");

                    b.Property<string>("PasswordHash")
                        .HasColumnName("password_hash");

                    b.Property<string>("ProviderId")
                        .HasColumnName("provider_id");

                    b.Property<string>("Username")
                        .HasColumnName("username");

                    b.HasKey("Id");

                    // Two plain and two unique indexes: username and email are each unique only
                    // together with provider_id.
                    b.HasIndex("Email")
                        .HasName("IX_U_email");

                    b.HasIndex("Username")
                        .HasName("IX_U_name");

                    b.HasIndex("Email", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_email_pid");

                    b.HasIndex("Username", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_name_pid");

                    b.ToTable("users");
                });

            // A user's value for each customize property, keyed by (user_id, property_id).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id");

                    b.Property<string>("PropertyId")
                        .HasColumnName("property_id");

                    b.Property<string>("PropertyValue")
                        .HasColumnName("property_value");

                    b.HasKey("UserId", "PropertyId")
                        .HasName("PK_UP_uid_pid");

                    // Unnamed property_id index, left under its conventional name by Up, like the
                    // one in tenant_prop_values.
                    b.HasIndex("PropertyId");

                    b.HasIndex("UserId")
                        .HasName("IX_UP_uid");

                    b.HasIndex("UserId", "PropertyId")
                        .IsUnique()
                        .HasName("IX_UP_uid_pid");

                    b.ToTable("user_properties");
                });

            // Role assignments, keyed by (user_id, role_id).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id");

                    b.Property<string>("RoleId")
                        .HasColumnName("role_id");

                    b.HasKey("UserId", "RoleId")
                        .HasName("PK_UR_uid_rid");

                    b.HasIndex("RoleId")
                        .HasName("IX_UR_rid");

                    b.HasIndex("UserId")
                        .HasName("IX_UR_uid");

                    b.HasIndex("UserId", "RoleId")
                        .IsUnique()
                        .HasName("IX_UR_uid_rid");

                    b.ToTable("user_roles");
                });

            // One tenant per user: the key is user_id alone and tenant_id is required.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id");

                    b.Property<string>("TenantId")
                        .IsRequired()
                        .HasColumnName("tenant_id");

                    b.HasKey("UserId");

                    b.HasIndex("TenantId")
                        .HasName("IX_UT_tid");

                    b.ToTable("user_tenants");
                });

            // Relationships follow in a second pass, once every entity above is defined; each one
            // names the constraint Up creates.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // The navigation ApiResource on the claim and UserClaims on the resource model
                    // one-to-many, with cascade delete.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ARC_ar_uc");
                });

            // Two one-to-many links make api_resource_scopes a many-to-many join between resources
            // and scopes.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiResourceScopes")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ARS_ar_ars");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("ApiResources")
                        .HasForeignKey("ApiScopeName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ARS_as_ar");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiScopeName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ASC_as_uc");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_AS_ar_as");
                });

            // The seven client relationships that follow all cascade from ClientModel, each
            // through its own collection on the client.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("Claims")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CC_clt_clm");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedCorsOrigins")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CCO_clt_aco");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedGrantTypes")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CGT_clt_agt");
                });

            // The collection is IdentityProviderRestrictions on ClientModel, while the table is
            // client_idp_restrictions.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("IdentityProviderRestrictions")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CIR_clt_ipr");
                });

            // PostLogoutRedirectUris on the client maps to rows of client_logout_redirect_uris.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("PostLogoutRedirectUris")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CPLRU_clt_plruri");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("RedirectUris")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CRU_clt_ruri");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedScopes")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CS_clt_as");
                });

            // AvailableValues on CustomizePropertyModel holds the rows of custom_property_values.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CPAV_cp_av");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", "ExternalUser")
                        .WithMany("ExternalAttrs")
                        .HasForeignKey("ExternalUserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_EUA_eu_ea");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", "IdentityResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("IdentityResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_IRC_ir_uc");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_RP_role_perm");
                });

            // Two cascades on tenant_prop_values, from tenants and from tenant_props, each with
            // its own collection named TenantPropValues.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TPV_tnt_tpv");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantPropId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TPV_tp_tpv");
                });

            // ExtraClaims on UserModel holds the user_claims rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UC_user_uclm");
                });

            // user_groups joins groups and users, each side through a UserGroups collection.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", "Group")
                        .WithMany("UserGroups")
                        .HasForeignKey("GroupId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UG_grp_ugrp");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserGroups")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UG_user_ugrp");
                });

            // user_properties joins customize properties and users, with a cascade from each side.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "Property")
                        .WithMany("UserProperties")
                        .HasForeignKey("PropertyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UP_prop_uprop");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserProperties")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UP_user_uprop");
                });

            // user_roles joins roles and users, with a cascade from each side.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("UserRoles")
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UR_role_urole");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserRoles")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UR_user_urole");
                });

            // A tenant has many UserTenants, while a user has one UserTenant.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("UserTenants")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UT_tnt_utnt");

                    // For a one-to-one link the dependent type has to be named in HasForeignKey;
                    // here UserTenantModel holds the key, user_id, which is also its primary key.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserTenant")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", "UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UT_user_utnt");
                });
#pragma warning restore 612, 618
        }
    }
}
