/*
 * Builds the initial PostgreSQL schema for the identity service through Entity Framework Core
 * migrations, and fills it with the starting rows the service reads. Up works in four passes over
 * one MigrationBuilder. It creates every table with its primary key, then adds indexes, then adds
 * the foreign keys that link child tables to ApplicationClient and IdentityResource, and finally
 * inserts seed rows with parents ahead of the children that reference them. Seed rows tie together
 * in two ways. AdminRole scopes and ClientScope entries name scopes and resources by their Name
 * strings, while claim rows and client child rows point at parent ids.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.Database;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

namespace GrapeCity.Enterprise.Identity.Migrations
{
    [DbContext(typeof(PostgresISDbContext))]
    [Migration("20181116021413_Initialize")]
    public partial class Initialize : Migration
    {
        #region Up

        /// <summary>
        /// Operations run in the order they are recorded on the builder, so each CreateTable must
        /// come before any index, key or insert that names its table. Most foreign keys are added
        /// after all tables exist because AppCodes is created before ApplicationClient, which it
        /// references. ApiClaim can declare its key inline because ApiScope is already created by
        /// then. Seed inserts come last, after every constraint is in place, so each seeded child
        /// row must find its parent row already inserted.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is a caller-supplied string of up to 128 characters with no value generation, so
            // every insert must provide a unique key. Length-limited strings become bounded
            // varchar columns, and PostgreSQL rejects longer values instead of trimming them;
            // columns without maxLength, such as Description and UserAgent, are unbounded text.
            // IpAddress allows 39 characters, enough for a full IPv6 text form: eight groups of
            // four hex digits plus seven colons gives 32 + 7 = 39. The timestamp-without-time-zone
            // type stores no offset, so DateTime values are kept as written and their Kind is not
            // kept.
            migrationBuilder.CreateTable(
                name: "ActivityLog",
                columns: table => new
                {
                    Id = table.Column<string>(maxLength: 128, nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Description = table.Column<string>(nullable: true),
                    InitiatorId = table.Column<uint>(nullable: false),
                    InitiatorName = table.Column<string>(maxLength: 64, nullable: true),
                    Result = table.Column<string>(maxLength: 16, nullable: false),
                    LogType = table.Column<string>(maxLength: 64, nullable: false),
                    Application = table.Column<string>(maxLength: 64, nullable: false),
                    Host = table.Column<string>(maxLength: 64, nullable: true),
                    IpAddress = table.Column<string>(maxLength: 39, nullable: true),
                    UserAgent = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // The key covers the string Id alone; lookups by time go through the DateTime
                    // index created later in Up, not through this key.
                    table.PrimaryKey("PK_ActivityLog", x => x.Id);
                });

            // Id is an identity column generated by default. The database supplies a number when
            // an insert leaves Id out, but an explicit value is still accepted, which is what lets
            // the seed rows insert roles 1 to 3. Scopes is stored through the project's
            // JsonCollection wrapper around a list of scope names. Disabled is a nullable int
            // rather than a bool, and both it and DisabledDateTime are null for every seeded role.
            migrationBuilder.CreateTable(
                name: "AdminRole",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(maxLength: 32, nullable: true),
                    NormalizedName = table.Column<string>(maxLength: 256, nullable: true),
                    DisplayName = table.Column<string>(maxLength: 32, nullable: true),
                    Scopes = table.Column<JsonCollection<List<string>>>(nullable: true),
                    Disabled = table.Column<int>(nullable: true),
                    DisabledDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ConcurrencyStamp = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // Name and NormalizedName each get a filtered unique index later. With the
                    // uppercase normalization seen in the seed rows, Administrators and
                    // administrators both map to ADMINISTRATORS, so the second of them is rejected
                    // even though the Name values differ in case.
                    table.PrimaryKey("PK_AdminRole", x => x.Id);
                });

            // Name is required and unique through IX_ApiScope_Name. Other data refers to a scope
            // either by this Name string, as AdminRole.Scopes and ClientScope.Scope do, or by its
            // numeric Id, as ApiClaim.ApiScope_Id does. ClaimTypesString and TokenString are
            // unbounded text; the seed rows store an empty JSON object in ClaimTypesString and
            // null in TokenString. Category is an int whose values the schema does not define.
            migrationBuilder.CreateTable(
                name: "ApiScope",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Enabled = table.Column<bool>(nullable: false),
                    Name = table.Column<string>(maxLength: 200, nullable: false),
                    DisplayName = table.Column<string>(maxLength: 200, nullable: true),
                    Description = table.Column<string>(maxLength: 1000, nullable: true),
                    Required = table.Column<bool>(nullable: false),
                    Emphasize = table.Column<bool>(nullable: false),
                    Internal = table.Column<bool>(nullable: false),
                    GroupName = table.Column<string>(maxLength: 200, nullable: true),
                    Category = table.Column<int>(nullable: false),
                    ClaimTypesString = table.Column<string>(nullable: true),
                    ShowInDiscoveryDocument = table.Column<bool>(nullable: false),
                    TokenString = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // ApiClaim references this Id with a restricting key, so a scope that still
                    // has claim rows cannot be deleted until those rows are removed or their
                    // ApiScope_Id is cleared.
                    table.PrimaryKey("PK_ApiScope", x => x.Id);
                });

            // The acting user and the target user are each recorded as an id and a name copy, and
            // no foreign key ties UserId or TargetUserId to any table. Deleting whatever those ids
            // point at therefore never blocks on audit rows and never cascades into them.
            // TargetUserIdType is nullable while UserIdType is not, so a row may lack a target
            // type but always has an actor type.
            migrationBuilder.CreateTable(
                name: "AuditLog",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserId = table.Column<long>(nullable: false),
                    UserName = table.Column<string>(maxLength: 32, nullable: true),
                    UserIdType = table.Column<int>(nullable: false),
                    IpAddress = table.Column<string>(maxLength: 39, nullable: true),
                    DateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Action = table.Column<int>(nullable: false),
                    TargetUserId = table.Column<long>(nullable: false),
                    TargetUserName = table.Column<string>(maxLength: 32, nullable: true),
                    TargetUserIdType = table.Column<int>(nullable: true),
                    Description = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // The identity Id is a long. Separate indexes on DateTime, UserId and
                    // TargetUserId are added later.
                    table.PrimaryKey("PK_AuditLog", x => x.Id);
                });

            // Code is the key and carries the identity-by-default annotation, so a value is
            // generated only when an insert leaves Code out; every seed row supplies an explicit
            // code such as 110000. Name, NamePinyin and NameFirstLetters are all required, and
            // Name is limited to 32 characters.
            migrationBuilder.CreateTable(
                name: "ChinaAreaCode",
                columns: table => new
                {
                    Code = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(maxLength: 32, nullable: false),
                    NamePinyin = table.Column<string>(maxLength: 128, nullable: false),
                    NameFirstLetters = table.Column<string>(maxLength: 32, nullable: false)
                },
                constraints: table =>
                {
                    // No index other than this key is created for the table. NameFirstLetters has
                    // no unique constraint, and the seed data already repeats values such as hns.
                    table.PrimaryKey("PK_ChinaAreaCode", x => x.Code);
                });

            // Holds secrets with no link to any client: unlike ClientSecret1, it has no Client_Id
            // column and no foreign key. Type (up to 250 characters) and Value (up to 4000) are
            // required, Description is optional, and Expiration is nullable, so a secret can be
            // stored without an expiry.
            migrationBuilder.CreateTable(
                name: "ClientSecret",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Type = table.Column<string>(maxLength: 250, nullable: false),
                    Value = table.Column<string>(maxLength: 4000, nullable: false),
                    Description = table.Column<string>(maxLength: 2000, nullable: true),
                    Expiration = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // IX_ClientSecret_Type_Value, added later, is not unique, so the same Type and
                    // Value pair may appear more than once. The index only helps queries that
                    // filter on Type, or on Type and Value together, because Type is its leading
                    // column.
                    table.PrimaryKey("PK_ClientSecret", x => x.Id);
                });

            // Has most of ApiScope's columns but no TokenString. Name is required and unique. In
            // the seed rows ClaimTypesString holds JSON with an empty customClaims list, except
            // for the role row, whose JSON maps a source claim type role to a target type role.
            // Every seeded resource except role also gets an IdentityClaim row whose Type equals
            // the resource Name.
            migrationBuilder.CreateTable(
                name: "IdentityResource",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Enabled = table.Column<bool>(nullable: false),
                    Name = table.Column<string>(maxLength: 200, nullable: false),
                    DisplayName = table.Column<string>(maxLength: 200, nullable: true),
                    Description = table.Column<string>(maxLength: 1000, nullable: true),
                    Required = table.Column<bool>(nullable: false),
                    Emphasize = table.Column<bool>(nullable: false),
                    ShowInDiscoveryDocument = table.Column<bool>(nullable: false),
                    Category = table.Column<int>(nullable: false),
                    GroupName = table.Column<string>(maxLength: 200, nullable: true),
                    ClaimTypesString = table.Column<string>(nullable: true),
                    Internal = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // IdentityClaim points at this Id with a restricting foreign key, so removing
                    // a resource first needs its claim rows deleted or detached.
                    table.PrimaryKey("PK_IdentityResource", x => x.Id);
                });

            // Id has no value-generation annotation, so every insert must supply it. Scheme, Type,
            // AssemblyName and Typename are required, ConfigJson is optional unbounded text, and
            // no rows are seeded for this table.
            migrationBuilder.CreateTable(
                name: "IdProvider",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false),
                    Scheme = table.Column<string>(maxLength: 256, nullable: false),
                    DisplayName = table.Column<string>(maxLength: 512, nullable: true),
                    Type = table.Column<string>(maxLength: 512, nullable: false),
                    AssemblyName = table.Column<string>(maxLength: 512, nullable: false),
                    Typename = table.Column<string>(maxLength: 512, nullable: false),
                    ConfigJson = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // The Id key together with the unique Scheme index means two providers can
                    // share a DisplayName or Type but never a Scheme.
                    table.PrimaryKey("PK_IdProvider", x => x.Id);
                });

            // Holds directory connection settings and attribute mappings. The seed writes exactly
            // one row with Id 1, so the table already has a row to read before anything is
            // configured. Port is an unsigned 16-bit value, so it ranges from 0 to 65535.
            // LastSynchronized is nullable and starts as null.
            migrationBuilder.CreateTable(
                name: "LDAPConfig",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false),
                    Actived = table.Column<bool>(nullable: false),
                    EnableLoginByUsername = table.Column<bool>(nullable: false),
                    EnableLoginByEmail = table.Column<bool>(nullable: false),
                    EnableLoginByMobilePhone = table.Column<bool>(nullable: false),
                    Protocol = table.Column<string>(nullable: true),
                    Host = table.Column<string>(nullable: true),
                    Port = table.Column<ushort>(nullable: false),
                    BaseDN = table.Column<string>(nullable: true),
                    UserName = table.Column<string>(nullable: true),
                    Password = table.Column<string>(nullable: true),
                    MapObjectClass = table.Column<string>(nullable: true),
                    MapDisplayName = table.Column<string>(nullable: true),
                    MapUserName = table.Column<string>(nullable: true),
                    MapRealName = table.Column<string>(nullable: true),
                    MapEmail = table.Column<string>(nullable: true),
                    MapMobilePhone = table.Column<string>(nullable: true),
                    SynchronizationSchedule = table.Column<string>(nullable: true),
                    LastSynchronized = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    // Id is not generated, so any row beyond the seeded Id 1 needs its own
                    // explicit Id.
                    table.PrimaryKey("PK_LDAPConfig", x => x.Id);
                });

            // Every column here is required. An insert must supply the name, process id, protocol
            // (up to 16 characters), endpoint (up to 64), status, starter and all three
            // timestamps, StatusDateTime, KeepAliveDateTime and StartedDateTime.
            migrationBuilder.CreateTable(
                name: "MicroAppInstance",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AppName = table.Column<string>(maxLength: 128, nullable: false),
                    ProcessId = table.Column<int>(nullable: false),
                    RpcProtocol = table.Column<string>(maxLength: 16, nullable: false),
                    EndPoint = table.Column<string>(maxLength: 64, nullable: false),
                    Status = table.Column<string>(maxLength: 32, nullable: false),
                    StartedBy = table.Column<string>(maxLength: 32, nullable: false),
                    StatusDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    KeepAliveDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    StartedDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    // The IX_MicroAppInstance_AppName index added later is not unique, so several
                    // instances may share an AppName while lookups by name stay indexed.
                    table.PrimaryKey("PK_MicroAppInstance", x => x.Id);
                });

            // CompiledAssembly is a required byte-array column, stored as bytea, so a package row
            // cannot be stored without its byte content.
            migrationBuilder.CreateTable(
                name: "MicroAppPackage",
                columns: table => new
                {
                    PackageName = table.Column<string>(maxLength: 128, nullable: false),
                    Version = table.Column<string>(maxLength: 64, nullable: false),
                    CompiledAssembly = table.Column<byte[]>(nullable: false)
                },
                constraints: table =>
                {
                    // The composite key (PackageName, Version) lets one package name appear once
                    // per version. Inserting the same name with the same version again violates
                    // the key, while a new version adds a separate row.
                    table.PrimaryKey("PK_MicroAppPackage", x => new { x.PackageName, x.Version });
                });

            // Each row holds a required ServiceName, protocol and EndPoint, plus an optional
            // EndPointKeep and a required KeepDateTime. The ServiceName index added later is not
            // unique, so several rows may share a service name.
            migrationBuilder.CreateTable(
                name: "MicroService",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ServiceName = table.Column<string>(maxLength: 128, nullable: false),
                    RpcProtocol = table.Column<string>(maxLength: 16, nullable: false),
                    EndPoint = table.Column<string>(maxLength: 64, nullable: false),
                    EndPointKeep = table.Column<string>(maxLength: 64, nullable: true),
                    KeepDateTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MicroService", x => x.Id);
                });

            // Id is a long without value generation, so the caller chooses it, and a second insert
            // with the same Id fails on the key. Email and Code are unbounded text, and
            // VerificationTime is required.
            migrationBuilder.CreateTable(
                name: "ModifyNameVerifyEmailRecord",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false),
                    Email = table.Column<string>(nullable: true),
                    Code = table.Column<string>(nullable: true),
                    VerificationTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModifyNameVerifyEmailRecord", x => x.Id);
                });

            // Has the same shape as the email record, but MobilePhone is required and capped at 24
            // characters and Code is capped at 6. A verification code longer than six characters
            // is therefore rejected by the database.
            migrationBuilder.CreateTable(
                name: "ModifyNameVerifyMobilePhoneRecord",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false),
                    MobilePhone = table.Column<string>(maxLength: 24, nullable: false),
                    Code = table.Column<string>(maxLength: 6, nullable: true),
                    VerificationTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModifyNameVerifyMobilePhoneRecord", x => x.Id);
                });

            // Keyed by a caller-supplied string Key of up to 200 characters. Type and ClientId are
            // required, while SubjectId and SessionId are optional. Expiration and ConsumedTime
            // are nullable, so a grant can be stored with neither set, and Data is unbounded text.
            migrationBuilder.CreateTable(
                name: "PersistedGrant",
                columns: table => new
                {
                    Key = table.Column<string>(maxLength: 200, nullable: false),
                    Type = table.Column<string>(maxLength: 50, nullable: false),
                    SubjectId = table.Column<string>(maxLength: 200, nullable: true),
                    SessionId = table.Column<string>(maxLength: 100, nullable: true),
                    ClientId = table.Column<string>(maxLength: 200, nullable: false),
                    Description = table.Column<string>(maxLength: 200, nullable: true),
                    CreationTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Expiration = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ConsumedTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Data = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // Two composite indexes are added later, on (Type, SubjectId, ClientId) and on
                    // (ClientId, SubjectId). A B-tree composite index serves filters on its
                    // leading columns, so a query by ClientId alone can use the second and a query
                    // by Type alone can use the first. A query by SubjectId alone matches the
                    // leading column of neither.
                    table.PrimaryKey("PK_PersistedGrant", x => x.Key);
                });

            // Id is a long without value generation. IsSms, CaptchaLength and VerificationTime are
            // required. CaptchaCode has no length limit of its own, so the schema does not tie its
            // length to CaptchaLength. DataSource, Result and ResultMessage are nullable, so a row
            // can be stored without them.
            migrationBuilder.CreateTable(
                name: "SmsAppointed",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false),
                    IsSms = table.Column<bool>(nullable: false),
                    SmsFilter = table.Column<string>(nullable: true),
                    AppName = table.Column<string>(maxLength: 32, nullable: true),
                    DbAppName = table.Column<string>(nullable: true),
                    AppServer = table.Column<string>(nullable: true),
                    Ip = table.Column<string>(nullable: true),
                    MobilePhone = table.Column<string>(nullable: true),
                    DataSource = table.Column<int>(nullable: true),
                    ExistingUser = table.Column<string>(nullable: true),
                    CaptchaLength = table.Column<int>(nullable: false),
                    CaptchaCode = table.Column<string>(nullable: true),
                    VerificationTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Result = table.Column<int>(nullable: true),
                    ResultMessage = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // The indexes on CaptchaCode and VerificationTime added later are both
                    // non-unique, so two rows can hold the same code.
                    table.PrimaryKey("PK_SmsAppointed", x => x.Id);
                });

            // Its first ten columns match SmsAppointed. It replaces the captcha and result fields
            // with RandomCode and RandomSign, each capped at 40 characters, and with a required
            // CreationTime and ExpirationTime.
            migrationBuilder.CreateTable(
                name: "SmsRandom",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false),
                    IsSms = table.Column<bool>(nullable: false),
                    SmsFilter = table.Column<string>(nullable: true),
                    AppName = table.Column<string>(maxLength: 32, nullable: true),
                    DbAppName = table.Column<string>(nullable: true),
                    AppServer = table.Column<string>(nullable: true),
                    Ip = table.Column<string>(nullable: true),
                    MobilePhone = table.Column<string>(nullable: true),
                    DataSource = table.Column<int>(nullable: true),
                    ExistingUser = table.Column<string>(nullable: true),
                    RandomCode = table.Column<string>(maxLength: 40, nullable: true),
                    RandomSign = table.Column<string>(maxLength: 40, nullable: true),
                    CreationTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ExpirationTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    // The composite index on (RandomCode, RandomSign) added later is not unique;
                    // it serves lookups that give the code alone or the code and the sign
                    // together.
                    table.PrimaryKey("PK_SmsRandom", x => x.Id);
                });

            // Route is nullable yet unique through IX_StaticPage_Route. PostgreSQL treats nulls as
            // distinct in a unique index, so several pages may have no Route while each non-null
            // Route appears at most once. LatestItemVersion is a required long.
            migrationBuilder.CreateTable(
                name: "StaticPage",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Route = table.Column<string>(nullable: true),
                    Config = table.Column<string>(nullable: true),
                    EnabledReact = table.Column<bool>(nullable: false),
                    PreStaticPageBuilderAssemblyName = table.Column<string>(nullable: true),
                    PreStaticPageBuilderTypeName = table.Column<string>(nullable: true),
                    LatestItemVersion = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StaticPage", x => x.Id);
                });

            // Keyed by Name. Version, Vendor and an assembly-qualified type name in the usual .NET
            // "Type, Assembly" form are all required, and ConfigJson is optional. The type name
            // also gets a unique index, so two plugin names cannot point at the same type.
            migrationBuilder.CreateTable(
                name: "TobasPlugin",
                columns: table => new
                {
                    Name = table.Column<string>(maxLength: 256, nullable: false),
                    Version = table.Column<string>(maxLength: 64, nullable: false),
                    Vendor = table.Column<string>(maxLength: 128, nullable: false),
                    AssemblyQualifiedTypename = table.Column<string>(maxLength: 512, nullable: false),
                    ConfigJson = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // Because the key is Name alone, a second row with the same Name and another
                    // Version collides with the existing one instead of adding a row.
                    // MicroAppPackage behaves differently because its key includes Version.
                    table.PrimaryKey("PK_TobasPlugin", x => x.Name);
                });

            // Several columns go through the project's JsonCollection wrapper: RequestedScopes,
            // RequestedAcr, RequestedResponseTypes and RequestedGrantType as ICollection<string>,
            // and Amr as HashSet<string>. Client_Id is a nullable int tied to ApplicationClient.Id
            // by a foreign key added once both tables exist. ClientId is a separate free-text
            // column with no constraint. IdentityProvider and IdProvider are also two distinct
            // string columns.
            migrationBuilder.CreateTable(
                name: "AppCodes",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Code = table.Column<string>(nullable: true),
                    SubjectId = table.Column<string>(nullable: true),
                    ClientId = table.Column<string>(nullable: true),
                    RequestedScopes = table.Column<JsonCollection<ICollection<string>>>(nullable: true),
                    RequestedAcr = table.Column<JsonCollection<ICollection<string>>>(nullable: true),
                    CreationTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Lifetime = table.Column<int>(nullable: false),
                    IsOpenId = table.Column<bool>(nullable: false),
                    RequestedResponseTypes = table.Column<JsonCollection<ICollection<string>>>(nullable: true),
                    RequestedGrantType = table.Column<JsonCollection<ICollection<string>>>(nullable: true),
                    IdentityProvider = table.Column<string>(nullable: true),
                    IdProvider = table.Column<string>(nullable: true),
                    SessionId = table.Column<string>(nullable: true),
                    Amr = table.Column<JsonCollection<HashSet<string>>>(nullable: true),
                    Client_Id = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    // Code is unique through IX_AppCodes_Code but nullable. Many rows may have no
                    // Code, while each non-null Code occurs only once; the seeded row is one with
                    // a null Code.
                    table.PrimaryKey("PK_AppCodes", x => x.Id);
                });

            // ProtocolType is the only required string. Every bool column and every int column
            // except ConsentLifetime is non-nullable, so an insert must set all of them. Int
            // columns such as AccessTokenType, RefreshTokenUsage, AccountAccess, AccountSelection
            // and FederationType hold codes whose meanings the schema does not define.
            migrationBuilder.CreateTable(
                name: "ApplicationClient",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ClientId = table.Column<string>(maxLength: 200, nullable: true),
                    Enabled = table.Column<bool>(nullable: false),
                    ClientName = table.Column<string>(maxLength: 200, nullable: true),
                    ClientUri = table.Column<string>(maxLength: 2000, nullable: true),
                    LogoUri = table.Column<string>(maxLength: 2000, nullable: true),
                    RequireConsent = table.Column<bool>(nullable: false),
                    AllowRememberConsent = table.Column<bool>(nullable: false),
                    ProtocolType = table.Column<string>(maxLength: 200, nullable: false),
                    RequirePkce = table.Column<bool>(nullable: false),
                    AllowPlainTextPkce = table.Column<bool>(nullable: false),
                    AllowAccessTokensViaBrowser = table.Column<bool>(nullable: false),
                    FrontChannelLogoutUri = table.Column<string>(maxLength: 2000, nullable: true),
                    FrontChannelLogoutSessionRequired = table.Column<bool>(nullable: false),
                    BackChannelLogoutUri = table.Column<string>(maxLength: 2000, nullable: true),
                    BackChannelLogoutSessionRequired = table.Column<bool>(nullable: false),
                    AllowOfflineAccess = table.Column<bool>(nullable: false),
                    IdentityTokenLifetime = table.Column<int>(nullable: false),
                    AccessTokenLifetime = table.Column<int>(nullable: false),
                    AuthorizationCodeLifetime = table.Column<int>(nullable: false),
                    ConsentLifetime = table.Column<int>(nullable: true),
                    AbsoluteRefreshTokenLifetime = table.Column<int>(nullable: false),
                    SlidingRefreshTokenLifetime = table.Column<int>(nullable: false),
                    RefreshTokenUsage = table.Column<int>(nullable: false),
                    UpdateAccessTokenClaimsOnRefresh = table.Column<bool>(nullable: false),
                    RefreshTokenExpiration = table.Column<int>(nullable: false),
                    AccessTokenType = table.Column<int>(nullable: false),
                    EnableLocalLogin = table.Column<bool>(nullable: false),
                    IncludeJwtId = table.Column<bool>(nullable: false),
                    AlwaysSendClientClaims = table.Column<bool>(nullable: false),
                    ClientClaimsPrefix = table.Column<string>(maxLength: 200, nullable: true),
                    PairWiseSubjectSalt = table.Column<string>(maxLength: 200, nullable: true),
                    AllowAccessToAllScopes = table.Column<bool>(nullable: false),
                    AlwaysIncludeUserClaimsInIdToken = table.Column<bool>(nullable: false),
                    UserDeviceAccess = table.Column<int>(nullable: false),
                    UserIpAccess = table.Column<int>(nullable: false),
                    RequireActiveUser = table.Column<bool>(nullable: false),
                    AccountSelection = table.Column<int>(nullable: false),
                    AccountAccess = table.Column<int>(nullable: false),
                    IdentityProvider = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    FederationType = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // Seven child tables reference this Id through Client_Id: AppCodes,
                    // ClientCorsOrigin, ClientIdPRestriction, ClientPostLogoutRedirectUri,
                    // ClientRedirectUri, ClientSecret1 and ClientScope. Each has a restricting
                    // key, so deleting a client fails while any of those rows still references it.
                    table.PrimaryKey("PK_ApplicationClient", x => x.Id);
                });

            // Each origin is a required string of up to 150 characters. Client_Id is nullable, so
            // an origin row can exist without a client. No unique index covers Origin, so the same
            // origin may be listed more than once.
            migrationBuilder.CreateTable(
                name: "ClientCorsOrigin",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Origin = table.Column<string>(maxLength: 150, nullable: false),
                    Client_Id = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClientCorsOrigin", x => x.Id);
                });

            // Lists provider names, each required and up to 200 characters, attached to a client
            // through Client_Id. No rows are seeded for this table.
            migrationBuilder.CreateTable(
                name: "ClientIdPRestriction",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Provider = table.Column<string>(maxLength: 200, nullable: false),
                    Client_Id = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClientIdPRestriction", x => x.Id);
                });

            // Holds post-logout redirect URIs of up to 2000 characters. Like the other client
            // child tables, it gets an index on Client_Id later, so loading one client's URIs is
            // indexed.
            migrationBuilder.CreateTable(
                name: "ClientPostLogoutRedirectUri",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PostLogoutRedirectUri = table.Column<string>(maxLength: 2000, nullable: false),
                    Client_Id = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClientPostLogoutRedirectUri", x => x.Id);
                });

            // Redirect URIs share the 2000-character limit of the post-logout table. The seeded
            // client receives five of them.
            migrationBuilder.CreateTable(
                name: "ClientRedirectUri",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RedirectUri = table.Column<string>(maxLength: 2000, nullable: false),
                    Client_Id = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClientRedirectUri", x => x.Id);
                });

            // Has the same columns as ClientSecret plus Client_Id, which links each secret to an
            // ApplicationClient row. The seeded client's secret is stored here, not in
            // ClientSecret.
            migrationBuilder.CreateTable(
                name: "ClientSecret1",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Description = table.Column<string>(maxLength: 2000, nullable: true),
                    Value = table.Column<string>(maxLength: 4000, nullable: false),
                    Expiration = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Type = table.Column<string>(maxLength: 250, nullable: false),
                    Client_Id = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClientSecret1", x => x.Id);
                });

            // Scope is a plain string of up to 200 characters. There is no foreign key to
            // IdentityResource or ApiScope, so the link to a resource or API scope is by name
            // only, and renaming one of them leaves the scope strings listed here unchanged.
            migrationBuilder.CreateTable(
                name: "ClientScope",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Scope = table.Column<string>(maxLength: 200, nullable: false),
                    Client_Id = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClientScope", x => x.Id);
                });

            // Attaches claim types to an identity resource through IdentityResource_Id, a nullable
            // column whose restricting foreign key is added later with the client keys.
            migrationBuilder.CreateTable(
                name: "IdentityClaim",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Type = table.Column<string>(maxLength: 200, nullable: false),
                    IdentityResource_Id = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_IdentityClaim", x => x.Id);
                });

            // This is the only table whose foreign key is declared inside CreateTable. That works
            // because ApiScope was created earlier in Up.
            migrationBuilder.CreateTable(
                name: "ApiClaim",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Type = table.Column<string>(maxLength: 200, nullable: false),
                    ApiScope_Id = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ApiClaim", x => x.Id);
                    // With Restrict, PostgreSQL refuses to delete an ApiScope row while an
                    // ApiClaim row still points at it. A null ApiScope_Id is allowed, because the
                    // column is nullable and null keys are not checked.
                    table.ForeignKey(
                        name: "FK_ApiClaim_ApiScope_ApiScope_Id",
                        column: x => x.ApiScope_Id,
                        principalTable: "ApiScope",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // This index is not unique, so several log entries may share the same DateTime while
            // time-range queries stay indexed.
            migrationBuilder.CreateIndex(
                name: "Index_ActivityLog_DateTime",
                table: "ActivityLog",
                column: "DateTime");

            // The filter makes this a partial index that covers only rows whose Name is not null,
            // so uniqueness is enforced among named roles only.
            migrationBuilder.CreateIndex(
                name: "IX_AdminRole_Name",
                table: "AdminRole",
                column: "Name",
                unique: true,
                filter: "\"Name\" IS NOT NULL");

            // The escaped quotes keep the mixed-case column name in the filter SQL. Left unquoted,
            // PostgreSQL would fold it to lower case and not match the column EF created.
            migrationBuilder.CreateIndex(
                name: "IX_AdminRole_NormalizedName",
                table: "AdminRole",
                column: "NormalizedName",
                unique: true,
                filter: "\"NormalizedName\" IS NOT NULL");

            // Unlike the AdminRole indexes, this one needs no filter, because Name is required in
            // ApiScope.
            migrationBuilder.CreateIndex(
                name: "IX_ApiScope_Name",
                table: "ApiScope",
                column: "Name",
                unique: true);

            // These are three single-column indexes rather than one composite index, so a query
            // filtering by date, by acting user or by target user each finds an index led by its
            // column.
            migrationBuilder.CreateIndex(
                name: "Index_AuditLog_DateTime",
                table: "AuditLog",
                column: "DateTime");

            migrationBuilder.CreateIndex(
                name: "Index_AuditLog_TargetUserId",
                table: "AuditLog",
                column: "TargetUserId");

            migrationBuilder.CreateIndex(
                name: "Index_AuditLog_UserId",
                table: "AuditLog",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_ClientSecret_Type_Value",
                table: "ClientSecret",
                columns: new[] { "Type", "Value" });

            migrationBuilder.CreateIndex(
                name: "IX_IdentityResource_Name",
                table: "IdentityResource",
                column: "Name",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_IdProvider_Scheme",
                table: "IdProvider",
                column: "Scheme",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_MicroAppInstance_AppName",
                table: "MicroAppInstance",
                column: "AppName");

            migrationBuilder.CreateIndex(
                name: "IX_MicroService_ServiceName",
                table: "MicroService",
                column: "ServiceName");

            migrationBuilder.CreateIndex(
                name: "IX_PersistedGrant_Type_SubjectId_ClientId",
                table: "PersistedGrant",
                columns: new[] { "Type", "SubjectId", "ClientId" });

            migrationBuilder.CreateIndex(
                name: "IX_PersistedGrant_ClientId_SubjectId",
                table: "PersistedGrant",
                columns: new[] { "ClientId", "SubjectId" });

            migrationBuilder.CreateIndex(
                name: "IX_SmsAppointed_CaptchaCode",
                table: "SmsAppointed",
                column: "CaptchaCode");

            migrationBuilder.CreateIndex(
                name: "IX_SmsAppointed_VerificationTime",
                table: "SmsAppointed",
                column: "VerificationTime");

            migrationBuilder.CreateIndex(
                name: "IX_SmsRandom_RandomCode_RandomSign",
                table: "SmsRandom",
                columns: new[] { "RandomCode", "RandomSign" });

            migrationBuilder.CreateIndex(
                name: "IX_StaticPage_Route",
                table: "StaticPage",
                column: "Route",
                unique: true);

            // Makes the assembly-qualified type name unique across plugins, apart from the Name
            // key.
            migrationBuilder.CreateIndex(
                name: "IX_TobasPlugin_AssemblyQualifiedTypename",
                table: "TobasPlugin",
                column: "AssemblyQualifiedTypename",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AppCodes_Code",
                table: "AppCodes",
                column: "Code",
                unique: true);

            // PostgreSQL does not index a referencing column automatically. Without this index,
            // the restricting check run when a client is deleted would scan AppCodes.
            migrationBuilder.CreateIndex(
                name: "IX_AppCodes_Client_Id",
                table: "AppCodes",
                column: "Client_Id");

            // A partial unique index: among clients whose Description is set, no two may share the
            // same text. Clients with a null Description, such as the seeded one, are not
            // constrained.
            migrationBuilder.CreateIndex(
                name: "IX_ApplicationClient_Description",
                table: "ApplicationClient",
                column: "Description",
                unique: true,
                filter: "\"Description\" IS NOT NULL");

            // ClientId is nullable and this index has no filter. PostgreSQL still allows any
            // number of null ClientId values, while each non-null ClientId may occur only once.
            migrationBuilder.CreateIndex(
                name: "IX_ApplicationClient_ClientId",
                table: "ApplicationClient",
                column: "ClientId",
                unique: true);

            // The remaining Client_Id indexes serve the same purpose as the AppCodes one: they
            // keep foreign-key checks and per-client loads from scanning each child table.
            migrationBuilder.CreateIndex(
                name: "IX_ClientCorsOrigin_Client_Id",
                table: "ClientCorsOrigin",
                column: "Client_Id");

            migrationBuilder.CreateIndex(
                name: "IX_ClientIdPRestriction_Client_Id",
                table: "ClientIdPRestriction",
                column: "Client_Id");

            migrationBuilder.CreateIndex(
                name: "IX_ClientPostLogoutRedirectUri_Client_Id",
                table: "ClientPostLogoutRedirectUri",
                column: "Client_Id");

            migrationBuilder.CreateIndex(
                name: "IX_ClientRedirectUri_Client_Id",
                table: "ClientRedirectUri",
                column: "Client_Id");

            migrationBuilder.CreateIndex(
                name: "IX_ClientSecret1_Client_Id",
                table: "ClientSecret1",
                column: "Client_Id");

            migrationBuilder.CreateIndex(
                name: "IX_ClientScope_Client_Id",
                table: "ClientScope",
                column: "Client_Id");

            migrationBuilder.CreateIndex(
                name: "IX_IdentityClaim_IdentityResource_Id",
                table: "IdentityClaim",
                column: "IdentityResource_Id");

            migrationBuilder.CreateIndex(
                name: "IX_ApiClaim_ApiScope_Id",
                table: "ApiClaim",
                column: "ApiScope_Id");

            // Added only at this point because AppCodes was created before ApplicationClient. All
            // foreign keys here use Restrict, so child rows must be removed or detached before the
            // client they reference.
            migrationBuilder.AddForeignKey(
                name: "FK_AppCodes_ApplicationClient_Client_Id",
                table: "AppCodes",
                column: "Client_Id",
                principalTable: "ApplicationClient",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ClientCorsOrigin_ApplicationClient_Client_Id",
                table: "ClientCorsOrigin",
                column: "Client_Id",
                principalTable: "ApplicationClient",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ClientIdPRestriction_ApplicationClient_Client_Id",
                table: "ClientIdPRestriction",
                column: "Client_Id",
                principalTable: "ApplicationClient",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ClientPostLogoutRedirectUri_ApplicationClient_Client_Id",
                table: "ClientPostLogoutRedirectUri",
                column: "Client_Id",
                principalTable: "ApplicationClient",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ClientRedirectUri_ApplicationClient_Client_Id",
                table: "ClientRedirectUri",
                column: "Client_Id",
                principalTable: "ApplicationClient",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ClientSecret1_ApplicationClient_Client_Id",
                table: "ClientSecret1",
                column: "Client_Id",
                principalTable: "ApplicationClient",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_ClientScope_ApplicationClient_Client_Id",
                table: "ClientScope",
                column: "Client_Id",
                principalTable: "ApplicationClient",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // IdentityClaim's key to IdentityResource is added together with the client keys,
            // although both of its tables already existed earlier in Up.
            migrationBuilder.AddForeignKey(
                name: "FK_IdentityClaim_IdentityResource_IdentityResource_Id",
                table: "IdentityClaim",
                column: "IdentityResource_Id",
                principalTable: "IdentityResource",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Values in each row follow the columns array given here, not the table's declaration
            // order. The first row reads Id 1, the ConcurrencyStamp string, DisplayName, null
            // Disabled and DisabledDateTime, Name Administrators, NormalizedName ADMINISTRATORS,
            // and a JsonCollection of three scope names. Each listed scope name matches a Name
            // seeded into ApiScope just below. The two other roles carry the same set minus
            // open-service-api, and the display names are Chinese labels for system, user and
            // content administrators.
            migrationBuilder.InsertData(
                table: "AdminRole",
                columns: new[] { "Id", "ConcurrencyStamp", "DisplayName", "Disabled", "DisabledDateTime", "Name", "NormalizedName", "Scopes" },
                values: new object[,]
                {
                    { 1, "a2e7d35a-1d3c-41ab-9aa9-730ef0dce34b", "系统管理员", null, null, "Administrators", "ADMINISTRATORS", new GrapeCity.Enterprise.Identity.Database.JsonCollection<System.Collections.Generic.List<string>>(new System.Collections.Generic.List<string>(3){ "id-service-api", "open-service-api", "manage-service-api" }) },
                    { 2, "619c898f-3db5-4047-8cdd-0eca1f9cad0b", "用户管理员", null, null, "UserManager", "USERMANAGER", new GrapeCity.Enterprise.Identity.Database.JsonCollection<System.Collections.Generic.List<string>>(new System.Collections.Generic.List<string>(2){ "id-service-api", "manage-service-api" }) },
                    { 3, "8c4dd81d-a2b7-481a-9dfa-3de9913e85bc", "内容管理员", null, null, "ContentManager", "CONTENTMANAGER", new GrapeCity.Enterprise.Identity.Database.JsonCollection<System.Collections.Generic.List<string>>(new System.Collections.Generic.List<string>(2){ "id-service-api", "manage-service-api" }) }
                });

            // Seeds three scopes with Ids 5, 4 and 3. All are enabled, Internal, not required,
            // hidden from the discovery document and grouped as Internal API, with Category 2. Row
            // order in the array does not matter, because each row carries its explicit Id.
            migrationBuilder.InsertData(
                table: "ApiScope",
                columns: new[] { "Id", "ClaimTypesString", "Category", "Description", "DisplayName", "Emphasize", "Enabled", "GroupName", "Internal", "Name", "Required", "ShowInDiscoveryDocument", "TokenString" },
                values: new object[,]
                {
                    { 5, "{}", 2, "Id服务的管理api。", "Id服务管理api", false, true, "Internal API", true, "manage-service-api", false, false, null },
                    { 4, "{}", 2, "Id服务api。", "Id服务api", false, true, "Internal API", true, "id-service-api", false, false, null },
                    { 3, "{}", 2, "提供开放api", "开放服务api", false, true, "Internal API", true, "open-service-api", false, false, null }
                });

            // Seeds 33 province-level rows keyed by six-digit codes ending in 0000.
            // NameFirstLetters takes the first letter of each pinyin syllable of the full Chinese
            // name: 北京市 reads Bei Jing Shi and gives bjs. NamePinyin drops the suffix and gives
            // Beijing. Initials repeat across rows, so 海南省, 湖南省 and 河南省 all give hns.
            migrationBuilder.InsertData(
                table: "ChinaAreaCode",
                columns: new[] { "Code", "Name", "NameFirstLetters", "NamePinyin" },
                values: new object[,]
                {
                    { 110000, "北京市", "bjs", "Beijing" },
                    { 120000, "天津市", "tjs", "Tianjin" },
                    { 130000, "河北省", "hbs", "Hebei" },
                    { 210000, "辽宁省", "lns", "Liaoning" },
                    { 150000, "内蒙古自治区", "nmgzzq", "Neimenggu" },
                    { 230000, "黑龙江省", "hljs", "Heilongjiang" },
                    { 220000, "吉林省", "jls", "Jilin" },
                    { 310000, "上海市", "shs", "Shanghai" },
                    { 320000, "江苏省", "jss", "Jiangsu" },
                    { 360000, "江西省", "jxs", "Jiangxi" },
                    { 370000, "山东省", "sds", "Shandong" },
                    { 340000, "安徽省", "ahs", "Anhui" },
                    { 350000, "福建省", "fjs", "Fujian" },
                    { 510000, "四川省", "scs", "Sichuan" },
                    { 530000, "云南省", "yns", "Yunnan" },
                    { 520000, "贵州省", "gss", "Guizhou" },
                    { 500000, "重庆市", "cqs", "Chongqing" },
                    { 450000, "广西壮族自治区", "gxzzzzq", "Guangxi" },
                    { 460000, "海南省", "hns", "Hainan" },
                    { 440000, "广东省", "gds", "Guangdong" },
                    { 430000, "湖南省", "hns", "Hunan" },
                    { 420000, "湖北省", "hbs", "Hubei" },
                    { 410000, "河南省", "hns", "Henan" },
                    { 140000, "山西省", "sxs", "Shanxi" },
                    { 610000, "陕西省", "sxs", "Shaanxi" },
                    { 640000, "宁夏回族自治区", "nxhzzzq", "Ningxia" },
                    { 630000, "青海省", "qhs", "Qinghai" },
                    { 620000, "甘肃省", "gss", "Gansu" },
                    { 540000, "西藏自治区", "xzzzq", "Xizang" },
                    { 650000, "新疆维吾尔族自治区", "xjwwezzq", "Xinjiang" },
                    { 710000, "台湾省", "tws", "Taiwan" },
                    { 810000, "香港特别行政区", "xgtbxzq", "Xianggang" },
                    { 820000, "澳门特别行政区", "amtbxzq", "Aomen" }
                });

            // Seeds resources 1 to 16. Profile, nickname, phone, address and role (Ids 2 to 6) are
            // not Internal, and the rest are. Only grapeid (Id 1) is Required and has Category 2.
            // Only grapeid and opendataid are hidden from discovery, and only profile has a
            // Description.
            migrationBuilder.InsertData(
                table: "IdentityResource",
                columns: new[] { "Id", "Category", "ClaimTypesString", "Description", "DisplayName", "Emphasize", "Enabled", "GroupName", "Internal", "Name", "Required", "ShowInDiscoveryDocument" },
                values: new object[,]
                {
                    { 16, 1, "{\"customClaims\":[]}", null, "用户手机号", false, true, "System", true, "mobilePhoneNumber", false, true },
                    { 15, 1, "{\"customClaims\":[]}", null, "用户邮箱", false, true, "System", true, "email", false, true },
                    { 14, 1, "{\"customClaims\":[]}", null, "用户账号", false, true, "System", true, "account", false, true },
                    { 13, 1, "{\"customClaims\":[]}", null, "用户授权ClientId", false, true, "System", true, "audience", false, true },
                    { 12, 1, "{\"customClaims\":[]}", null, "用户授权IP", false, true, "System", true, "ipAccess", false, true },
                    { 11, 1, "{\"customClaims\":[]}", null, "用户授权设备", false, true, "System", true, "deviceAccess", false, true },
                    { 10, 1, "{\"customClaims\":[]}", null, "用户姓名", false, true, "System", true, "name", false, true },
                    { 9, 1, "{\"customClaims\":[]}", null, "用户显示名称", false, true, "System", true, "displayName", false, true },
                    { 8, 1, "{\"customClaims\":[]}", null, "用户Id", false, true, "System", true, "sub", false, true },
                    { 6, 1, "{\"customClaims\":[{\"claimTypeMap\":[{\"sourceType\":\"role\",\"targetType\":\"role\"}]}]}", null, "角色", false, true, "System", false, "role", false, true },
                    { 5, 1, "{\"customClaims\":[]}", null, "地区", false, true, "System", false, "address", false, true },
                    { 4, 1, "{\"customClaims\":[]}", null, "电话号码", false, true, "System", false, "phone", false, true },
                    { 3, 1, "{\"customClaims\":[]}", null, "昵称，Cookie中用于关联客户端的会话", false, true, "System", false, "nickname", false, true },
                    { 7, 1, "{\"customClaims\":[]}", null, "OpenDataId", false, true, "System", true, "opendataid", false, false },
                    { 1, 2, "{\"customClaims\":[]}", null, "全局Id", false, true, "System", true, "grapeid", true, false },
                    { 2, 1, "{\"customClaims\":[]}", "如果请求包含“profile”范围值，并且未为客户端禁用“profile”范围(默认情况下已启用此功能)，服务器可能会添加该声明。", "完整资料", false, true, "System", false, "profile", false, true }
                });

            // A single-row insert, so values is a flat object array rather than a two-dimensional
            // one. Port is cast to ushort so the boxed value matches the column's ushort CLR type;
            // a bare 0 would box as an int. The row starts inactive, with every login option off
            // and every connection and mapping field null.
            migrationBuilder.InsertData(
                table: "LDAPConfig",
                columns: new[] { "Id", "Actived", "BaseDN", "EnableLoginByEmail", "EnableLoginByMobilePhone", "EnableLoginByUsername", "Host", "LastSynchronized", "MapDisplayName", "MapEmail", "MapMobilePhone", "MapObjectClass", "MapRealName", "MapUserName", "Password", "Port", "Protocol", "SynchronizationSchedule", "UserName" },
                values: new object[] { 1, false, null, false, false, false, null, null, null, null, null, null, null, null, null, (ushort)0, null, null, null });

            // Seeds three packages, each under its own name and version key, with an eight-byte
            // array in the required CompiledAssembly column.
            migrationBuilder.InsertData(
                table: "MicroAppPackage",
                columns: new[] { "PackageName", "Version", "CompiledAssembly" },
                values: new object[,]
                {
                    { "GrapeCity.Enterprise.IdentityService", "0.7000.4.1", new byte[] { 112, 20, 6, 0, 21, 30, 4, 0 } },
                    { "gaea", "2.1.5.10", new byte[] { 90, 208, 2, 0, 203, 18, 4, 0 } },
                    { "aurora", "3.10.0.2", new byte[] { 219, 80, 2, 0, 75, 19, 4, 0 } }
                });

            // Seeds three plugins, each naming a module type in assembly-qualified form and
            // starting with an empty JSON object as its config. Because of the unique type-name
            // index, each of these types can be registered only once.
            migrationBuilder.InsertData(
                table: "TobasPlugin",
                columns: new[] { "Name", "AssemblyQualifiedTypename", "ConfigJson", "Vendor", "Version" },
                values: new object[,]
                {
                    { "Secret Provider Manager", "GrapeCity.Enterprise.Identity.SecurityProvider.SecurityProviderModule, GrapeCity.Enterprise.Identity.SecurityProvider", "{}", "GrapeCity", "6.1.51.0" },
                    { "Gss External Identity Provider Manager", "GrapeCity.Enterprise.Identity.ExternalIdentityProvider.ExternalIdentityProviderModule, GrapeCity.Enterprise.Identity.ExternalIdentityProvider", "{}", "GrapeCity", "1.0.0.0" },
                    { "External Login Provider Manager", "GrapeCity.Enterprise.Identity.ExternalLoginProvider.ExternalLoginProviderModule, GrapeCity.Enterprise.Identity.ExternalLoginProvider", "{}", "GrapeCity", "1.0.0.0" }
                });

            // The seed row names its client only through the free-text ClientId and omits
            // Client_Id, which stays null. The restricting foreign key therefore does not need the
            // ApplicationClient row that is inserted after it. Lifetime 300 equals the seeded
            // client's AuthorizationCodeLifetime of 300. CreationTime is given with
            // DateTimeKind.Unspecified, which the timestamp-without-time-zone column stores as
            // written.
            migrationBuilder.InsertData(
                table: "AppCodes",
                columns: new[] { "Id", "Amr", "Code", "ClientId", "CreationTime", "IdentityProvider", "IdProvider", "IsOpenId", "Lifetime", "RequestedAcr", "RequestedGrantType", "RequestedResponseTypes", "RequestedScopes", "SessionId", "SubjectId" },
                values: new object[] { 2, null, null, "idclient_admincentralwebclient", new DateTime(2019, 8, 22, 1, 12, 53, 0, DateTimeKind.Unspecified), null, null, false, 300, null, null, null, null, null, null });

            // Inserts client Id 2, the parent of every seeded client child row. Values pair by
            // position with the long columns array. The values after Id give
            // AbsoluteRefreshTokenLifetime 2592000, AccessTokenLifetime 36000 and AccessTokenType
            // 1, and SlidingRefreshTokenLifetime is 86400, so the absolute value is exactly 30
            // times the sliding one. ProtocolType is oidc, Enabled and RequireActiveUser are true,
            // and consent, PKCE, offline access and local login are off. Description is null,
            // which leaves the filtered unique index unaffected.
            migrationBuilder.InsertData(
                table: "ApplicationClient",
                columns: new[] { "Id", "AbsoluteRefreshTokenLifetime", "AccessTokenLifetime", "AccessTokenType", "AccountAccess", "AccountSelection", "AllowAccessToAllScopes", "AllowAccessTokensViaBrowser", "AllowOfflineAccess", "AllowPlainTextPkce", "AllowRememberConsent", "AlwaysIncludeUserClaimsInIdToken", "AlwaysSendClientClaims", "AuthorizationCodeLifetime", "BackChannelLogoutSessionRequired", "BackChannelLogoutUri", "ClientClaimsPrefix", "ClientId", "ClientName", "ClientUri", "ConsentLifetime", "Description", "Enabled", "EnableLocalLogin", "FederationType", "FrontChannelLogoutSessionRequired", "FrontChannelLogoutUri", "IdentityProvider", "IdentityTokenLifetime", "IncludeJwtId", "LogoUri", "PairWiseSubjectSalt", "ProtocolType", "RefreshTokenExpiration", "RefreshTokenUsage", "RequireActiveUser", "RequireConsent", "RequirePkce", "SlidingRefreshTokenLifetime", "UpdateAccessTokenClaimsOnRefresh", "UserDeviceAccess", "UserIpAccess" },
                values: new object[] { 2, 2592000, 36000, 1, 2, 0, false, true, false, false, false, false, false, 300, false, null, null, "idclient_admincentralwebclient", null, "http://localhost:8812", 2592000, null, true, false, 0, false, null, null, 300, false, null, null, "oidc", 1, 2, true, false, false, 86400, false, 1, 1 });

            // Eight origins with Ids 1 to 8, all on client 2. They must come after the
            // ApplicationClient insert, because each Client_Id is checked against that table as
            // the row is inserted.
            migrationBuilder.InsertData(
                table: "ClientCorsOrigin",
                columns: new[] { "Id", "Client_Id", "Origin" },
                values: new object[,]
                {
                    { 4, 2, "http://localhost:8817" },
                    { 5, 2, "http://idp.example:8813" },
                    { 2, 2, "http://localhost:8815" },
                    { 1, 2, "http://localhost:8814" },
                    { 3, 2, "http://localhost:8816" },
                    { 6, 2, "http://localhost:8818" },
                    { 8, 2, "http://localhost:8820" },
                    { 7, 2, "http://localhost:8819" }
                });

            // Five redirect URIs, all for client 2, inserted after that client for the same
            // foreign-key reason.
            migrationBuilder.InsertData(
                table: "ClientRedirectUri",
                columns: new[] { "Id", "Client_Id", "RedirectUri" },
                values: new object[,]
                {
                    { 5, 2, "http://idp.example:8813/oidc/signin-idp.html" },
                    { 1, 2, "http://localhost:8815" },
                    { 2, 2, "http://localhost:8815/outside/auth/callback" },
                    { 3, 2, "http://localhost:8814/oidc/signin-idp.html" },
                    { 4, 2, "http://localhost:8817/oidc/signin-idp.html" }
                });

            // One SharedSecret row for client 2, with no description and no expiration; Value
            // holds the stored secret text as given.
            migrationBuilder.InsertData(
                table: "ClientSecret1",
                columns: new[] { "Id", "Client_Id", "Description", "Expiration", "Type", "Value" },
                values: new object[] { 2, 2, null, null, "SharedSecret", "<client-secret-hash>" });

            // Sixteen scope names for client 2, with Ids running up to 17. They cover identity
            // resource names such as role, profile and address, the API scopes open-service-api
            // and id-service-api, and openid and offline_access. Each entry is matched by its
            // string only.
            migrationBuilder.InsertData(
                table: "ClientScope",
                columns: new[] { "Id", "Client_Id", "Scope" },
                values: new object[,]
                {
                    { 16, 2, "role" },
                    { 3, 2, "profile" },
                    { 2, 2, "offline_access" },
                    { 15, 2, "email" },
                    { 1, 2, "openid" },
                    { 13, 2, "ipAccess" },
                    { 14, 2, "mobilePhoneNumber" },
                    { 17, 2, "address" },
                    { 12, 2, "deviceAccess" },
                    { 10, 2, "displayName" },
                    { 6, 2, "opendataid" },
                    { 5, 2, "open-service-api" },
                    { 7, 2, "id-service-api" },
                    { 8, 2, "name" },
                    { 9, 2, "nickname" },
                    { 11, 2, "audience" }
                });

            // Gives every identity resource except role (Id 6) one claim whose Type equals the
            // resource Name. For example, claim 9 points at resource 2 with Type profile, and
            // claim 2 points at resource 8 with Type sub. Claim ids and resource ids differ in the
            // low rows, so the link runs only through IdentityResource_Id. Role's claim mapping
            // lives in its ClaimTypesString JSON instead.
            migrationBuilder.InsertData(
                table: "IdentityClaim",
                columns: new[] { "Id", "IdentityResource_Id", "Type" },
                values: new object[,]
                {
                    { 1, 1, "grapeid" },
                    { 9, 2, "profile" },
                    { 8, 5, "address" },
                    { 7, 4, "phone" },
                    { 6, 3, "nickname" },
                    { 5, 7, "opendataid" },
                    { 3, 9, "displayName" },
                    { 2, 8, "sub" },
                    { 10, 10, "name" },
                    { 11, 11, "deviceAccess" },
                    { 12, 12, "ipAccess" },
                    { 13, 13, "audience" },
                    { 14, 14, "account" },
                    { 15, 15, "email" },
                    { 16, 16, "mobilePhoneNumber" }
                });

            // Twelve claim rows across the three API scopes. Scope 3 (open-service-api) carries
            // account and openid. Scopes 4 and 5 (id-service-api and manage-service-api) each
            // carry the same five types: nickname, email, ipAccess, deviceAccess and openid. These
            // rows come last among the seeds because every ApiScope_Id must already exist.
            migrationBuilder.InsertData(
                table: "ApiClaim",
                columns: new[] { "Id", "ApiScope_Id", "Type" },
                values: new object[,]
                {
                    { 13, 5, "openid" },
                    { 11, 5, "ipAccess" },
                    { 10, 5, "email" },
                    { 9, 5, "nickname" },
                    { 8, 4, "openid" },
                    { 6, 4, "ipAccess" },
                    { 5, 4, "email" },
                    { 12, 5, "deviceAccess" },
                    { 4, 4, "nickname" },
                    { 2, 3, "openid" },
                    { 7, 4, "deviceAccess" },
                    { 1, 3, "account" }
                });
        }

        #endregion
        #region Down

        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }

        #endregion
    }
}
