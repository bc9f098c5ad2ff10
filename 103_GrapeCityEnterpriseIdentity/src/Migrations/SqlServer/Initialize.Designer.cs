using GrapeCity.Enterprise.Identity.Database;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    [DbContext(typeof(SqlServerISDbContext))]
    [Migration("20190117081729_Initialize")]
    partial class Initialize
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.0-rtm-35687")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.Client", b =>
                {
                    b.Property<string>("client_id")
                        .ValueGeneratedNever()
                        .HasMaxLength(200);

                    b.Property<int>("abs_refresh_token_lifetime");

                    b.Property<bool>("access_token_uses_consent_time");

                    b.Property<int>("access_token_lifetime");

                    b.Property<bool>("allow_access_tokens_via_browser");

                    b.Property<string>("allow_plain_text_pkce")
                        .HasMaxLength(128);

                    b.Property<int?>("authentication_token_lifetime");

                    b.Property<bool>("auto_redirect_to_single_idp");

                    b.Property<bool>("device_code_successful");

                    b.Property<int>("device_code_interval");

                    b.Property<string>("client_name")
                        .HasMaxLength(200);

                    b.Property<string>("client_secret")
                        .HasMaxLength(128);

                    b.Property<string>("client_type")
                        .HasMaxLength(2000);

                    b.Property<string>("client_uri")
                        .HasMaxLength(2000);

                    b.Property<long>("created");

                    b.Property<string>("description")
                        .HasMaxLength(1000);

                    b.Property<bool>("enabled");

                    b.Property<int>("UserCodeType");

                    b.Property<bool>("enable_local_login");

                    b.Property<bool>("frontChannelLogoutSessionRequired");

                    b.Property<string>("frontChannelLogoutUri")
                        .HasMaxLength(2000);

                    b.Property<bool>("identityTokenAlwaysIncludeAllIdentityClaims");

                    b.Property<bool>("includeJwtId");

                    b.Property<bool>("include_jwt_id");

                    b.Property<string>("logo_uri")
                        .HasMaxLength(2000);

                    b.Property<bool>("login_from_recipe_again");

                    b.Property<int>("login_failed_attempts");

                    b.Property<int>("login_failed_limit_count");

                    b.Property<int>("login_failed_limit_seconds");

                    b.Property<long?>("login_last_failed_attempt");

                    b.Property<bool?>("logo_uri_visible");

                    b.Property<long?>("login_account_locked_until");

                    b.Property<long?>("Updated");

                    b.Property<bool>("pairwise_subject_salt");

                    b.Property<bool>("permit_direct_access_for_active_device");

                    b.Property<string>("property_bag")
                        .HasMaxLength(100);

                    b.Property<string>("protocol_type")
                        .HasMaxLength(200);

                    b.Property<bool>("pushedAuthorizationLifetimeIsExpiringRequestUri");

                    b.Property<bool>("push_authorization_lifetime_is_expiring_request_uri");

                    b.Property<int>("refresh_token_lifetime");

                    b.Property<int>("refresh_token_usage");

                    b.Property<int>("remember_consent_days");

                    b.Property<bool>("remember_me");

                    b.Property<string>("remember_me_strategy")
                        .HasMaxLength(10);

                    b.Property<bool>("require_confirm_consent");

                    b.Property<bool>("require_consent");

                    b.Property<bool>("require_request_uri_registration");

                    b.Property<bool>("rewrite_on_token_refresh");

                    b.Property<bool>("show_all_idps");

                    b.Property<bool>("show_selection_if_idp_named");

                    b.HasKey("client_id");

                    b.HasIndex("login_last_failed_attempt");

                    b.ToTable("clients");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.ClientClaim", b =>
                {
                    b.Property<string>("client_id")
                        .HasMaxLength(200);

                    b.Property<string>("type")
                        .HasMaxLength(250);

                    b.Property<string>("value")
                        .HasMaxLength(250);

                    b.HasKey("client_id", "type");

                    b.ToTable("client_claims");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.ClientCorsOrigin", b =>
                {
                    b.Property<string>("client_id")
                        .HasMaxLength(200);

                    b.Property<string>("origin")
                        .HasMaxLength(150);

                    b.HasKey("client_id", "origin");

                    b.ToTable("client_cors_origins");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.ClientDeviceFlowCodes", b =>
                {
                    b.Property<string>("user_code")
                        .ValueGeneratedNever()
                        .HasMaxLength(200);

                    b.Property<long>("ExpirationTime");

                    b.Property<string>("client_id")
                        .IsRequired()
                        .HasMaxLength(200);

                    b.Property<string>("data")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("device_code")
                        .IsRequired()
                        .HasMaxLength(200);

                    b.Property<string>("subject_id")
                        .HasMaxLength(200);

                    b.HasKey("user_code");

                    b.HasIndex("device_code")
                        .IsUnique();

                    b.HasIndex("ExpirationTime");

                    b.ToTable("device_codes");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.ClientGrantType", b =>
                {
                    b.Property<string>("client_id")
                        .HasMaxLength(200);

                    b.Property<string>("grant_type")
                        .HasMaxLength(250);

                    b.HasKey("client_id", "grant_type");

                    b.ToTable("client_grant_types");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Models.ClientIdPRestriction", b =>
                {
                    b.Property<string>("client_id")
                        .HasMaxLength(200);

                    b.Property<string>("provider")
                        .HasMaxLength(200);

                    b.HasKey("client_id", "provider");

                    b.ToTable("client_identity_provider_restrictions");
                });
#pragma warning restore 612, 618
        }
    }
}
