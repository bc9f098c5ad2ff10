/*
 * Builds the initial MySQL schema for the identity store's database context and can remove it
 * again. Up issues one CreateTable per table, each with its columns and primary key, plus a
 * cascading foreign key for the child tables. Down drops every table Up created. Entity Framework
 * Core runs Up when this migration is applied and Down when it is reverted, and it records the
 * migration ID in its history table so an applied migration is not run again. Order matters both
 * ways: Up creates clients, customize_properties and external_users before the tables whose
 * foreign keys point at them, and Down drops those children first and the three parent tables
 * last.
 */
using System;
using GrapeCity.Enterprise.Identity.Database;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
    [DbContext(typeof(MySqlISDbContext))]
    [Migration("20190117082143_Initialize")]
    public partial class Initialize : Migration
    {
        /// <summary>
        /// Applies the schema by running the CreateTable calls in the order written, each becoming
        /// one CREATE TABLE statement. A string column given maxLength is bounded to that many
        /// characters, and a column with nullable: false has no default here, so every insert must
        /// supply it. MySQL commits each DDL statement on its own, so if one statement fails
        /// partway through, the tables already created stay behind and must be dropped before Up
        /// can run again.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The int id carries the MySql:AutoIncrement annotation, so MySQL numbers new rows
            // itself and inserts need not supply id. created and non_editable are required.
            // updated and last_accessed are nullable, so a freshly created row can leave them
            // empty.
            migrationBuilder.CreateTable(
                name: "api_resources",
                columns: table => new
                {
                    id = table.Column<int>(nullable: false)
                        .Annotation("MySql:AutoIncrement", true),
                    enabled = table.Column<bool>(nullable: false),
                    name = table.Column<string>(maxLength: 200, nullable: false),
                    display_name = table.Column<string>(maxLength: 200, nullable: true),
                    description = table.Column<string>(maxLength: 1000, nullable: true),
                    created = table.Column<DateTime>(nullable: false),
                    updated = table.Column<DateTime>(nullable: true),
                    last_accessed = table.Column<DateTime>(nullable: true),
                    non_editable = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // The constraint name given here is the one any later migration must use to
                    // drop or alter this key.
                    table.PrimaryKey("PK_api_resources", x => x.id);
                });

            // Keyed by an auto-incremented int, like api_resources. code, redirect_uri, client_id
            // and scope are required. nonce, code_challenge and code_challenge_method are
            // nullable, so a row may be stored without them. code_challenge_method allows at most
            // 10 characters. auth_time is a C# long, which maps to a 64-bit integer column.
            // authorization_code_ext has no length set here.
            migrationBuilder.CreateTable(
                name: "authorization_codes",
                columns: table => new
                {
                    authorization_code_id = table.Column<int>(nullable: false)
                        .Annotation("MySql:AutoIncrement", true),
                    user_id = table.Column<string>(maxLength: 1000, nullable: false),
                    code = table.Column<string>(maxLength: 500, nullable: false),
                    redirect_uri = table.Column<string>(maxLength: 500, nullable: false),
                    client_id = table.Column<string>(maxLength: 1000, nullable: false),
                    scope = table.Column<string>(maxLength: 2000, nullable: false),
                    nonce = table.Column<string>(maxLength: 1000, nullable: true),
                    code_challenge = table.Column<string>(maxLength: 200, nullable: true),
                    code_challenge_method = table.Column<string>(maxLength: 10, nullable: true),
                    is_open_id = table.Column<bool>(nullable: false),
                    issued_on = table.Column<DateTime>(nullable: false),
                    expires_at = table.Column<DateTime>(nullable: false),
                    authorization_code_ext = table.Column<string>(nullable: true),
                    auth_time = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    // Only authorization_code_id is declared unique. Nothing in this table stops
                    // two rows from holding the same code or client_id values.
                    table.PrimaryKey("PK_authorization_codes", x => x.authorization_code_id);
                });

            // client_id is a caller-supplied string of up to 1000 characters, not a generated
            // value. The sbyte columns (client_type, the restriction and allocation settings,
            // auth_by_identity, external_user_task) hold small integers from -128 to 127.
            // ldap_user_built_by_identity_left is a nullable bool, so it has three states: true,
            // false and null. app_category is likewise optional, while
            // external_user_output_channel is a required long.
            migrationBuilder.CreateTable(
                name: "clients",
                columns: table => new
                {
                    client_id = table.Column<string>(maxLength: 1000, nullable: false),
                    client_name = table.Column<string>(maxLength: 200, nullable: true),
                    display_name = table.Column<string>(maxLength: 1000, nullable: true),
                    client_uri = table.Column<string>(maxLength: 500, nullable: true),
                    enabled = table.Column<bool>(nullable: false),
                    logo_uri = table.Column<string>(maxLength: 500, nullable: true),
                    client_secrets = table.Column<string>(maxLength: 2000, nullable: true),
                    identity_provider = table.Column<string>(maxLength: 200, nullable: true),
                    pkce_required = table.Column<bool>(nullable: false),
                    client_type = table.Column<sbyte>(nullable: false),
                    client_initialized_access_token = table.Column<string>(maxLength: 500, nullable: true),
                    id_token_lifetime = table.Column<long>(nullable: false),
                    allow_access_token_via_browser = table.Column<bool>(nullable: false),
                    allow_implicit_token_via_browser = table.Column<bool>(nullable: false),
                    allow_implicit_flow_with_refresh_token = table.Column<bool>(nullable: false),
                    token_url = table.Column<string>(maxLength: 500, nullable: true),
                    id_token_url = table.Column<string>(maxLength: 500, nullable: true),
                    log_out_uri = table.Column<string>(maxLength: 500, nullable: true),
                    remarks = table.Column<string>(maxLength: 1000, nullable: true),
                    dept_restriction = table.Column<sbyte>(nullable: false),
                    role_restriction = table.Column<sbyte>(nullable: false),
                    user_level_control = table.Column<sbyte>(nullable: false),
                    auth_by_identity = table.Column<sbyte>(nullable: false),
                    dept_role_allocation_type = table.Column<sbyte>(nullable: false),
                    app_category = table.Column<int>(nullable: true),
                    ldap_endpoint = table.Column<string>(maxLength: 500, nullable: true),
                    ldap_admin_account = table.Column<string>(maxLength: 1000, nullable: true),
                    ldap_admin_password = table.Column<string>(maxLength: 1000, nullable: true),
                    ldap_user_container = table.Column<string>(maxLength: 1000, nullable: true),
                    ldap_group_container = table.Column<string>(maxLength: 1000, nullable: true),
                    external_user_task = table.Column<sbyte>(nullable: false),
                    external_user_task_desc = table.Column<string>(maxLength: 1000, nullable: true),
                    external_user_output_channel = table.Column<long>(nullable: false),
                    ldap_user_built_by_identity_left = table.Column<bool>(nullable: true),
                    created = table.Column<DateTime>(nullable: false),
                    updated = table.Column<DateTime>(nullable: true),
                    last_accessed = table.Column<DateTime>(nullable: true),
                    non_editable = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // Four tables created further down reference this key through foreign keys:
                    // clients_extra_configuration, client_post_logout_redirect_uris,
                    // client_redirect_uris and client_scopes. This table must therefore exist
                    // before any of them is created.
                    table.PrimaryKey("PK_clients", x => x.client_id);
                });

            // The long id is auto-incremented, so it maps to a 64-bit integer, and
            // customize_property_available_values must use the same type to reference it.
            // column_order uses decimal(20,10): 20 digits in total, 10 of them after the point, so
            // the largest value is 9999999999.9999999999, and a value such as 1.25 is stored
            // exactly. The created_by_* columns are required, while the updated_by_* columns and
            // updated_on stay null until a row is changed.
            migrationBuilder.CreateTable(
                name: "customize_properties",
                columns: table => new
                {
                    id = table.Column<long>(nullable: false)
                        .Annotation("MySql:AutoIncrement", true),
                    user_type = table.Column<long>(nullable: false),
                    group_name = table.Column<string>(maxLength: 200, nullable: false),
                    code = table.Column<string>(maxLength: 200, nullable: false),
                    name = table.Column<string>(maxLength: 200, nullable: false),
                    tips = table.Column<string>(maxLength: 2000, nullable: true),
                    created_by_id = table.Column<string>(maxLength: 1000, nullable: false),
                    created_by_name = table.Column<string>(maxLength: 200, nullable: false),
                    created_by_user_name = table.Column<string>(maxLength: 200, nullable: false),
                    created_on = table.Column<DateTime>(nullable: false),
                    updated_by_id = table.Column<string>(maxLength: 1000, nullable: true),
                    updated_by_user_name = table.Column<string>(maxLength: 200, nullable: true),
                    updated_by_name = table.Column<string>(maxLength: 200, nullable: true),
                    updated_on = table.Column<DateTime>(nullable: true),
                    control_type = table.Column<long>(nullable: false),
                    is_required = table.Column<bool>(nullable: false),
                    regex_rule = table.Column<string>(maxLength: 4000, nullable: true),
                    data_type = table.Column<int>(nullable: false),
                    is_visible = table.Column<bool>(nullable: false),
                    column_order = table.Column<decimal>(type: "decimal(20,10)", nullable: false),
                    description = table.Column<string>(maxLength: 2000, nullable: true),
                    length_limit = table.Column<int>(nullable: true),
                    is_archived = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // customize_property_available_values points at this id with cascade delete,
                    // so removing a property also removes its listed values.
                    table.PrimaryKey("PK_customize_properties", x => x.id);
                });

            // department_id is a caller-supplied string key. parent_department_id is required, so
            // every row, including one at the top of a hierarchy, needs some value there. No
            // foreign key ties it to department_id, so the database does not check that the parent
            // exists. location, grade and type are required ints that every insert must set.
            migrationBuilder.CreateTable(
                name: "departments",
                columns: table => new
                {
                    department_id = table.Column<string>(maxLength: 1000, nullable: false),
                    display_name = table.Column<string>(maxLength: 1000, nullable: true),
                    name = table.Column<string>(maxLength: 200, nullable: false),
                    parent_department_id = table.Column<string>(maxLength: 1000, nullable: false),
                    enabled = table.Column<bool>(nullable: false),
                    description = table.Column<string>(maxLength: 2000, nullable: true),
                    remarks = table.Column<string>(maxLength: 1000, nullable: true),
                    identity_provider = table.Column<string>(maxLength: 200, nullable: true),
                    created_by_id = table.Column<string>(maxLength: 1000, nullable: true),
                    created_by_name = table.Column<string>(maxLength: 200, nullable: true),
                    created_by_user_name = table.Column<string>(maxLength: 200, nullable: true),
                    created_on = table.Column<DateTime>(nullable: false),
                    updated_by_id = table.Column<string>(maxLength: 1000, nullable: true),
                    updated_by_user_name = table.Column<string>(maxLength: 200, nullable: true),
                    updated_by_name = table.Column<string>(maxLength: 200, nullable: true),
                    updated_by = table.Column<DateTime>(nullable: true),
                    managed_by_id = table.Column<string>(maxLength: 1000, nullable: true),
                    managed_by_name = table.Column<string>(maxLength: 200, nullable: true),
                    managed_by_user_name = table.Column<string>(maxLength: 200, nullable: true),
                    origin_parent_department_id = table.Column<string>(maxLength: 1000, nullable: true),
                    location = table.Column<int>(nullable: false),
                    external_code = table.Column<string>(maxLength: 100, nullable: true),
                    non_editable = table.Column<bool>(nullable: false),
                    grade = table.Column<int>(nullable: false),
                    type = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // Only department_id is unique. Two departments may share the same name or the
                    // same parent.
                    table.PrimaryKey("PK_departments", x => x.department_id);
                });

            // Rows are keyed by user_code. device_code, client_id and data are also required, and
            // data may hold up to 50000 characters. The string columns other than data have no
            // length set here. expiration is required, unlike in persisted_grants, where it is
            // nullable.
            migrationBuilder.CreateTable(
                name: "device_codes",
                columns: table => new
                {
                    user_code = table.Column<string>(nullable: false),
                    device_code = table.Column<string>(nullable: false),
                    subject_id = table.Column<string>(nullable: true),
                    session_id = table.Column<string>(nullable: true),
                    client_id = table.Column<string>(nullable: false),
                    description = table.Column<string>(nullable: true),
                    creation_time = table.Column<DateTime>(nullable: false),
                    expiration = table.Column<DateTime>(nullable: false),
                    data = table.Column<string>(maxLength: 50000, nullable: false)
                },
                constraints: table =>
                {
                    // Only user_code is unique here. No index or uniqueness is declared for
                    // device_code in this migration.
                    table.PrimaryKey("PK_device_codes", x => x.user_code);
                });

            // key and client_key are both required and capped at 40 characters. last_login_at and
            // created must be set on insert, while updated is optional.
            migrationBuilder.CreateTable(
                name: "devices",
                columns: table => new
                {
                    key = table.Column<string>(maxLength: 40, nullable: false),
                    client_key = table.Column<string>(maxLength: 40, nullable: false),
                    last_login_at = table.Column<DateTime>(nullable: false),
                    created = table.Column<DateTime>(nullable: false),
                    updated = table.Column<DateTime>(nullable: true)
                },
                constraints: table =>
                {
                    // The 40-character key column alone identifies a device, so inserting the same
                    // key twice fails.
                    table.PrimaryKey("PK_devices", x => x.key);
                });

            // grant_type_id is a caller-supplied string key of up to 1000 characters. name and
            // display_name are optional, and enabled and non_editable are required flags.
            migrationBuilder.CreateTable(
                name: "grant_types",
                columns: table => new
                {
                    grant_type_id = table.Column<string>(maxLength: 1000, nullable: false),
                    display_name = table.Column<string>(maxLength: 1000, nullable: true),
                    name = table.Column<string>(maxLength: 1000, nullable: true),
                    enabled = table.Column<bool>(nullable: false),
                    created = table.Column<DateTime>(nullable: false),
                    updated = table.Column<DateTime>(nullable: true),
                    last_accessed = table.Column<DateTime>(nullable: true),
                    non_editable = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // Only grant_type_id is unique, so two rows may share the same name.
                    table.PrimaryKey("PK_grant_types", x => x.grant_type_id);
                });

            // owner_id is the primary key, so there is at most one configuration row per owner.
            // front_channel_logout_url and cookie_name are given the explicit longtext column type
            // instead of a maxLength. site_name, site_url and the password and captcha settings
            // are required, so a configuration row cannot be saved without them. The created_by_*
            // columns are required, and the updated_by_* columns are optional.
            migrationBuilder.CreateTable(
                name: "identity_config",
                columns: table => new
                {
                    owner_id = table.Column<string>(maxLength: 200, nullable: false),
                    site_name = table.Column<string>(maxLength: 1000, nullable: false),
                    front_channel_logout_url = table.Column<string>(type: "longtext", nullable: true),
                    cookie_name = table.Column<string>(type: "longtext", nullable: true),
                    cookie_expires = table.Column<int>(nullable: false),
                    captcha_count = table.Column<int>(nullable: false),
                    captcha_interval_time = table.Column<int>(nullable: false),
                    created_by_id = table.Column<string>(maxLength: 200, nullable: false),
                    created_by_name = table.Column<string>(maxLength: 200, nullable: false),
                    created_by_user_name = table.Column<string>(maxLength: 200, nullable: false),
                    created_on = table.Column<DateTime>(nullable: false),
                    updated_by_id = table.Column<string>(maxLength: 200, nullable: true),
                    updated_by_user_name = table.Column<string>(maxLength: 200, nullable: true),
                    updated_by_name = table.Column<string>(maxLength: 200, nullable: true),
                    updated_on = table.Column<DateTime>(nullable: true),
                    site_url = table.Column<string>(maxLength: 1000, nullable: false),
                    site_description = table.Column<string>(maxLength: 2000, nullable: true),
                    expired_influence_child_organization = table.Column<bool>(nullable: false),
                    password_must_meet_complexity_requirements = table.Column<bool>(nullable: false),
                    minimum_password_length = table.Column<int>(nullable: false),
                    enforce_password_history = table.Column<int>(nullable: false),
                    maximum_password_age = table.Column<int>(nullable: false),
                    is_user_multi_login_enabled = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // owner_id is capped at 200 characters here, shorter than the 1000-character
                    // string keys of clients and departments.
                    table.PrimaryKey("PK_identity_config", x => x.owner_id);
                });

            // secret, authority and redirect_uri are required, so a provider row cannot be saved
            // without them. client_id is optional and capped at 200 characters. The
            // requested_scopes, response_type and additional_parameters columns are nullable and
            // each allow up to 2000 characters.
            migrationBuilder.CreateTable(
                name: "identity_providers",
                columns: table => new
                {
                    identity_provider_id = table.Column<string>(maxLength: 1000, nullable: false),
                    display_name = table.Column<string>(maxLength: 1000, nullable: true),
                    name = table.Column<string>(maxLength: 1000, nullable: true),
                    secret = table.Column<string>(maxLength: 2000, nullable: false),
                    authority = table.Column<string>(maxLength: 500, nullable: false),
                    redirect_uri = table.Column<string>(maxLength: 500, nullable: false),
                    requested_scopes = table.Column<string>(maxLength: 2000, nullable: true),
                    response_type = table.Column<string>(maxLength: 2000, nullable: true),
                    additional_parameters = table.Column<string>(maxLength: 2000, nullable: true),
                    client_id = table.Column<string>(maxLength: 200, nullable: true),
                    created = table.Column<DateTime>(nullable: false),
                    updated = table.Column<DateTime>(nullable: true),
                    last_accessed = table.Column<DateTime>(nullable: true),
                    non_editable = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // The string identity_provider_id is the only unique column. No foreign key
                    // from other tables' identity_provider columns is declared in this migration.
                    table.PrimaryKey("PK_identity_providers", x => x.identity_provider_id);
                });

            // A link table between client ids and identity resource ids. No foreign key is
            // declared to clients or identity_resources, so the database does not check that
            // either id exists, and deleting a client or resource leaves its link rows in place.
            migrationBuilder.CreateTable(
                name: "identity_resource_x_clients",
                columns: table => new
                {
                    client_id = table.Column<string>(maxLength: 1000, nullable: false),
                    identity_resource_id = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // The composite key makes each (client_id, identity_resource_id) pair unique.
                    // For example, ("app1", 3) can be stored once, but ("app1", 4) and ("app2", 3)
                    // are separate rows.
                    table.PrimaryKey("PK_identity_resource_x_clients", x => new { x.client_id, x.identity_resource_id });
                });

            // The int id is auto-incremented. name is required and capped at 200 characters, and
            // the required, emphasize and enabled flags must all be set on insert.
            migrationBuilder.CreateTable(
                name: "identity_resources",
                columns: table => new
                {
                    id = table.Column<int>(nullable: false)
                        .Annotation("MySql:AutoIncrement", true),
                    name = table.Column<string>(maxLength: 200, nullable: false),
                    display_name = table.Column<string>(maxLength: 200, nullable: true),
                    description = table.Column<string>(maxLength: 1000, nullable: true),
                    required = table.Column<bool>(nullable: false),
                    emphasize = table.Column<bool>(nullable: false),
                    enabled = table.Column<bool>(nullable: false),
                    created = table.Column<DateTime>(nullable: false),
                    updated = table.Column<DateTime>(nullable: true),
                    last_accessed = table.Column<DateTime>(nullable: true),
                    non_editable = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // Only the generated id is unique, so two resources may share the same name.
                    table.PrimaryKey("PK_identity_resources", x => x.id);
                });

            // key is the primary key, and no length is set for it here. type is capped at 50
            // characters, client_id at 200 and data at 50000. expiration and consumed_time are
            // nullable, so a grant can be stored with no expiry and with no consumed time yet.
            migrationBuilder.CreateTable(
                name: "persisted_grants",
                columns: table => new
                {
                    key = table.Column<string>(nullable: false),
                    type = table.Column<string>(maxLength: 50, nullable: false),
                    subject_id = table.Column<string>(maxLength: 200, nullable: true),
                    session_id = table.Column<string>(maxLength: 100, nullable: true),
                    client_id = table.Column<string>(maxLength: 200, nullable: false),
                    description = table.Column<string>(maxLength: 200, nullable: true),
                    creation_time = table.Column<DateTime>(nullable: false),
                    expiration = table.Column<DateTime>(nullable: true),
                    consumed_time = table.Column<DateTime>(nullable: true),
                    data = table.Column<string>(maxLength: 50000, nullable: false)
                },
                constraints: table =>
                {
                    // Only key is unique. The subject_id, session_id and client_id columns carry
                    // no index in this migration.
                    table.PrimaryKey("PK_persisted_grants", x => x.key);
                });

            // Each row pairs an app_id with a push_host and holds the key and secret for that
            // pair. created is required and updated is optional.
            migrationBuilder.CreateTable(
                name: "pushers",
                columns: table => new
                {
                    app_id = table.Column<string>(maxLength: 1000, nullable: false),
                    push_host = table.Column<string>(maxLength: 1000, nullable: false),
                    key = table.Column<string>(maxLength: 200, nullable: false),
                    secret = table.Column<string>(maxLength: 500, nullable: false),
                    created = table.Column<DateTime>(nullable: false),
                    updated = table.Column<DateTime>(nullable: true),
                    non_editable = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // The key spans both columns, so one app_id may have several push hosts, but
                    // the same (app_id, push_host) pair can be stored only once.
                    table.PrimaryKey("PK_pushers", x => new { x.app_id, x.push_host });
                });

            // The int key is auto-incremented. refresh_token (up to 500 characters) and
            // protected_ticket (up to 2000) are required. issued_on and expires_at must both be
            // set. refresh_token_ext has no length set here.
            migrationBuilder.CreateTable(
                name: "refresh_tokens",
                columns: table => new
                {
                    refresh_token_id = table.Column<int>(nullable: false)
                        .Annotation("MySql:AutoIncrement", true),
                    user_id = table.Column<string>(maxLength: 1000, nullable: false),
                    client_id = table.Column<string>(maxLength: 1000, nullable: false),
                    issued_on = table.Column<DateTime>(nullable: false),
                    expires_at = table.Column<DateTime>(nullable: false),
                    refresh_token = table.Column<string>(maxLength: 500, nullable: false),
                    protected_ticket = table.Column<string>(maxLength: 2000, nullable: false),
                    enabled = table.Column<bool>(nullable: false),
                    refresh_token_ext = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // Only refresh_token_id is unique. Nothing in this table prevents duplicate
                    // refresh_token strings.
                    table.PrimaryKey("PK_refresh_tokens", x => x.refresh_token_id);
                });

            // The int id is auto-incremented. title, content and the other string columns have no
            // length set here. title, content, create_time, display_type and display_order are
            // required, while expired_time is nullable, so a notice may have no expiry.
            migrationBuilder.CreateTable(
                name: "sys_notices",
                columns: table => new
                {
                    id = table.Column<int>(nullable: false)
                        .Annotation("MySql:AutoIncrement", true),
                    title = table.Column<string>(nullable: false),
                    content = table.Column<string>(nullable: false),
                    create_time = table.Column<DateTime>(nullable: false),
                    is_show = table.Column<bool>(nullable: false),
                    icon = table.Column<string>(nullable: true),
                    color = table.Column<string>(nullable: true),
                    is_open_url = table.Column<bool>(nullable: false),
                    open_url = table.Column<string>(nullable: true),
                    display_type = table.Column<int>(nullable: false),
                    target_users = table.Column<string>(nullable: true),
                    expired_time = table.Column<DateTime>(nullable: true),
                    is_new_window_open = table.Column<bool>(nullable: false),
                    display_order = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // Only the generated id is unique, so several notices may share the same
                    // display_order.
                    table.PrimaryKey("PK_sys_notices", x => x.id);
                });

            // The int id is auto-incremented. name and domain are required and capped at 200
            // characters, and backup_time must be set on every insert.
            migrationBuilder.CreateTable(
                name: "system",
                columns: table => new
                {
                    id = table.Column<int>(nullable: false)
                        .Annotation("MySql:AutoIncrement", true),
                    backup_time = table.Column<DateTime>(nullable: false),
                    name = table.Column<string>(maxLength: 200, nullable: false),
                    domain = table.Column<string>(maxLength: 200, nullable: false),
                    description = table.Column<string>(maxLength: 2000, nullable: true),
                    is_front_channel_redirect = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // Only the generated id is unique. Nothing limits the table to one row.
                    table.PrimaryKey("PK_system", x => x.id);
                });

            // Unlike the auto-incremented tables, user_action_id has no MySql:AutoIncrement
            // annotation, so MySQL does not generate it and each insert must supply a new id.
            // action_by and action_by_name are required, and payload may hold up to 20000
            // characters. external_user_id is a nullable int with no foreign key, so it is not
            // checked against external_users and is not cleared when a user is deleted.
            migrationBuilder.CreateTable(
                name: "user_actions",
                columns: table => new
                {
                    user_action_id = table.Column<int>(nullable: false),
                    action_type = table.Column<long>(nullable: false),
                    action_by = table.Column<string>(maxLength: 1000, nullable: false),
                    action_by_user_name = table.Column<string>(maxLength: 200, nullable: true),
                    action_by_name = table.Column<string>(maxLength: 200, nullable: false),
                    action_on = table.Column<DateTime>(nullable: false),
                    action_remark = table.Column<string>(maxLength: 1000, nullable: true),
                    external_user_id = table.Column<int>(nullable: true),
                    auth_time = table.Column<long>(nullable: false),
                    ip = table.Column<string>(maxLength: 20, nullable: true),
                    payload = table.Column<string>(maxLength: 20000, nullable: true)
                },
                constraints: table =>
                {
                    // The supplied user_action_id must be unique, so inserting a repeated id
                    // fails.
                    table.PrimaryKey("PK_user_actions", x => x.user_action_id);
                });

            // The key is supplied by the caller, as it has no auto-increment annotation. The three
            // sum columns are required ints, and day is stored as a long. request_server_node is
            // an optional text of up to 50 characters, kept next to a required int
            // request_server_node_enum.
            migrationBuilder.CreateTable(
                name: "user_login_day_statistics",
                columns: table => new
                {
                    user_login_day_statistics_id = table.Column<int>(nullable: false),
                    sum_user = table.Column<int>(nullable: false),
                    sum_success_user = table.Column<int>(nullable: false),
                    sum_fail_user = table.Column<int>(nullable: false),
                    day = table.Column<long>(nullable: false),
                    request_server_node = table.Column<string>(maxLength: 50, nullable: true),
                    request_server_node_enum = table.Column<int>(nullable: false),
                    created = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    // Only the id is unique here, so nothing stops several rows carrying the same
                    // day and server node.
                    table.PrimaryKey("PK_user_login_day_statistics", x => x.user_login_day_statistics_id);
                });

            // Holds a required sum_user, time_span and long auth_time per row. The key
            // user_login_statistics_id is not auto-incremented, so inserts supply it.
            migrationBuilder.CreateTable(
                name: "user_login_minute_statistics",
                columns: table => new
                {
                    user_login_statistics_id = table.Column<int>(nullable: false),
                    sum_user = table.Column<int>(nullable: false),
                    time_span = table.Column<int>(nullable: false),
                    auth_time = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    // The key column's name differs from the table name's pattern, so code mapping
                    // this table must use user_login_statistics_id as written.
                    table.PrimaryKey("PK_user_login_minute_statistics", x => x.user_login_statistics_id);
                });

            // The key is caller-supplied. client_id, user_id and user_name are required, each up
            // to 1000 characters. logout_time is nullable, so an open session has no value there
            // until it ends, next to the required is_end flag. external_user_id is a nullable int
            // with no foreign key declared.
            migrationBuilder.CreateTable(
                name: "user_login_record",
                columns: table => new
                {
                    user_login_record_id = table.Column<int>(nullable: false),
                    client_id = table.Column<string>(maxLength: 1000, nullable: false),
                    user_id = table.Column<string>(maxLength: 1000, nullable: false),
                    user_name = table.Column<string>(maxLength: 1000, nullable: false),
                    user_display_name = table.Column<string>(maxLength: 1000, nullable: true),
                    user_type = table.Column<long>(nullable: false),
                    user_ip = table.Column<string>(maxLength: 100, nullable: true),
                    identity_provider = table.Column<string>(maxLength: 200, nullable: true),
                    login_time = table.Column<DateTime>(nullable: false),
                    is_end = table.Column<bool>(nullable: false),
                    logout_time = table.Column<DateTime>(nullable: true),
                    is_sucess = table.Column<bool>(nullable: false),
                    client_type = table.Column<int>(nullable: false),
                    device_type = table.Column<string>(maxLength: 10, nullable: true),
                    device_info = table.Column<string>(maxLength: 200, nullable: true),
                    browser_info = table.Column<string>(maxLength: 200, nullable: true),
                    auth_time = table.Column<long>(nullable: false),
                    request_server_node = table.Column<string>(maxLength: 50, nullable: true),
                    request_server_node_enum = table.Column<int>(nullable: false),
                    external_user_id = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    // Only user_login_record_id is unique, so one user may have any number of
                    // login rows for the same client.
                    table.PrimaryKey("PK_user_login_record", x => x.user_login_record_id);
                });

            // Holds one required sum_second count and a long auth_time per row. The key is
            // supplied by the caller.
            migrationBuilder.CreateTable(
                name: "user_login_second_statistics",
                columns: table => new
                {
                    user_login_second_statistics_id = table.Column<int>(nullable: false),
                    sum_second = table.Column<int>(nullable: false),
                    auth_time = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    // Only the supplied id is unique, so two rows may carry the same auth_time.
                    table.PrimaryKey("PK_user_login_second_statistics", x => x.user_login_second_statistics_id);
                });

            // Holds a required number count per day and per server node. The key is supplied by
            // the caller, as there is no auto-increment annotation.
            migrationBuilder.CreateTable(
                name: "user_relogin_statistics",
                columns: table => new
                {
                    user_relogin_statistics_id = table.Column<int>(nullable: false),
                    number = table.Column<int>(nullable: false),
                    day = table.Column<long>(nullable: false),
                    request_server_node = table.Column<string>(maxLength: 50, nullable: true),
                    request_server_node_enum = table.Column<int>(nullable: false),
                    created = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    // Only the supplied id is unique here.
                    table.PrimaryKey("PK_user_relogin_statistics", x => x.user_relogin_statistics_id);
                });

            // Holds per-client settings linked to clients by client_id.
            // clients_extra_configuration_id is supplied by the caller, and client_id is not
            // declared unique, so a client may have more than one row. private_key and public_key
            // allow up to 4000 characters each.
            migrationBuilder.CreateTable(
                name: "clients_extra_configuration",
                columns: table => new
                {
                    clients_extra_configuration_id = table.Column<int>(nullable: false),
                    client_id = table.Column<string>(maxLength: 1000, nullable: false),
                    third_party_api_url = table.Column<string>(maxLength: 500, nullable: true),
                    custom_theme = table.Column<string>(maxLength: 1000, nullable: true),
                    enterprise_code = table.Column<string>(maxLength: 50, nullable: true),
                    login_redirect_url_including_enterprise_code = table.Column<string>(maxLength: 500, nullable: true),
                    private_key = table.Column<string>(maxLength: 4000, nullable: true),
                    public_key = table.Column<string>(maxLength: 4000, nullable: true)
                },
                constraints: table =>
                {
                    // The caller-supplied int id, not client_id, identifies each row.
                    table.PrimaryKey("PK_clients_extra_configuration", x => x.clients_extra_configuration_id);
                    // Inserting a row whose client_id is not in clients fails. Deleting a client
                    // deletes its extra configuration rows because of the cascade.
                    table.ForeignKey(
                        name: "FK_clients_extra_configuration_clients_client_id",
                        column: x => x.client_id,
                        principalTable: "clients",
                        principalColumn: "client_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Lists the post-logout redirect URIs of each client, one URI per row, each up to 500
            // characters.
            migrationBuilder.CreateTable(
                name: "client_post_logout_redirect_uris",
                columns: table => new
                {
                    client_id = table.Column<string>(maxLength: 1000, nullable: false),
                    post_logout_redirect_uri = table.Column<string>(maxLength: 500, nullable: false)
                },
                constraints: table =>
                {
                    // The composite key lets a client list a URI once. The same URI may still
                    // appear under different clients.
                    table.PrimaryKey("PK_client_post_logout_redirect_uris", x => new { x.client_id, x.post_logout_redirect_uri });
                    // Ties each URI row to an existing client, and the cascade removes a client's
                    // URIs when the client row is deleted.
                    table.ForeignKey(
                        name: "FK_client_post_logout_redirect_uris_clients_client_id",
                        column: x => x.client_id,
                        principalTable: "clients",
                        principalColumn: "client_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Lists each client's allowed redirect URIs, one per row, keyed by the client and the
            // URI together.
            migrationBuilder.CreateTable(
                name: "client_redirect_uris",
                columns: table => new
                {
                    client_id = table.Column<string>(maxLength: 1000, nullable: false),
                    redirect_uri = table.Column<string>(maxLength: 500, nullable: false)
                },
                constraints: table =>
                {
                    // A repeated (client_id, redirect_uri) pair is rejected, so duplicates must be
                    // filtered before insert.
                    table.PrimaryKey("PK_client_redirect_uris", x => new { x.client_id, x.redirect_uri });
                    // Rows must reference an existing client, and the cascade removes them
                    // together with that client.
                    table.ForeignKey(
                        name: "FK_client_redirect_uris_clients_client_id",
                        column: x => x.client_id,
                        principalTable: "clients",
                        principalColumn: "client_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Lists each client's scopes, one per row, with each scope capped at 200 characters.
            migrationBuilder.CreateTable(
                name: "client_scopes",
                columns: table => new
                {
                    client_id = table.Column<string>(maxLength: 1000, nullable: false),
                    scope = table.Column<string>(maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    // Each scope can be listed once per client, while several clients may list the
                    // same scope.
                    table.PrimaryKey("PK_client_scopes", x => new { x.client_id, x.scope });
                    // Deleting a client removes its scope rows through the cascade. An insert for
                    // an unknown client_id fails.
                    table.ForeignKey(
                        name: "FK_client_scopes_clients_client_id",
                        column: x => x.client_id,
                        principalTable: "clients",
                        principalColumn: "client_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Holds the allowed values of a custom property. customize_property_id is a long so
            // that it matches the 64-bit id of customize_properties.
            migrationBuilder.CreateTable(
                name: "customize_property_available_values",
                columns: table => new
                {
                    customize_property_id = table.Column<long>(nullable: false),
                    value = table.Column<string>(maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    // Each value may appear once per property. For example, (7, "A") and (7, "B")
                    // are two rows, but a second (7, "A") is rejected.
                    table.PrimaryKey("PK_customize_property_available_values", x => new { x.customize_property_id, x.value });
                    // The constraint name ends in "~" because Entity Framework Core shortens names
                    // longer than MySQL's 64-character identifier limit. Later migrations that
                    // touch this key must use the shortened string exactly.
                    table.ForeignKey(
                        name: "FK_customize_property_available_values_customize_properties_cus~",
                        column: x => x.customize_property_id,
                        principalTable: "customize_properties",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The int id is auto-incremented. identity_number and name are required and capped at
            // 200 characters, and the lock, confirmation, archive and visibility flags are all
            // required. logged_in_fail_count is a required long. The optional dates expired_time,
            // last_logged_in_on and alter_password_time stay null until set.
            migrationBuilder.CreateTable(
                name: "external_users",
                columns: table => new
                {
                    id = table.Column<int>(nullable: false)
                        .Annotation("MySql:AutoIncrement", true),
                    identity_number = table.Column<string>(maxLength: 200, nullable: false),
                    name = table.Column<string>(maxLength: 200, nullable: false),
                    identity_provider = table.Column<string>(maxLength: 200, nullable: true),
                    removed = table.Column<bool>(nullable: false),
                    remarks = table.Column<string>(maxLength: 1000, nullable: true),
                    email = table.Column<string>(maxLength: 200, nullable: true),
                    mobile_phone_number = table.Column<string>(maxLength: 20, nullable: true),
                    wechat_number = table.Column<string>(maxLength: 200, nullable: true),
                    qq_number = table.Column<string>(maxLength: 20, nullable: true),
                    created_by_id = table.Column<string>(maxLength: 1000, nullable: true),
                    created_by_name = table.Column<string>(maxLength: 200, nullable: true),
                    created_by_user_name = table.Column<string>(maxLength: 200, nullable: true),
                    created_on = table.Column<DateTime>(nullable: false),
                    updated_by_id = table.Column<string>(maxLength: 1000, nullable: true),
                    updated_by_user_name = table.Column<string>(maxLength: 200, nullable: true),
                    updated_by_name = table.Column<string>(maxLength: 200, nullable: true),
                    updated_on = table.Column<DateTime>(nullable: true),
                    password = table.Column<string>(maxLength: 200, nullable: true),
                    is_lock = table.Column<bool>(nullable: false),
                    confirm_email = table.Column<string>(maxLength: 200, nullable: true),
                    confirm_mobile_phone_number = table.Column<string>(maxLength: 20, nullable: true),
                    email_confirmed = table.Column<bool>(nullable: false),
                    expired_time = table.Column<DateTime>(nullable: true),
                    logon_disabled = table.Column<bool>(nullable: false),
                    mobile_phone_number_confirmed = table.Column<bool>(nullable: false),
                    confirm_password = table.Column<string>(maxLength: 50, nullable: true),
                    last_logged_in_on = table.Column<DateTime>(nullable: true),
                    last_logged_in_ip = table.Column<string>(maxLength: 20, nullable: true),
                    last_logged_in_request_server_node = table.Column<string>(maxLength: 50, nullable: true),
                    last_logged_in_request_server_node_enum = table.Column<int>(nullable: false),
                    logged_in_fail_count = table.Column<long>(nullable: false),
                    is_first_login = table.Column<bool>(nullable: false),
                    archived = table.Column<bool>(nullable: false),
                    is_old_password_encryp = table.Column<bool>(nullable: false),
                    request_first_login_url = table.Column<string>(maxLength: 500, nullable: true),
                    external_code = table.Column<string>(maxLength: 100, nullable: true),
                    non_editable = table.Column<bool>(nullable: false),
                    is_visibility = table.Column<bool>(nullable: false),
                    is_identity_password_expired = table.Column<bool>(nullable: false),
                    alter_password_time = table.Column<DateTime>(nullable: true)
                },
                constraints: table =>
                {
                    // external_user_attributes references this generated id with cascade delete,
                    // so the table is created just before that child table.
                    table.PrimaryKey("PK_external_users", x => x.id);
                });

            // Holds name and value pairs for each external user. value is required and may be up
            // to 2000 characters.
            migrationBuilder.CreateTable(
                name: "external_user_attributes",
                columns: table => new
                {
                    external_user_id = table.Column<int>(nullable: false),
                    name = table.Column<string>(maxLength: 200, nullable: false),
                    value = table.Column<string>(maxLength: 2000, nullable: false)
                },
                constraints: table =>
                {
                    // The key on (external_user_id, name) allows one value per attribute name per
                    // user. Setting the same attribute again needs an update, not a second insert.
                    table.PrimaryKey("PK_external_user_attributes", x => new { x.external_user_id, x.name });
                    // The user must exist before its attributes are inserted, and deleting the
                    // user deletes all of its attributes.
                    table.ForeignKey(
                        name: "FK_external_user_attributes_external_users_external_user_id",
                        column: x => x.external_user_id,
                        principalTable: "external_users",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });
        }

        /// <summary>
        /// Reverts Up by dropping every table it created, which discards all of their data. MySQL
        /// refuses to drop a table that a foreign key still references, so the tables holding
        /// foreign keys are dropped before clients, customize_properties and external_users at the
        /// end.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The tables with no foreign keys to or from other tables can be dropped in any order
            // relative to each other.
            migrationBuilder.DropTable(
                name: "api_resources");

            migrationBuilder.DropTable(
                name: "authorization_codes");

            // This drop and the next three remove the tables that reference clients, which lets
            // clients be dropped further down.
            migrationBuilder.DropTable(
                name: "client_post_logout_redirect_uris");

            migrationBuilder.DropTable(
                name: "client_redirect_uris");

            migrationBuilder.DropTable(
                name: "client_scopes");

            migrationBuilder.DropTable(
                name: "clients_extra_configuration");

            // This table references customize_properties, so it must be dropped before that parent
            // table.
            migrationBuilder.DropTable(
                name: "customize_property_available_values");

            migrationBuilder.DropTable(
                name: "departments");

            migrationBuilder.DropTable(
                name: "device_codes");

            migrationBuilder.DropTable(
                name: "devices");

            // This table references external_users, so it must be dropped before that parent table
            // is dropped at the end.
            migrationBuilder.DropTable(
                name: "external_user_attributes");

            migrationBuilder.DropTable(
                name: "grant_types");

            migrationBuilder.DropTable(
                name: "identity_config");

            migrationBuilder.DropTable(
                name: "identity_providers");

            // No foreign key was declared for this link table, so its position in the drop order
            // does not matter.
            migrationBuilder.DropTable(
                name: "identity_resource_x_clients");

            migrationBuilder.DropTable(
                name: "identity_resources");

            migrationBuilder.DropTable(
                name: "persisted_grants");

            migrationBuilder.DropTable(
                name: "pushers");

            migrationBuilder.DropTable(
                name: "refresh_tokens");

            migrationBuilder.DropTable(
                name: "sys_notices");

            migrationBuilder.DropTable(
                name: "system");

            migrationBuilder.DropTable(
                name: "user_actions");

            migrationBuilder.DropTable(
                name: "user_login_day_statistics");

            migrationBuilder.DropTable(
                name: "user_login_minute_statistics");

            migrationBuilder.DropTable(
                name: "user_login_record");

            migrationBuilder.DropTable(
                name: "user_login_second_statistics");

            migrationBuilder.DropTable(
                name: "user_relogin_statistics");

            // Dropped only after all four tables that reference client_id are gone. Moving this
            // drop earlier would make MySQL reject it.
            migrationBuilder.DropTable(
                name: "clients");

            // customize_property_available_values was dropped above, so nothing references this
            // table any longer.
            migrationBuilder.DropTable(
                name: "customize_properties");

            // Last, because external_user_attributes, its only dependent, was dropped earlier in
            // this method.
            migrationBuilder.DropTable(
                name: "external_users");
        }
    }
}
