/*
 * Defines one EF Core migration for the MySQL identity database context. Up adds a nullable
 * ADForestId column to IS_UserAccount, then creates the IS_Persists key-value table with a unique
 * index on Key. Down drops that table and column again and restates the definition of
 * IS_UserAccount.Id. The second partial part overrides BuildTargetModel, which describes the whole
 * entity model once this migration is applied: identity, directory-sync, OAuth-client and workflow
 * entities. In that method all columns, keys, indexes and table names come first, and the
 * foreign-key relationships follow in a separate pass; EF Core's migrator calls each of the three
 * overrides on its own, and none of them calls another.
 */
using System;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Models.Entities;
using GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider;
using GrapeCity.Enterprise.Identity.Models.Entities.OAuthClient;
using GrapeCity.Enterprise.Identity.Models.Entities.SecurityProvider;
using GrapeCity.Enterprise.Identity.Models.Entities.ServiceProvider;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
    [DbContext(typeof(MySqlISDbContext))]
    [Migration("20190117082143_Initialize")]
    public partial class Initialize : Migration
    {
        /// <summary>
        /// Runs when the database is updated to or past this migration. The steps run in order: the
        /// column is added to the existing table, then the new table is created, then its index,
        /// which needs the table to exist first.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing IS_UserAccount rows simply get NULL and no default value is
            // required. The nvarchar(64) type is given explicitly; MySQL treats NVARCHAR as
            // VARCHAR in its national character set.
            migrationBuilder.AddColumn<string>(
                name: "ADForestId",
                table: "IS_UserAccount",
                type: "nvarchar(64)",
                maxLength: 64,
                nullable: true);

            // IS_Persists holds one row per key: a required Key of up to 128 characters, an
            // optional Value of up to 128 characters and the time of the last update. Id is a
            // non-nullable Guid with no database default, so the inserting code must supply it.
            migrationBuilder.CreateTable(
                name: "IS_Persists",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    UpdateTime = table.Column<DateTime>(nullable: false),
                    Key = table.Column<string>(maxLength: 128, nullable: false),
                    Value = table.Column<string>(maxLength: 128, nullable: true)
                },
                constraints: table =>
                {
                    // The primary key is Id, not Key; uniqueness of Key comes only from the
                    // separate index created next.
                    table.PrimaryKey("PK_IS_Persists", x => x.Id);
                });

            // Unique index on Key: inserting a second row whose Key already exists fails, so code
            // that changes a stored value must update the existing row instead of inserting.
            // Whether keys differing only in letter case collide depends on the column's
            // collation.
            migrationBuilder.CreateIndex(
                name: "IX_IS_Persists_Key",
                table: "IS_Persists",
                column: "Key",
                unique: true);
        }

        /// <summary>
        /// Runs when the database is rolled back below this migration, undoing Up in reverse order:
        /// the new table goes first, then the added column.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes IX_IS_Persists_Key, so no separate DropIndex step is
            // needed; every stored key and value is lost.
            migrationBuilder.DropTable(
                name: "IS_Persists");

            // Any ADForestId values written since Up ran are discarded with the column.
            migrationBuilder.DropColumn(
                name: "ADForestId",
                table: "IS_UserAccount");

            // Restates IS_UserAccount.Id as a required nvarchar(64) string column; oldClrType is
            // string, so the CLR type stays the same.
            migrationBuilder.AlterColumn<string>(
                name: "Id",
                table: "IS_UserAccount",
                type: "nvarchar(64)",
                maxLength: 64,
                nullable: false,
                oldClrType: typeof(string));
        }
    }

    partial class Initialize
    {
        /// <summary>
        /// Describes the entity model as it stands once this migration is applied; it only
        /// configures the ModelBuilder and issues no SQL. Entity types are named by full type-name
        /// strings, so this description does not follow later changes to the CLR classes.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records which EF Core version produced this model description; it has no effect on
            // the schema.
            modelBuilder.HasAnnotation("ProductVersion", "2.0.3-rtm-10026");

            // OAuth client registrations. AppName, ClientId and ClientSecrets are required and
            // capped at 128 characters each, and ClientId is additionally unique through the index
            // below.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.OAuthClient.OAuthInfo", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key lets EF Core fill Id in when an entity is
                    // added with it left at Guid.Empty, so inserts need not set it. Most entities
                    // below repeat this pattern.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("AppName")
                        .IsRequired()
                        .HasMaxLength(128);

                    // Nullable bool: the column holds true, false or NULL, so reading code must
                    // treat the unset case separately from false.
                    b.Property<bool?>("AutoRedirect");

                    b.Property<string>("ClientId")
                        .IsRequired()
                        .HasMaxLength(128);

                    b.Property<string>("ClientSecrets")
                        .IsRequired()
                        .HasMaxLength(128);

                    // Audit user ids are optional strings up to 64 characters, the same limit used
                    // for IS_UserAccount.Id. The paired times are non-nullable DateTime and so
                    // always carry a value.
                    b.Property<string>("CreateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreateUserTime");

                    b.Property<string>("Description")
                        .HasMaxLength(256);

                    // String properties without HasMaxLength, such as these URI lists, map to the
                    // provider's unbounded text type instead of a length-limited varchar.
                    b.Property<string>("LogoutRedirectUris");

                    b.Property<string>("PasswordRetrievalUri");

                    // Optional Guid with no relationship declared on it anywhere in this model, so
                    // it is a plain column without a foreign key.
                    b.Property<Guid?>("PermissionSetId");

                    b.Property<string>("RedirectUris");

                    b.Property<bool>("Removed");

                    b.Property<string>("RolePageUri");

                    b.Property<string>("SubjectAccessPolicies");

                    b.Property<string>("UpdateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("UpdateUserTime");

                    // Id alone is the primary key; ClientId uniqueness is enforced by the separate
                    // index that follows.
                    b.HasKey("Id");

                    // Two registrations cannot share a ClientId. A 129-character ClientId exceeds
                    // the 128-character column; MySQL rejects it in strict mode and truncates it
                    // otherwise.
                    b.HasIndex("ClientId")
                        .IsUnique();

                    // ToTable fixes the table name independently of the entity class name, so
                    // renaming the class leaves IS_OAuth_Info unchanged; the same holds for every
                    // ToTable call below.
                    b.ToTable("IS_OAuth_Info");
                });

            // Workflow form records. WorkflowId is an optional Guid that the relationship pass
            // further down turns into a foreign key to WF_Workflow; the index on it below backs
            // that key.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.FormWorkflowDetail", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("ApplicantAgent");

                    b.Property<string>("ApplicantId")
                        .HasMaxLength(128);

                    b.Property<string>("ApplicantName")
                        .HasMaxLength(50);

                    // ApplyNodeLogId and CurrentNodeId are required Guids with no declared
                    // relationship, so the database does not check that they point at existing
                    // rows.
                    b.Property<Guid>("ApplyNodeLogId");

                    b.Property<int>("ArchivingCycle");

                    b.Property<string>("CategoryId")
                        .HasMaxLength(64);

                    // Nullable decimal with no precision set here, so the provider's default
                    // decimal mapping applies.
                    b.Property<decimal?>("CompletionRate");

                    b.Property<string>("Contents");

                    b.Property<string>("CopyForto");

                    b.Property<DateTime?>("CreatedTime");

                    b.Property<Guid>("CurrentNodeId");

                    b.Property<string>("CurrentNodeName")
                        .HasMaxLength(64);

                    b.Property<DateTime?>("DealtTime");

                    b.Property<Guid?>("FormId");

                    // Title allows up to 500 characters, the widest limit in this entity.
                    b.Property<string>("Title")
                        .HasMaxLength(500);

                    b.Property<Guid?>("WorkflowId");

                    b.Property<string>("WorkflowName")
                        .HasMaxLength(64);

                    b.Property<string>("WorkflowStatus")
                        .HasMaxLength(50);

                    b.HasKey("Id");

                    b.HasIndex("WorkflowId");

                    b.ToTable("WF_Form_Workflow_Detail");
                });

            // Workflow definitions, the principal for FormWorkflowDetail and WorkflowScheme in the
            // relationship pass. IsInvalid is a required flag; the edit and enable dates are
            // nullable, so rows can lack them.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.Workflow", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime?>("EditDate");

                    b.Property<string>("EditMaker");

                    b.Property<DateTime?>("EnableDate");

                    b.Property<string>("EnableMaker");

                    b.Property<bool>("IsInvalid");

                    b.Property<string>("Name")
                        .HasMaxLength(50);

                    b.Property<string>("Remark")
                        .HasMaxLength(150);

                    b.Property<string>("Status")
                        .HasMaxLength(64);

                    b.Property<string>("TenantCode");

                    b.HasKey("Id");

                    b.ToTable("WF_Workflow");
                });

            // Uses a string key with value generation on add, unlike the Guid keys elsewhere.
            // ParentId is a plain string with no relationship declared, so parent links between
            // categories are not checked by the database.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.WorkflowCategory", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime?>("EditDate");

                    b.Property<string>("EditMaker");

                    b.Property<bool>("IsInvalid");

                    b.Property<string>("Name");

                    b.Property<string>("ParentId");

                    b.HasKey("Id");

                    b.ToTable("WF_Category");
                });

            // Workflow instances; four dependent entities (step, step log, step user and step user
            // history) reference this Id with cascade delete in the relationship pass.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.WorkflowInstance", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("ApplyerID");

                    b.Property<string>("ApplyerName");

                    b.Property<DateTime?>("EditDate");

                    // FlowInstanceID is a required int alongside the Guid key; it takes part in no
                    // key or index.
                    b.Property<int>("FlowInstanceID");

                    b.Property<bool>("IsFinish");

                    b.Property<string>("Key");

                    b.Property<DateTime?>("MakeDate");

                    b.Property<int?>("UrgentLevel");

                    // WorkFlowID is a required Guid without a declared relationship, so it is not
                    // checked against WF_Workflow.
                    b.Property<Guid>("WorkFlowID");

                    b.HasKey("Id");

                    // Key is a nullable string with a unique index. MySQL allows several NULLs in
                    // a unique index, so the uniqueness rule only binds rows whose Key is set.
                    b.HasIndex("Key")
                        .IsUnique();

                    b.ToTable("WF_WorkflowInstance");
                });

            // Instance steps. UserId links a step to its Acceptor in IS_UserAccount, and
            // WorkflowInstanceId links it to its instance; the two indexes below back those
            // foreign keys.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.WorkflowInstanceStep", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid?>("ApplyerId");

                    b.Property<DateTime?>("BeginDealDate");

                    b.Property<string>("BeginValues");

                    b.Property<Guid?>("ConditionalDecisionID");

                    b.Property<DateTime?>("EndTime");

                    b.Property<string>("FormName");

                    b.Property<string>("FormNameSection");

                    b.Property<Guid?>("FormSchemeId");

                    b.Property<Guid>("FormTableId");

                    // Lockstatus, LockVersion and RowVersion are plain ints; none is configured as
                    // a concurrency token, so EF Core does not compare them when saving updates.
                    b.Property<int>("Lockstatus");

                    b.Property<int>("LockVersion");

                    b.Property<Guid?>("MultiExcutorID");

                    b.Property<int?>("MultiFinishReduceLockVersionHostId");

                    b.Property<Guid?>("MultiIID");

                    b.Property<int?>("MutliStatus");

                    b.Property<string>("NextStepIds");

                    b.Property<string>("NodeId");

                    b.Property<DateTime>("ReceiveDate");

                    b.Property<int>("RowVersion");

                    b.Property<string>("SchemeScript");

                    b.Property<string>("ShowUserName");

                    b.Property<string>("ShowUserNameSection");

                    b.Property<Guid>("StepID");

                    b.Property<int>("Status");

                    b.Property<string>("TitleSection");

                    b.Property<Guid?>("TransferID");

                    b.Property<string>("UserComment");

                    b.Property<string>("UserFavicon");

                    b.Property<string>("UserId");

                    b.Property<string>("UserName");

                    b.Property<Guid>("WorkflowInstanceId");

                    b.Property<Guid>("WorkflowInstanceStepLogID");

                    b.Property<Guid>("WorkflowSchemeID");

                    b.HasKey("Id");

                    b.HasIndex("UserId");

                    b.HasIndex("WorkflowInstanceId");

                    b.ToTable("WF_WorkflowInstance_Step");
                });

            // Logged step states. Most columns mirror WorkflowInstanceStep; this entity adds
            // NodeIdSection and Title and stores UrgentLevel as a string.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.WorkflowInstanceStepLog", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("ApplyerId");

                    b.Property<DateTime?>("BeginDate");

                    b.Property<string>("BeginValue");

                    b.Property<Guid?>("ConditionalDecisionID");

                    b.Property<DateTime?>("EndDate");

                    b.Property<string>("FormName");

                    b.Property<string>("FormNameSection");

                    // FormSchemeId, MultiExcutorID, MultiFinishReduceLockVersionHostId and
                    // TransferID are required here, while the same-named properties on
                    // WorkflowInstanceStep are nullable. A value taken from a step must therefore
                    // be non-null before it can be stored in these columns.
                    b.Property<Guid>("FormSchemeId");

                    b.Property<Guid>("FormTableId");

                    b.Property<int>("Lockstatus");

                    b.Property<int>("LockVersion");

                    b.Property<Guid>("MultiExcutorID");

                    b.Property<int>("MultiFinishReduceLockVersionHostId");

                    b.Property<Guid?>("MultiIID");

                    b.Property<string>("NextStepIds");

                    b.Property<string>("NodeId");

                    b.Property<string>("NodeIdSection");

                    b.Property<DateTime>("ReceiveDate");

                    b.Property<int>("RowVersion");

                    b.Property<string>("SchemeScript");

                    b.Property<string>("ShowUserName");

                    b.Property<string>("ShowUserNameSection");

                    b.Property<Guid>("StepID");

                    b.Property<int>("Status");

                    b.Property<string>("Title");

                    b.Property<string>("TitleSection");

                    b.Property<Guid>("TransferID");

                    b.Property<string>("UrgentLevel");

                    b.Property<string>("UserComment");

                    b.Property<string>("UserFavicon");

                    b.Property<string>("UserId");

                    b.Property<string>("UserName");

                    b.Property<Guid>("WorkflowInstanceId");

                    b.Property<Guid>("WorkflowSchemeID");

                    b.HasKey("Id");

                    b.HasIndex("WorkflowInstanceId");

                    b.ToTable("WF_WorkflowInstance_Step_Log");
                });

            // Per-user rows of an instance. StepID is nullable here; ParentStepID and ApplyerId
            // are required Guids without declared relationships.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.WorkflowInstanceStepUser", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("ApplyAgent");

                    b.Property<Guid>("ApplyerId");

                    b.Property<string>("CopyForto");

                    b.Property<string>("Key");

                    b.Property<Guid>("ParentStepID");

                    b.Property<string>("SenderAgent");

                    b.Property<string>("SenderName");

                    b.Property<Guid?>("StepID");

                    b.Property<int>("UserDealtStatus");

                    b.Property<Guid>("WorkflowInstanceId");

                    b.HasKey("Id");

                    b.HasIndex("WorkflowInstanceId");

                    b.ToTable("WF_WorkflowInstance_Step_User");
                });

            // Same shape as WorkflowInstanceStepUser plus ReceiveDate and EndTime, with StepID
            // required. These rows are also removed by cascade when their instance is deleted.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.WorkflowInstanceStepUserHistory", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("ApplyAgent");

                    b.Property<Guid>("ApplyerId");

                    b.Property<string>("CopyForto");

                    b.Property<DateTime?>("EndTime");

                    b.Property<string>("Key");

                    b.Property<Guid>("ParentStepID");

                    b.Property<DateTime>("ReceiveDate");

                    b.Property<string>("SenderAgent");

                    b.Property<string>("SenderName");

                    b.Property<Guid>("StepID");

                    b.Property<int>("UserDealtStatus");

                    b.Property<Guid>("WorkflowInstanceId");

                    b.HasKey("Id");

                    b.HasIndex("WorkflowInstanceId");

                    b.ToTable("WF_WorkflowInstance_Step_User_History");
                });

            // The key property is WorkflowSchemeID rather than Id, so lookups by key must use that
            // name. CreatedTime is a DateTimeOffset, the only offset-aware time in this model.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.WorkflowScheme", b =>
                {
                    b.Property<Guid>("WorkflowSchemeID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Author");

                    b.Property<DateTimeOffset>("CreatedTime");

                    b.Property<string>("Description");

                    b.Property<Guid>("WorkflowID");

                    b.Property<bool>("WorkflowSchemeStatus");

                    b.HasKey("WorkflowSchemeID");

                    b.HasIndex("WorkflowID");

                    b.ToTable("WF_WorkflowScheme");
                });

            // Application log entries. Only Id and LogTime are required. PersonnelId is an
            // optional Guid without a relationship, so log rows stay when the personnel they
            // mention are deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.AppLog", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Action")
                        .HasMaxLength(32);

                    b.Property<DateTime>("LogTime");

                    b.Property<string>("OperationResult");

                    b.Property<string>("OperationResultName")
                        .HasMaxLength(32);

                    // The 256-character limit leaves ample room for an address in text form; an
                    // IPv6 address in text form takes at most 45 characters.
                    b.Property<string>("OperatorIpAddress")
                        .HasMaxLength(256);

                    b.Property<Guid?>("PersonnelId");

                    b.Property<string>("PersonnelName")
                        .HasMaxLength(32);

                    b.Property<string>("ServiceId")
                        .HasMaxLength(64);

                    b.Property<string>("ServiceName")
                        .HasMaxLength(32);

                    b.Property<string>("UserAccount")
                        .HasMaxLength(64);

                    b.HasKey("Id");

                    b.ToTable("IS_Log_App");
                });

            // Company records. Only CompanyName is required, capped at 100 characters; ExtInfo has
            // no length limit.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.Company", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Address")
                        .HasMaxLength(1000);

                    b.Property<string>("CompanyName")
                        .IsRequired()
                        .HasMaxLength(100);

                    b.Property<string>("CostCentre")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreateTime");

                    b.Property<string>("CreatorId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("EditTime");

                    b.Property<string>("EditorId")
                        .HasMaxLength(64);

                    b.Property<string>("ExtInfo");

                    b.Property<string>("Fax")
                        .HasMaxLength(64);

                    b.Property<string>("LinkMan")
                        .HasMaxLength(64);

                    b.Property<string>("Tel")
                        .HasMaxLength(64);

                    b.HasKey("Id");

                    b.ToTable("IS_Company");
                });

            // Each row ties a DimissionTime and reason to a PersonnelId. That id is a required
            // Guid with no declared relationship, so it is not checked against IS_Personnel.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.Dimission", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("DimissionTime");

                    b.Property<Guid>("PersonnelId");

                    b.Property<string>("Reason")
                        .HasMaxLength(100);

                    b.Property<string>("Remark")
                        .HasMaxLength(1000);

                    b.HasKey("Id");

                    b.ToTable("IS_Dimission");
                });

            // Holds a single flag per row; nothing in the model limits the table to one row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.FunctionSetting", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("UserAccountAutoMap");

                    b.HasKey("Id");

                    b.ToTable("IS_FunctionSetting");
                });

            // Base type of DirectorySetting (declared at the end of the entity list), holding
            // server, port, protocol and search base. AccessProtocol (16 characters) and Server
            // (256) are required; Port is a required int that the model gives no range.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider.ConnectionSetting", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("AccessProtocol")
                        .IsRequired()
                        .HasMaxLength(16);

                    b.Property<string>("CreateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreateUserTime");

                    b.Property<int>("Port");

                    b.Property<string>("SearchBase");

                    b.Property<string>("Server")
                        .IsRequired()
                        .HasMaxLength(256);

                    b.Property<string>("UpdateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("UpdateUserTime");

                    b.HasKey("Id");

                    b.ToTable("IS_Connection_Setting");
                });

            // Field mappings owned by a directory worker. DirectoryWorkerId becomes a cascading
            // foreign key in the relationship pass, so deleting a worker deletes its mappings.
            // ExtField is an int here, while ThirdIdentityProviderInfo has a string property of
            // the same name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider.DirectoryMapping", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("AdField");

                    b.Property<DateTime>("CreateUserTime");

                    b.Property<string>("CreatedUserId")
                        .HasMaxLength(64);

                    b.Property<Guid>("DirectoryWorkerId");

                    b.Property<int>("ExtField");

                    b.Property<bool>("IsSystemPreset");

                    b.Property<DateTime>("UpdateUserTime");

                    b.Property<string>("UpdatedUserId")
                        .HasMaxLength(64);

                    b.HasKey("Id");

                    b.HasIndex("DirectoryWorkerId");

                    b.ToTable("IS_Directory_Mapping");
                });

            // Each worker references three parents by required Guid: DirectorySettingId,
            // OUSettingId and UserBindDataId. Each of them is indexed below and cascades on
            // delete. Example: deleting one OUSetting removes every worker pointing at it, and
            // with them those workers' DirectoryMappings.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider.DirectoryWorker", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("CreatedUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreateUserTime");

                    // CustomBindUserData and CycleInterval are required strings up to 64
                    // characters. CycleInterval is stored as text, so the database does not
                    // validate it as a time span.
                    b.Property<string>("CustomBindUserData")
                        .IsRequired()
                        .HasMaxLength(64);

                    b.Property<string>("CycleInterval")
                        .IsRequired()
                        .HasMaxLength(64);

                    b.Property<Guid>("DirectorySettingId");

                    b.Property<string>("DomainName")
                        .HasMaxLength(128);

                    b.Property<bool>("Enabled");

                    b.Property<bool>("LoginAttributeAsStaffIdentity");

                    b.Property<string>("LoginDirectoryId");

                    b.Property<Guid>("OUSettingId");

                    b.Property<Guid>("UserBindDataId");

                    b.Property<string>("UpdatedUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("UpdateUserTime");

                    b.HasKey("Id");

                    b.HasIndex("DirectorySettingId");

                    b.HasIndex("OUSettingId");

                    b.HasIndex("UserBindDataId");

                    b.ToTable("IS_Directory_Worker");
                });

            // DNForBaseSync allows 1024 characters. Enabled and DeleteOuDataFromDic are required
            // flags.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider.OUSetting", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("CreateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreateUserTime");

                    b.Property<string>("DNForBaseSync")
                        .HasMaxLength(1024);

                    b.Property<bool>("DeleteOuDataFromDic");

                    b.Property<bool>("Enabled");

                    b.Property<string>("OuName")
                        .HasMaxLength(128);

                    b.Property<string>("UpdateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("UpdateUserTime");

                    b.HasKey("Id");

                    b.ToTable("IS_OU_Setting");
                });

            // Bind settings for directory access. BindDNForAuth and SearchBase allow 1024
            // characters, BindPassword 128, and FilterCondition has no limit.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider.UserBindData", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("BindDNForAuth")
                        .HasMaxLength(1024);

                    b.Property<string>("BindPassword")
                        .HasMaxLength(128);

                    b.Property<string>("CreateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreateUserTime");

                    b.Property<string>("FilterCondition");

                    b.Property<string>("SearchBase")
                        .HasMaxLength(1024);

                    b.Property<string>("UpdateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("UpdateUserTime");

                    b.HasKey("Id");

                    b.ToTable("IS_User_Bind_Data");
                });

            // Working groups. CompanyId is an optional Guid with no declared relationship, and
            // Capacity is a required int that the model gives no bounds. PersonnelWorkingGroupRel
            // refers to PersonnelWorkingGroup, not to this entity.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.ISWorkingGroup", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("Capacity");

                    b.Property<Guid?>("CompanyId");

                    b.Property<string>("CreatorId")
                        .HasMaxLength(64);

                    b.Property<string>("Description")
                        .HasMaxLength(1000);

                    b.Property<bool>("HasClosed");

                    b.Property<string>("Name")
                        .HasMaxLength(64);

                    b.Property<DateTime>("SetupDate");

                    b.HasKey("Id");

                    b.ToTable("IS_WorkingGroup");
                });

            // Name and ServiceProviders are required; ServiceProviders has no length limit, and
            // Type is stored as an int.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.LoginLogoInfo", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Description")
                        .HasMaxLength(64);

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(64);

                    b.Property<string>("ServiceProviders")
                        .IsRequired();

                    b.Property<int>("Type");

                    b.HasKey("Id");

                    b.ToTable("IS_LoginLogoInfo");
                });

            // Notice messages. Readed is a required flag while ReadedDateTime is nullable, so a
            // row can carry a read state without a read time.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.NoticeMessageInfo", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Content");

                    b.Property<string>("CreateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreateUserTime");

                    b.Property<string>("MessageTo")
                        .HasMaxLength(64);

                    b.Property<bool>("Readed");

                    b.Property<DateTime?>("ReadedDateTime");

                    b.Property<string>("SubTitle")
                        .HasMaxLength(128);

                    b.Property<string>("Title")
                        .HasMaxLength(128);

                    b.Property<string>("Type")
                        .HasMaxLength(128);

                    b.Property<string>("UpdateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("UpdateUserTime");

                    b.HasKey("Id");

                    b.ToTable("IS_Notice_Message");
                });

            // The three NotifyPersonnel columns each allow 1024 characters. The two reminder
            // expiry times are nullable, while their Period flags are required.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.NotifySetting", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("AlwaysNotifyDisabledUser");

                    b.Property<string>("CreateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreateUserTime");

                    b.Property<string>("NotifyPersonnelMail")
                        .HasMaxLength(1024);

                    b.Property<string>("NotifyPersonnelName")
                        .HasMaxLength(1024);

                    b.Property<string>("NotifyPersonnelPhone")
                        .HasMaxLength(1024);

                    b.Property<DateTime?>("RemindInitializeExpiredTime");

                    b.Property<bool>("RemindInitializePeriod");

                    b.Property<DateTime?>("RemindRenewPasswordExpiredTime");

                    b.Property<bool>("RemindRenewPasswordPeriod");

                    b.Property<string>("UpdateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("UpdateUserTime");

                    b.HasKey("Id");

                    b.ToTable("IS_Notify_Setting");
                });

            // ParentId and HeadShipId are optional Guids with no declared relationships, so the
            // organization tree is not held together by foreign keys. Priority is a required int.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.Organization", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("CreateKind");

                    b.Property<string>("CreatorId")
                        .HasMaxLength(64);

                    b.Property<string>("CustomFullName")
                        .HasMaxLength(256);

                    b.Property<string>("CustomOrganizationName")
                        .HasMaxLength(64);

                    b.Property<DateTime>("EditTime");

                    b.Property<string>("EditorId")
                        .HasMaxLength(64);

                    b.Property<Guid?>("HeadShipId");

                    b.Property<Guid?>("ParentId");

                    b.Property<int>("Priority");

                    b.HasKey("Id");

                    b.ToTable("IS_Organization");
                });

            // Password policy stored as required ints and flags. Nothing in the model checks that
            // PasswordLengthMin is not greater than PasswordLengthMax. UserAccountExpired is an
            // unbounded string.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.PasswordManagement", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("CreateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreateUserTime");

                    b.Property<int>("FailedRetryTimes");

                    b.Property<int>("PasswordChangeInterval");

                    b.Property<int>("PasswordDictinctLevel");

                    b.Property<int>("PasswordFormat");

                    b.Property<int>("PasswordLengthMax");

                    b.Property<int>("PasswordLengthMin");

                    b.Property<bool>("SendNewAccoutnPassword");

                    b.Property<bool>("ShowFailedLoginCount");

                    b.Property<bool>("TransmitOtherApplications");

                    b.Property<bool>("UniqueSignature");

                    b.Property<string>("UpdateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("UpdateUserTime");

                    b.Property<string>("UserAccountExpired");

                    b.HasKey("Id");

                    b.ToTable("IS_Password_Management");
                });

            // UserAccount, Dimission and PersonnelWorkingGroupRel all carry a PersonnelId. Of
            // these, only PersonnelWorkingGroupRel declares a relationship to this entity, with
            // cascade delete. BornDate is a non-nullable DateTime, so every row carries some date
            // there.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.Personnel", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("BornDate");

                    b.Property<string>("CreateKind");

                    b.Property<string>("CreatorId")
                        .HasMaxLength(64);

                    b.Property<string>("DeptNum")
                        .HasMaxLength(64);

                    b.Property<string>("Description")
                        .HasMaxLength(2000);

                    b.Property<DateTime>("EditTime");

                    b.Property<string>("EditorId")
                        .HasMaxLength(64);

                    b.Property<string>("Email")
                        .HasMaxLength(256);

                    b.Property<string>("ExtInfo");

                    b.Property<string>("Phone")
                        .HasMaxLength(256);

                    b.Property<bool>("Removed");

                    b.Property<int?>("StaffIdentity");

                    b.HasKey("Id");

                    b.ToTable("IS_Personnel");
                });

            // Principal for PersonnelWorkingGroupRel.WorkingGroupId; apart from its key it has
            // only audit columns.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.PersonnelWorkingGroup", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("CreatorId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("EditTime");

                    b.Property<string>("EditorId")
                        .HasMaxLength(64);

                    b.HasKey("Id");

                    b.ToTable("IS_PersonnelWorkingGroup");
                });

            // Link rows between Personnel and PersonnelWorkingGroup, with join and quit times and
            // an int Status. Both foreign keys are indexed here and cascade in the relationship
            // pass, so deleting either side removes its link rows. QuitTime is nullable.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.PersonnelWorkingGroupRel", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("EditTime");

                    b.Property<DateTime>("JoinTime");

                    b.Property<Guid>("PersonnelId");

                    b.Property<DateTime?>("QuitTime");

                    b.Property<int>("Status");

                    b.Property<Guid>("WorkingGroupId");

                    b.HasKey("Id");

                    b.HasIndex("PersonnelId");

                    b.HasIndex("WorkingGroupId");

                    b.ToTable("IS_PersonnelWorkingGroupRel");
                });

            // CompanyId and LevelId are required Guids with no declared relationships, so no
            // foreign key checks them against IS_Company or IS_PositionLevel. PositionName is
            // required, up to 100 characters.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.Position", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("CompanyId");

                    b.Property<string>("EditorId")
                        .HasMaxLength(64);

                    b.Property<Guid>("LevelId");

                    b.Property<int>("Master");

                    b.Property<string>("PositionCode")
                        .HasMaxLength(64);

                    b.Property<string>("PositionName")
                        .IsRequired()
                        .HasMaxLength(100);

                    b.Property<DateTime>("SetupTime");

                    b.Property<int>("State");

                    b.HasKey("Id");

                    b.ToTable("IS_Position");
                });

            // Position levels share the Master and State int columns used by Position; LevelName
            // is required, up to 100 characters.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.PositionLevel", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("EditorId")
                        .HasMaxLength(64);

                    b.Property<string>("LevelName")
                        .IsRequired()
                        .HasMaxLength(100);

                    b.Property<int>("Master");

                    b.Property<DateTime>("SetupTime");

                    b.Property<int>("State");

                    b.HasKey("Id");

                    b.ToTable("IS_PositionLevel");
                });

            // PublicCertificateData is required and has no length limit. ApplicationCertificate's
            // certificate columns, by contrast, are capped at 8192 characters.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.PublicCertificate", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("CreateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreateUserTime");

                    b.Property<string>("PublicCertificateData")
                        .IsRequired();

                    b.Property<string>("UpdateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("UpdateUserTime");

                    b.HasKey("Id");

                    b.ToTable("IS_Public_Certificate");
                });

            // The key is the Token string itself, up to 128 characters, with no value generation,
            // so the caller must set it before insert. UserAccountId is required and cascades, so
            // deleting an account deletes its tokens.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.ResetPasswordToken", b =>
                {
                    b.Property<string>("Token")
                        .HasMaxLength(128);

                    b.Property<DateTime>("CreateTime");

                    b.Property<string>("RedirectUri")
                        .HasMaxLength(256);

                    b.Property<string>("UserAccountId")
                        .IsRequired()
                        .HasMaxLength(64);

                    b.HasKey("Token");

                    b.HasIndex("UserAccountId");

                    b.ToTable("IS_ResetPasswordToken");
                });

            // Links a user id string to a role. RoleId becomes a cascading foreign key to
            // IS_Roles; UserId (64 characters) has no declared relationship.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.RoleMember", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("CreatorId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreatorTime");

                    b.Property<string>("EditorId")
                        .HasMaxLength(64);

                    b.Property<Guid>("RoleId");

                    b.Property<string>("UserId")
                        .HasMaxLength(64);

                    b.HasKey("Id");

                    b.HasIndex("RoleId");

                    b.ToTable("IS_Role_Member");
                });

            // GroupName is required here. ServiceInfo keeps its own GroupName next to GroupId, and
            // no relationship ties the two together.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.ServiceProvider.ServiceGroup", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("CreateTime");

                    b.Property<string>("CreatorId")
                        .HasMaxLength(64);

                    b.Property<string>("EditorId")
                        .HasMaxLength(64);

                    b.Property<string>("GroupName")
                        .IsRequired()
                        .HasMaxLength(128);

                    b.HasKey("Id");

                    b.ToTable("IS_ServiceGroup");
                });

            // Registered services. AuthClientInfoId and GroupId are optional Guids and ConsumerId
            // is a required one; none of them has a declared relationship. Permissions,
            // ProvideServices and SubjectAccessPolicies are unbounded strings.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.ServiceProvider.ServiceInfo", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid?>("AuthClientInfoId");

                    b.Property<Guid>("ConsumerId");

                    b.Property<DateTime>("CreateTime");

                    b.Property<string>("CreatorId")
                        .HasMaxLength(64);

                    b.Property<string>("EditorId")
                        .HasMaxLength(64);

                    b.Property<Guid?>("GroupId");

                    b.Property<string>("GroupName")
                        .HasMaxLength(128);

                    b.Property<string>("LoginRedirectUriSuffix")
                        .HasMaxLength(256);

                    b.Property<string>("Permissions");

                    b.Property<string>("ProvideServices");

                    b.Property<int>("ServiceCategory");

                    b.Property<int>("ServiceTypeId");

                    b.Property<string>("SubjectAccessPolicies");

                    b.HasKey("Id");

                    b.ToTable("IS_ServiceInfo");
                });

            // Holds one required int, RealtimeSyncType, per row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.Setting", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("RealtimeSyncType");

                    b.HasKey("Id");

                    b.ToTable("IS_Setting");
                });

            // SmtpAddress (256 characters), MailAccount (50) and MailPassword (32) are required.
            // AuthType is stored as a bool, and SmtpPort is a required int.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.SmtpSetting", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("AuthType");

                    b.Property<string>("CreatedUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreatedUserTime");

                    b.Property<bool>("EnableSsl");

                    b.Property<string>("MailAccount")
                        .IsRequired()
                        .HasMaxLength(50);

                    b.Property<string>("MailPassword")
                        .IsRequired()
                        .HasMaxLength(32);

                    b.Property<string>("SmtpAddress")
                        .IsRequired()
                        .HasMaxLength(256);

                    b.Property<int>("SmtpPort");

                    b.Property<string>("UpdatedUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("UpdatedUserTime");

                    b.HasKey("Id");

                    b.ToTable("IS_SmtpSetting");
                });

            // UserId is required, up to 64 characters, with no declared relationship; Enable is a
            // required flag.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.SpecialAccount", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("CreatorId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreatorTime");

                    b.Property<string>("EditorId")
                        .HasMaxLength(64);

                    b.Property<bool>("Enable");

                    b.Property<string>("Note")
                        .HasMaxLength(256);

                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasMaxLength(64);

                    b.HasKey("Id");

                    b.ToTable("In_SpecialAccount");
                });

            // Uses a string key with value generation on add. ExpireTime is required, while UserId
            // and both URLs are unbounded optional strings.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.SsoCookieValue", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("ExpireTime");

                    b.Property<string>("LogoutRedirectUrl");

                    b.Property<string>("ReturnUrl");

                    b.Property<string>("UserId");

                    b.HasKey("Id");

                    b.ToTable("IS_SsoCookieValue");
                });

            // MetaDataAddress is required. IdentityProvider is a required Guid that is indexed but
            // has no declared relationship.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.ThirdIdentityProviderInfo", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("ClientId");

                    b.Property<string>("ClientSecrets");

                    b.Property<string>("CreateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreateUserTime");

                    b.Property<string>("ExtField");

                    b.Property<Guid>("IdentityProvider");

                    b.Property<string>("MetaDataAddress")
                        .IsRequired();

                    b.Property<string>("UpdateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("UpdateUserTime");

                    b.HasKey("Id");

                    b.HasIndex("IdentityProvider");

                    b.ToTable("IS_3rd_IdentityProvider");
                });

            // The key is a string Id of up to 64 characters with no value generation, so each
            // account's Id must be set before insert. WorkflowInstanceStep.UserId and
            // ResetPasswordToken.UserAccountId point at this key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.UserAccount", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(64);

                    // The column that Up adds; it appears here because this model describes the
                    // schema after the migration has run.
                    b.Property<string>("ADForestId")
                        .HasMaxLength(64);

                    b.Property<int>("ADState")
                        .HasMaxLength(64);

                    b.Property<string>("ADUserId")
                        .HasMaxLength(128);

                    b.Property<DateTime>("CreatTime");

                    b.Property<DateTime?>("ExpiredTime");

                    b.Property<bool>("IsAdmin");

                    b.Property<bool>("IsDeleted");

                    // IsLocked is an int while IsAdmin and IsDeleted are bools; LockTime and
                    // UnLockTime are nullable.
                    b.Property<int>("IsLocked");

                    b.Property<string>("Ldap");

                    b.Property<DateTime?>("LockTime");

                    b.Property<bool>("MustChangePassword");

                    // Required, but with no declared relationship to IS_Personnel.
                    b.Property<Guid>("PersonnelId");

                    b.Property<string>("Salt")
                        .HasMaxLength(64);

                    b.Property<DateTime?>("UnLockTime");

                    b.Property<Guid?>("WeChatId");

                    b.HasKey("Id");

                    // IS_UserAccount is the table that Up extends and Down restates the Id column
                    // of.
                    b.ToTable("IS_UserAccount");
                });

            // Code and Name are required, 64 characters each. Code has a unique index, so two
            // roles cannot share a Code. RoleMember rows cascade away when their role is deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.Roles", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Code")
                        .IsRequired()
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreateTime");

                    b.Property<string>("CreatorId")
                        .HasMaxLength(64);

                    b.Property<string>("Description")
                        .HasMaxLength(1000);

                    b.Property<DateTime>("EditTime");

                    b.Property<string>("EditorId")
                        .HasMaxLength(64);

                    b.Property<int>("IsMultipleUsers");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(64);

                    b.Property<bool>("SystemOnly");

                    b.HasKey("Id");

                    b.HasIndex("Code")
                        .IsUnique();

                    b.ToTable("IS_Roles");
                });

            // Private and public certificate data each allow up to 8192 characters.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.SecurityProvider.ApplicationCertificate", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("CreateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("CreateUserTime");

                    b.Property<string>("PrivateCertificateData")
                        .HasMaxLength(8192);

                    b.Property<string>("PublicCertificateData")
                        .HasMaxLength(8192);

                    b.Property<string>("UpdateUserId")
                        .HasMaxLength(64);

                    b.Property<DateTime>("UpdateUserTime");

                    b.HasKey("Id");

                    b.ToTable("IS_Security_ApplicationCertificate");
                });

            // Derives from ConnectionSetting, so it declares no key of its own and inherits Id and
            // the connection columns. DirectoryWorkers cascade from it in the relationship pass.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider.DirectorySetting", b =>
                {
                    b.HasBaseType("GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider.ConnectionSetting");

                    b.Property<Guid?>("FwDataMappingField");

                    // byte[] maps to a binary column; no length is set for it.
                    b.Property<byte[]>("LdapCert");

                    b.Property<int>("LdapVersion");

                    b.ToTable("IS_Directory_Setting");
                });

            // Relationship pass: the blocks from here on add foreign keys only, since all columns
            // were declared above. This one makes FormWorkflowDetail.WorkflowId an optional
            // foreign key to Workflow; without an OnDelete setting and with a nullable key,
            // deletes do not cascade.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.FormWorkflowDetail", b =>
                {
                    b.HasOne("Ginkgo.Workflow.Persistence.Models.Workflow", "Workflow")
                        .WithMany()
                        .HasForeignKey("WorkflowId");
                });

            // A step has two principals. Its Acceptor is an optional link from the nullable UserId
            // string to UserAccount's string key; its WorkflowInstance is a required, cascading
            // link.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.WorkflowInstanceStep", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Models.Entities.UserAccount", "Acceptor")
                        .WithMany()
                        .HasForeignKey("UserId");

                    // Deleting a WorkflowInstance deletes its steps. The three blocks below do the
                    // same for logs, step users and history, so one instance delete clears all
                    // four dependent tables.
                    b.HasOne("Ginkgo.Workflow.Persistence.Models.WorkflowInstance", "WorkflowInstance")
                        .WithMany()
                        .HasForeignKey("WorkflowInstanceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Step logs are removed together with their instance.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.WorkflowInstanceStepLog", b =>
                {
                    b.HasOne("Ginkgo.Workflow.Persistence.Models.WorkflowInstance", "WorkflowInstance")
                        .WithMany()
                        .HasForeignKey("WorkflowInstanceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Step-user rows are removed together with their instance.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.WorkflowInstanceStepUser", b =>
                {
                    b.HasOne("Ginkgo.Workflow.Persistence.Models.WorkflowInstance", "WorkflowInstance")
                        .WithMany()
                        .HasForeignKey("WorkflowInstanceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // History rows are removed together with their instance as well.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.WorkflowInstanceStepUserHistory", b =>
                {
                    b.HasOne("Ginkgo.Workflow.Persistence.Models.WorkflowInstance", "WorkflowInstance")
                        .WithMany()
                        .HasForeignKey("WorkflowInstanceId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Deleting a Workflow cascades to its schemes. FormWorkflowDetail rows pointing at the
            // same workflow are not cascaded, because their relationship above sets no OnDelete.
            modelBuilder.Entity("Ginkgo.Workflow.Persistence.Models.WorkflowScheme", b =>
                {
                    b.HasOne("Ginkgo.Workflow.Persistence.Models.Workflow", "Workflow")
                        .WithMany()
                        .HasForeignKey("WorkflowID")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // WithMany names DirectoryWorker.DirectoryMappings as the inverse collection, so
            // mappings loaded with a worker appear in that collection.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider.DirectoryMapping", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider.DirectoryWorker", "DirectoryWorker")
                        .WithMany("DirectoryMappings")
                        .HasForeignKey("DirectoryWorkerId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // All three parents cascade, each naming DirectoryWorkers as its inverse collection.
            // Example chain: deleting a DirectorySetting removes its workers, and each removed
            // worker then removes its DirectoryMappings.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider.DirectoryWorker", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider.DirectorySetting", "DirectorySetting")
                        .WithMany("DirectoryWorkers")
                        .HasForeignKey("DirectorySettingId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider.OUSetting", "OUSetting")
                        .WithMany("DirectoryWorkers")
                        .HasForeignKey("OUSettingId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider.UserBindData", "DirectoryUserBindData")
                        .WithMany("DirectoryWorkers")
                        .HasForeignKey("UserBindDataId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Both WithMany calls name no inverse collection, so neither Personnel nor
            // PersonnelWorkingGroup exposes its link rows as a navigation.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.PersonnelWorkingGroupRel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Models.Entities.Personnel", "Personnel")
                        .WithMany()
                        .HasForeignKey("PersonnelId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("GrapeCity.Enterprise.Identity.Models.Entities.PersonnelWorkingGroup", "WorkingGroup")
                        .WithMany()
                        .HasForeignKey("WorkingGroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Required link to UserAccount's string key; the cascade removes an account's reset
            // tokens together with it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.ResetPasswordToken", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Models.Entities.UserAccount", "UserAccount")
                        .WithMany()
                        .HasForeignKey("UserAccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Roles names no inverse collection; members are reached from RoleMember through its
            // Roles navigation.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.RoleMember", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Models.Entities.Roles", "Roles")
                        .WithMany()
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // FwDataMappingField becomes a nullable foreign key to ISAttribute, exposed as
            // FwDataMappingFieldEntity. No OnDelete is given, so deleting the referenced row does
            // not cascade to DirectorySetting rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Entities.IdentityProvider.DirectorySetting", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Models.Entities.ISAttribute", "FwDataMappingFieldEntity")
                        .WithMany()
                        .HasForeignKey("FwDataMappingField");
                });
        }
    }
}
