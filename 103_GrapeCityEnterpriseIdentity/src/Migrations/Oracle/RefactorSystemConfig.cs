/*
 * Moves the Oracle system and SMTP configuration out of the "system_configs" and "email_settings"
 * tables into key/value rows of "tenant_settings", then drops the two old tables. Up works outside
 * the MigrationBuilder: it opens its own context and connection, so each step runs against the
 * database at once rather than being queued as migration operations. The steps run in a fixed
 * order: AlterColumn makes "tenant_id" nullable, MigrateSystemConfigs reads the old rows and saves
 * the new ones, and DropTables removes the old tables. Down rebuilds the old schema but brings
 * back none of the data.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Global;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Migrations.Oracle
{
    [DbContext(typeof(OracleISDbContext))]
    [Migration("20200724055836_RefactorSystemConfig")]
    public partial class RefactorSystemConfig : Migration
    {
        /// <summary>
        /// Reads the single configuration row as a SystemConfigModel, or returns null when the
        /// table has no rows. Only the first row is used, and its fields are split across the four
        /// setting groups that SetSystemConfig later stores.
        /// </summary>
        private SystemConfigModel GetSystemConfig(System.Data.Common.DbConnection dbConnection)
        {
            using (var dbCommand = dbConnection.CreateCommand())
            {
                // The quoted name matches the lowercase Oracle identifier exactly, so the casing
                // here must stay as it is.
                dbCommand.CommandText = "SELECT * FROM \"system_configs\""; //如果表名改了，这里也要修改
                using (var reader = dbCommand.ExecuteReader())
                {
                    // Any rows after the first are ignored, and an empty table falls through to
                    // the null return.
                    if (reader.Read())
                    {
                        // The "as" casts turn DBNull into null for the text and BLOB columns.
                        // Those columns can therefore be empty in the old table without failing
                        // the read.
                        string customerName = reader["company_name"] as string;
                        byte[] sysIcon = reader["sys_icon"] as byte[];
                        byte[] logo = reader["logo"] as byte[];
                        byte[] bgImg = reader["bg_image"] as byte[];
                        // These are unboxing casts, so the reader must return exactly Int64 for
                        // NUMBER columns and Int16 for the flag column. A NULL or any other boxed
                        // type throws InvalidCastException.
                        long passwordPolicy = (long)reader["password_policy"];
                        long lockedTime = (long)reader["locked_time"];
                        string loginPageTip = reader["login_page_tip"] as string;
                        byte[] css = reader["css"] as byte[];
                        byte[] html = reader["html"] as byte[];
                        short allowRestPasswd = (short)reader["allow_user_reset_password"];
                        // Each stored BLOB is decoded as UTF-8 text, so the new settings hold
                        // strings instead of bytes. The flag becomes true only when it equals 1,
                        // so 0 or 2 both give false. ShowGlobalTenant has no old column and is
                        // always set to false.
                        return new SystemConfigModel
                        {
                            Preferences = new SystemConfigPreferences
                            {
                                CompanyName = customerName, SysIcon = sysIcon == null ? null : System.Text.Encoding.UTF8.GetString(sysIcon),
                                ShowGlobalTenant = false
                            },
                            ViewDecorations = new SystemConfigViewDecorations
                            {
                                Logo = logo == null ? null : System.Text.Encoding.UTF8.GetString(logo),
                                BgImage = bgImg == null ? null : System.Text.Encoding.UTF8.GetString(bgImg)
                            },
                            CustomView = new SystemConfigCustomView
                            {
                                LoginPageTip = loginPageTip, Css = css == null ? null : System.Text.Encoding.UTF8.GetString(css),
                                Html = html == null ? null : System.Text.Encoding.UTF8.GetString(html)
                            },
                            SecuritySettings = new SystemConfigSecuritySettings
                            {
                                AllowUserResetPassword = allowRestPasswd == 1, PasswordPolicy = (PasswordPolicy)passwordPolicy,
                                LockedTime = (int)lockedTime
                            }
                        };
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the first "email_settings" row into SMTP settings, or returns null when the table
        /// is empty. It uses the same conventions as GetSystemConfig: DBNull text becomes null, and
        /// the numeric columns must unbox as Int64 and Int16.
        /// </summary>
        private EmailSettingSMTPSettings GetSMTPSettins(System.Data.Common.DbConnection dbConnection)
        {
            using (var dbCommand = dbConnection.CreateCommand())
            {
                dbCommand.CommandText = "SELECT * FROM \"email_settings\""; //如果表名改了，这里也要修改
                using (var reader = dbCommand.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        string serverAddress = reader["server_address"] as string;
                        long serverPort = (long)reader["server_port"];
                        short enableSSL = (short)reader["enable_ssl"];
                        string userName = reader["user_name"] as string;
                        string password = reader["password"] as string;
                        string senderName = reader["sender_name"] as string;
                        string senderEmail = reader["sender_email"] as string;
                        long emailSenderType = (long)reader["email_sender_type"];
                        string googleClientId = reader["google_client_id"] as string;
                        string googleClientSecret = reader["google_client_secret"] as string;
                        // The port narrows from long to int, and the sender type is cast straight
                        // to the enum with no range check. For example, a stored 25 becomes port
                        // 25.
                        return new EmailSettingSMTPSettings
                        {
                            ServerAddress = serverAddress,
                            ServerPort = (int)serverPort,
                            EnableSSL = enableSSL == 1,
                            UserName = userName,
                            Password = password,
                            SenderName = senderName,
                            SenderEmail = senderEmail,
                            EmailSenderType = (EmailSenderType)emailSenderType,
                            GoogleClientId = googleClientId,
                            GoogleClientSecret = googleClientSecret
                        };
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Only queues an insert on the context. Nothing reaches the database until
        /// MigrateSystemConfigs calls SaveChanges.
        /// </summary>
        private void SetSystemConfigItem(ISDbContext dbContext, string settingsGroupKey, string settingsText)
        {
            dbContext.TenantSettings.Add(new TenantSettingModel(null, "SystemConfig", settingsGroupKey,
                settingsText));
        }

        /// <summary>
        /// Produces four rows that share the "SystemConfig" key, one per group. Each group's object
        /// is serialized to JSON on its own, so the groups can be read back independently.
        /// </summary>
        private void SetSystemConfig(ISDbContext dbContext, SystemConfigModel sysConfig)
        {
            SetSystemConfigItem(dbContext, "Preferences", JsonConvert.SerializeObject(sysConfig.Preferences));
            SetSystemConfigItem(dbContext, "ViewDecorations", JsonConvert.SerializeObject(sysConfig.ViewDecorations));
            SetSystemConfigItem(dbContext, "CustomView", JsonConvert.SerializeObject(sysConfig.CustomView));
            SetSystemConfigItem(dbContext, "SecuritySettings", JsonConvert.SerializeObject(sysConfig.SecuritySettings));
        }

        private void SetSMTPSettings(ISDbContext dbContext, EmailSettingSMTPSettings smtpSettings)
        {
            // The whole SMTP object is serialized as one JSON row under the "EmailSetting" key and
            // the "SMTPSettings" group.
            dbContext.TenantSettings.Add(new TenantSettingModel(null, "EmailSetting", "SMTPSettings",
                JsonConvert.SerializeObject(smtpSettings)));
        }

        private void MigrateSystemConfigs(ISDbContext dbContext, System.Data.Common.DbConnection dbConnection)
        {
            // Tracks whether anything was queued, so SaveChanges is skipped when both old tables
            // are empty.
            bool saveChanges = false;
            // 迁移旧的系统配置项和邮箱配置项到新的数据库中
            SystemConfigModel sysConfig = GetSystemConfig(dbConnection);
            // Both old tables are read before anything is written, and both reads finish before Up
            // drops the tables.
            EmailSettingSMTPSettings smtpSettings = GetSMTPSettins(dbConnection);
            if (sysConfig != null)
            {
                SetSystemConfig(dbContext, sysConfig);
                saveChanges = true;
            }

            // Each source is handled separately. If only the email row exists, one row is queued
            // and saved; if both exist, five rows are saved in one SaveChanges.
            if (smtpSettings != null)
            {
                SetSMTPSettings(dbContext, smtpSettings);
                saveChanges = true;
            }

            if (saveChanges)
            {
                dbContext.SaveChanges();
            }
        }

        // 允许tenant_settings表的tenant_id字段为null
        private void AlterColumn(System.Data.Common.DbConnection dbConnection)
        {
            using (var dbCommand = dbConnection.CreateCommand())
            {
                // Uses Oracle's MODIFY ... NULL form. It must run before MigrateSystemConfigs,
                // because the new configuration rows go into "tenant_settings" without a tenant.
                dbCommand.CommandText = "ALTER TABLE \"tenant_settings\" MODIFY \"tenant_id\" NULL";
                dbCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 删除指定的数据库中的表
        /// </summary>
        /// <param name="dbConnection"></param>
        private void DropTable(System.Data.Common.DbConnection dbConnection, string tableName)
        {
            // The table name is placed inside double quotes unchanged, so it must match the exact
            // case of the stored identifier. It is only ever called with the fixed names in
            // DropTables.
            using (var cmd = dbConnection.CreateCommand())
            {
                // 拼接表名
                cmd.CommandText = $"DROP TABLE \"{tableName}\"";
                cmd.ExecuteNonQuery();
            }
        }

        private void DropTables(System.Data.Common.DbConnection dbConnection)
        {
            // This step cannot be undone within the migration. Once it runs, the old rows survive
            // only as the JSON rows saved just before.
            DropTable(dbConnection, "email_settings");
            DropTable(dbConnection, "system_configs");
        }

        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The context is built from the host's configuration instead of from migrationBuilder.
            // The work below therefore needs IdentityServiceExtensions.HostBuilderContext to be
            // set before migrations run.
            ISDbHelper dbHelper = new ISDbHelper(IdentityServiceExtensions.HostBuilderContext.Configuration);
            using (var dbContext = dbHelper.GetISDbContext())
            {
                using (var conn = dbContext.Database.GetDbConnection())
                {
                    // The raw commands below need an open connection, and the context may hand it
                    // back closed.
                    if (conn.State != System.Data.ConnectionState.Open)
                    {
                        conn.Open();
                    }

                    // The order matters: the column must accept nulls before rows are saved, and
                    // the data must be read before the tables are dropped.
                    AlterColumn(conn);
                    MigrateSystemConfigs(dbContext, conn);
                    DropTables(conn);
                }
            }
        }

        /// <summary>
        /// Down restores only the schema; rows with a null tenant id are removed from tenant_settings
        /// and nothing is copied back into the recreated tables.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This delete has to come before the column is made NOT NULL again. Oracle would
            // otherwise reject the change, since the migrated configuration rows hold null tenant
            // ids.
            migrationBuilder.Sql("DELETE FROM \"tenant_settings\" WHERE \"tenant_id\" IS NULL");
            // 设置非空
            migrationBuilder.AlterColumn<string>(
                name: "tenant_id",
                table: "tenant_settings",
                nullable: false,
                oldClrType: typeof(string),
                oldNullable: true);

            #region Create Tables

            // The table is recreated empty. Its numeric and boolean columns are declared as int
            // and bool, and Up must read them back as Int64 and Int16.
            migrationBuilder.CreateTable(
                name: "email_settings",
                columns: table => new
                {
                    id = table.Column<string>(nullable: false),
                    email_sender_type = table.Column<int>(nullable: false),
                    enable_ssl = table.Column<bool>(nullable: false),
                    google_client_id = table.Column<string>(nullable: true),
                    google_client_secret = table.Column<string>(nullable: true),
                    password = table.Column<string>(nullable: true),
                    sender_email = table.Column<string>(nullable: true),
                    sender_name = table.Column<string>(nullable: true),
                    server_address = table.Column<string>(nullable: true),
                    server_port = table.Column<int>(nullable: false),
                    user_name = table.Column<string>(nullable: true)
                },
                constraints: table => { table.PrimaryKey("PK_email_settings", x => x.id); });

            // This table is also recreated with no rows. Its primary key is the company name, so a
            // later Up would read whichever row comes first.
            migrationBuilder.CreateTable(
                name: "system_configs",
                columns: table => new
                {
                    company_name = table.Column<string>(nullable: false),
                    allow_user_reset_password = table.Column<bool>(nullable: false),
                    bg_image = table.Column<byte[]>(type: "BLOB", nullable: true),
                    css = table.Column<byte[]>(type: "BLOB", nullable: true),
                    html = table.Column<byte[]>(type: "BLOB", nullable: true),
                    locked_time = table.Column<int>(nullable: false),
                    login_page_tip = table.Column<string>(nullable: true),
                    logo = table.Column<byte[]>(type: "BLOB", nullable: true),
                    password_policy = table.Column<int>(nullable: false),
                    sys_icon = table.Column<byte[]>(type: "BLOB", nullable: true)
                },
                constraints: table => { table.PrimaryKey("PK_system_configs", x => x.company_name); });

            #endregion
        }
    }
}
