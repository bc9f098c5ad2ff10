/*
 * Builds the Entity Framework Core model for the identity store. It exposes entity sets for API
 * resources, clients, users, roles, groups, tenants, external users and related records, and
 * configures how they are stored. OnModelCreating runs five private steps in a fixed order:
 * Oracle-only BLOB column types, composite primary keys, cascading foreign keys, indexes, and
 * finally a pass that rewrites every table and column name into snake case. Keys, constraints and
 * indexes get short explicit names, and the final pass renames only tables and columns, so those
 * names reach the database exactly as written. Table names start from the DbSet property names, so
 * Users ends up as users and LicenseStorageModel as license_storage_model.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Npgsql.NameTranslation;
using System;

namespace GrapeCity.Enterprise.Identity.Database
{
    /// <summary>
    /// Each DbSet below maps one entity type to one table. Every schema rule lives in the private
    /// Handle methods and FixSnakeCaseNames, which OnModelCreating calls, so a new entity that
    /// needs a composite key, a cascade or an index must be added there as well as declared here.
    /// </summary>
    public class ISDbContext : DbContext
    {

        /// <summary>
        /// The options carry the database provider and connection. The provider they configure is
        /// what makes Database.IsOracle() true or false in HandleColumnMapping, so the same context
        /// class produces a different model per provider.
        /// </summary>
        public ISDbContext(DbContextOptions options) : base(options)
        {
        }

        /// <summary>
        /// 将PG中的下划线驼峰转成普通下划线
        /// </summary>
        /// <param name="modelBuilder"></param>
        private void FixSnakeCaseNames(ModelBuilder modelBuilder)
        {
            // One translator instance is reused for every table and column. TranslateMemberName
            // splits a PascalCase name at each capital and joins the lowercase parts with
            // underscores.
            NpgsqlSnakeCaseNameTranslator snakeCase = new NpgsqlSnakeCaseNameTranslator();
            // The loop covers every entity type in the model at this point, including the types
            // that earlier steps in OnModelCreating added through modelBuilder.Entity calls. That
            // is why this pass runs last.
            var tables = modelBuilder.Model.GetEntityTypes();
            foreach (var table in tables)
            {
                // The schema is read together with the name so the column lookup below addresses
                // the right table. When no schema is configured it is null, meaning the default
                // schema.
                var tableSchema = table.GetSchema();
                // The table name is captured before anything is renamed. The columns are looked up
                // under this current name, and the table itself is renamed only after its columns,
                // because the lookup is keyed by table name.
                var tableName = table.GetTableName();
                var properties = table.GetProperties();
                foreach (var property in properties)
                {
                    // Asks for the column name as stored in this specific table. For an
                    // unconfigured property it equals the property name, e.g. ApiResourceName.
                    string columnName = property
                        .GetColumnName(StoreObjectIdentifier.Table(tableName, tableSchema));
                    // Example: ApiResourceName becomes api_resource_name and ClientId becomes
                    // client_id. No provider check is made, so the rename applies on Oracle as
                    // well as on PostgreSQL.
                    property.SetColumnName(snakeCase.TranslateMemberName(columnName));
                }
                //修改顺序，无法获取修改后的表名
                table.SetTableName(snakeCase.TranslateMemberName(table.GetTableName()));
            }
        }

        /// <summary>
        /// Only column types are changed here, and only when the context runs on Oracle. On every
        /// other provider these properties keep the type the provider picks by default. It runs
        /// first, but it sets column types, not names, so the later snake-case pass does not affect
        /// it.
        /// </summary>
        private void HandleColumnMapping(ModelBuilder modelBuilder)
        {
            //Oracle
            if (Database.IsOracle())
            {
                //Avator.Image特殊字段名ORM框架无法正常对应字段类型，特殊处理
                modelBuilder.Entity<UserAvatarModel>()
                    .Property(u => u.Image)
                    .HasColumnType("BLOB");

                // Tenant settings are stored in a BLOB column on Oracle. TenantSetting rows are
                // also unique per tenant, plugin key and settings group key (see HandleIndex).
                modelBuilder.Entity<TenantSettingModel>()
                    .Property(t => t.Settings)
                    .HasColumnType("BLOB");

                // The external token payload is forced to BLOB on Oracle. The next statement does
                // the same for the custom data property of the same entity.
                modelBuilder.Entity<ExternalUserTokenModel>()
                    .Property(e => e.TokenData)
                    .HasColumnType("BLOB");
                // The same entity is configured a second time for another property. Repeated
                // Entity<T>() calls return a builder for the same entity type, so the two settings
                // add up.
                modelBuilder.Entity<ExternalUserTokenModel>()
                    .Property(e => e.CustomData)
                    .HasColumnType("BLOB");
                // The temporary identity data payload is also stored as BLOB on Oracle.
                modelBuilder.Entity<IdentityTempDataModel>()
                    .Property(d => d.Data)
                    .HasColumnType("BLOB");
            }

        }

        /// <summary>
        /// 设置复合主键
        /// </summary>
        /// <param name="modelBuilder"></param>
        private void HandleKey(ModelBuilder modelBuilder)
        {
            //字段超过Pg编码长度，指定名称
            modelBuilder.Entity<ApiResourceClaimModel>().HasKey(arc => new { arc.ApiResourceName, arc.Type }).HasName("PK_ARC_arname_type");
            // Key order is ApiScopeName then Type. A scope can list each claim type once, and the
            // same Type may repeat under different scopes.
            modelBuilder.Entity<ApiScopeClaimModel>().HasKey(asc => new { asc.ApiScopeName, asc.Type }).HasName("PK_ASC_asname_type");

            // A link row between an API resource and an API scope. The pair can exist only once,
            // and both sides cascade on delete (see HandleCascadeDelete).
            modelBuilder.Entity<ApiResourceScopeModel>().HasKey(ars => new { ars.ApiResourceName, ars.ApiScopeName }).HasName("PK_ARS_arname_asname");
            // Secrets are keyed by resource name plus Type, so each resource holds at most one
            // secret per Type value. Adding a second secret of the same Type fails on the key.
            modelBuilder.Entity<ApiSecretModel>().HasKey(asec => new { asec.ApiResourceName, asec.Type }).HasName("PK_AS_arname_type");
            // Identity resource claims follow the same name-plus-type pattern as the API claim
            // tables above.
            modelBuilder.Entity<IdentityResourceClaimModel>().HasKey(irc => new { irc.IdentityResourceName, irc.Type }).HasName("PK_IRC_irname_type");

            // A client can list each grant type once. The short name PK_CGR_cid_gt stays exactly
            // as written because the snake-case pass renames only tables and columns.
            modelBuilder.Entity<ClientGrantTypeModel>().HasKey(cgt => new { cgt.ClientId, cgt.GrantType }).HasName("PK_CGR_cid_gt");
            // Client claims are keyed by client and claim Type, so a client carries one claim per
            // Type.
            modelBuilder.Entity<ClientClaimModel>().HasKey(cc => new { cc.ClientId, cc.Type }).HasName("PK_CC_cid_type");
            // Each allowed scope appears once per client. The same scope string may appear under
            // many clients.
            modelBuilder.Entity<ClientScopeModel>().HasKey(cs => new { cs.ClientId, cs.Scope }).HasName("PK_CS_cid_scope");
            // Each CORS origin is stored once per client, so a duplicate origin for the same
            // client fails on the key.
            modelBuilder.Entity<ClientCorsOriginModel>().HasKey(cco => new { cco.ClientId, cco.Origin }).HasName("PK_CCO_cid_origin");
            // Redirect URIs use the whole URI as part of the key. Two clients may register the
            // same URI, but one client cannot register it twice.
            modelBuilder.Entity<ClientRedirectUriModel>().HasKey(cco => new { cco.ClientId, cco.RedirectUri }).HasName("PK_CRU_cid_reuri");
            // Same rule as redirect URIs, applied to post-logout redirect URIs.
            modelBuilder.Entity<ClientPostLogoutRedirectUriModel>().HasKey(cplru => new { cplru.ClientId, cplru.PostLogoutRedirectUri }).HasName("PK_CPRU_cid_plruri");
            // Each provider is listed once per client in its identity provider restriction list.
            modelBuilder.Entity<ClientIdPRestrictionModel>().HasKey(cidpr => new { cidpr.ClientId, cidpr.Provider }).HasName("PK_CIR_cid_provd");
            // Each attribute Name is stored once per external user, so an attribute is updated in
            // place rather than added twice.
            modelBuilder.Entity<ExternalUserAttributeModel>().HasKey(eua => new { eua.ExternalUserId, eua.Name }).HasName("PK_EUA_euid_name");

            // A role holds each permission name once. Rows are removed with their role through
            // FK_RP_role_perm.
            modelBuilder.Entity<RolePermissionModel>().HasKey(rp => new { rp.RoleId, rp.PermissionName }).HasName("PK_RP_rid_pname");

            // Keyed by inner role then external role, so one external role may map to several
            // inner roles but never to the same one twice. HandleIndex adds a unique index in the
            // reverse column order for lookups by ExternalRole.
            modelBuilder.Entity<RoleMappingModel>().HasKey(rp => new { rp.InnerRoleId, rp.ExternalRole }).HasName("PK_RM_irid_er");
            // Each allowed value appears once per customize property.
            modelBuilder.Entity<CustomizePropertyAvailableValueModel>().HasKey(cpav => new { cpav.CustomizePropertyId, cpav.Value }).HasName("PK_CPAV_cpid_value");
            // A tenant can carry at most one restriction row per tenant property.
            modelBuilder.Entity<TenantPropRestrictionModel>().HasKey(tpr => new { tpr.TenantId, tpr.TenantPropId }).HasName("PK_TPR_tid_pid");

            // A user holds a role once. The key leads with UserId, and HandleIndex adds separate
            // single-column indexes for lookups by either side.
            modelBuilder.Entity<UserRoleModel>().HasKey(ur => new { ur.UserId, ur.RoleId }).HasName("PK_UR_uid_rid");
            // This key leads with GroupId. HandleIndex adds a unique index leading with UserId, so
            // lookups starting from either side have a matching index.
            modelBuilder.Entity<UserGroupModel>().HasKey(ug => new { ug.GroupId, ug.UserId }).HasName("PK_UG_gid_uid");
            // Keyed by user and claim Name, so a user has one extra claim per name.
            modelBuilder.Entity<UserClaimModel>().HasKey(uc => new { uc.UserId, uc.Name }).HasName("PK_UC_uid_cname");
            // This key leads with TenantId, and HandleIndex adds non-unique single-column indexes
            // on TenantId and UserId.
            modelBuilder.Entity<UserTenantModel>().HasKey(ut => new { ut.TenantId, ut.UserId }).HasName("PK_UT_tid_uid");
            // One default tenant per user and user provider. The same user id from two providers
            // can hold two defaults.
            modelBuilder.Entity<UserDefaultTenantModel>().HasKey((ut) => new { ut.UserId, ut.UserProvider }).HasName("PK_UDT_uid_uidp");
            // Three-part key: a role value is stored once per external user id and provider. The
            // same id under another provider is a separate set.
            modelBuilder.Entity<ExternalUserRoleModel>().HasKey((eur) => new { eur.ExternalUserId, eur.ExternalUserProvider, eur.ExternalUserRole }).HasName("PK_EUR_euid_eup_eur");
            // Same three-part pattern as external user roles, applied to organizations.
            modelBuilder.Entity<ExternalUserOrganizationModel>().HasKey((euo) => new { euo.ExternalUserId, euo.ExternalUserProvider, euo.ExternalUserOrganization }).HasName("PK_EUO_euid_eup_euo");
        }

        /// <summary>
        /// Configures each one-to-many or one-to-one relationship so that deleting the principal
        /// row also deletes its dependent rows, with explicit short constraint names. Cascades
        /// chain: deleting a tenant removes its roles (FK_R_tntroles), and removing a role in turn
        /// removes its RolePermission and UserRole rows. Deleting a user removes its roles, groups,
        /// properties, claims, tenant links and avatar links.
        /// </summary>
        private void HandleCascadeDelete(ModelBuilder modelBuilder)
        {
            //自定义Api资源策略
            modelBuilder.Entity<ApiResourceClaimModel>().HasOne(arc => arc.ApiResource)
                .WithMany(ar => ar.UserClaims)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_ARC_ar_uc");

            //自定义Api资源策略
            modelBuilder.Entity<ApiResourceScopeModel>().HasOne(ars => ars.ApiResource)
                .WithMany(ar => ar.ApiResourceScopes)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_ARS_ar_ars");

            // Link rows are also removed when the scope side is deleted, so a deleted scope
            // disappears from every resource's scope list.
            modelBuilder.Entity<ApiResourceScopeModel>().HasOne(ars => ars.ApiScope)
                .WithMany(s => s.ApiResources)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_ARS_as_ar");

            // Scope claims are deleted together with their scope.
            modelBuilder.Entity<ApiScopeClaimModel>().HasOne(asc => asc.ApiScope)
                .WithMany(s => s.UserClaims)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_ASC_as_uc");

            //Api密钥
            modelBuilder.Entity<ApiSecretModel>().HasOne(asec => asec.ApiResource)
                .WithMany(ar => ar.ApiSecrets)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_AS_ar_as");

            //客户端授权方式
            modelBuilder.Entity<ClientGrantTypeModel>().HasOne(cgt => cgt.Client)
                .WithMany(cgt => cgt.AllowedGrantTypes)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_CGT_clt_agt");

            //客户端被授权的域
            modelBuilder.Entity<ClientScopeModel>().HasOne(cs => cs.Client)
                .WithMany(c => c.AllowedScopes)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_CS_clt_as");

            //客户端专用声明
            modelBuilder.Entity<ClientClaimModel>().HasOne(cc => cc.Client)
                .WithMany(c => c.Claims)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_CC_clt_clm");

            //添加跨域站点
            modelBuilder.Entity<ClientCorsOriginModel>().HasOne(cco => cco.Client)
                .WithMany(c => c.AllowedCorsOrigins)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_CCO_clt_aco");

            //添加重定向地址
            modelBuilder.Entity<ClientRedirectUriModel>().HasOne(cru => cru.Client)
            .WithMany(c => c.RedirectUris)
            .OnDelete(DeleteBehavior.Cascade)
            .HasConstraintName("FK_CRU_clt_ruri");

            //添加登出后的跳转地址
            modelBuilder.Entity<ClientPostLogoutRedirectUriModel>().HasOne(cplru => cplru.Client)
            .WithMany(c => c.PostLogoutRedirectUris)
            .OnDelete(DeleteBehavior.Cascade)
            .HasConstraintName("FK_CPLRU_clt_plruri");

            //添加Idp限制
            modelBuilder.Entity<ClientIdPRestrictionModel>().HasOne(cidpr => cidpr.Client)
            .WithMany(c => c.IdentityProviderRestrictions)
            .OnDelete(DeleteBehavior.Cascade)
            .HasConstraintName("FK_CIR_clt_ipr");

            //级联删除 CustomizeProperty => CustomizePropertyAvailableValue
            modelBuilder.Entity<CustomizePropertyAvailableValueModel>().HasOne(cpav => cpav.CustomizeProperty)
                .WithMany(cp => cp.AvailableValues)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_CPAV_cp_av");

            //级联删除ExternalUserAttribute => ExternalUser
            modelBuilder.Entity<ExternalUserAttributeModel>().HasOne(eua => eua.ExternalUser)
                .WithMany(eu => eu.ExternalAttrs)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_EUA_eu_ea");

            //添加身份资源可用声明策略
            modelBuilder.Entity<IdentityResourceClaimModel>().HasOne(irc => irc.IdentityResource)
            .WithMany(ir => ir.UserClaims)
            .OnDelete(DeleteBehavior.Cascade)
            .HasConstraintName("FK_IRC_ir_uc");

            //级联删除RolePermission => Role
            modelBuilder.Entity<RolePermissionModel>().HasOne(rp => rp.Role)
                .WithMany(r => r.Permissions)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_RP_role_perm");

            //级联删除UserRole => User
            modelBuilder.Entity<UserRoleModel>().HasOne(ur => ur.User)
                .WithMany(u => u.UserRoles)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_UR_user_urole");

            //级联删除UserRole => Role
            modelBuilder.Entity<UserRoleModel>().HasOne(ur => ur.Role)
                .WithMany(r => r.UserRoles)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_UR_role_urole");

            //级联删除UserGroup => Group
            modelBuilder.Entity<UserGroupModel>().HasOne(ug => ug.Group)
                .WithMany(g => g.UserGroups)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_UG_grp_ugrp");

            //级联删除UserGroup => User
            modelBuilder.Entity<UserGroupModel>().HasOne(ug => ug.User)
                .WithMany(u => u.UserGroups)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_UG_user_ugrp");

            //级联删除UserProperty => User
            modelBuilder.Entity<UserPropertyModel>().HasOne(up => up.User)
                .WithMany(u => u.UserProperties)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_UP_user_uprop");

            //级联删除UserProperty => CustomizeProperty
            modelBuilder.Entity<UserPropertyModel>().HasOne(up => up.Property)
                .WithMany(p => p.UserProperties)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_UP_prop_uprop");

            //级联删除UserClaim => User
            modelBuilder.Entity<UserClaimModel>().HasOne(uc => uc.User)
                .WithMany(u => u.ExtraClaims)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_UC_user_uclm");


            //级联删除TenantPropValue => Tenant
            modelBuilder.Entity<TenantPropValueModel>().HasOne(tpv => tpv.Tenant)
                .WithMany(t => t.TenantPropValues)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_TPV_tnt_tpv");

            //级联删除TenantPropValue => TenantProp
            modelBuilder.Entity<TenantPropValueModel>().HasOne(tpv => tpv.TenantProp)
                .WithMany(tp => tp.TenantPropValues)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_TPV_tp_tpv");

            //级联删除UserTenant => User
            modelBuilder.Entity<UserTenantModel>().HasOne(ut => ut.User)
                .WithMany(u => u.UserTenants)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_UT_user_utnt");

            //级联删除UserTenant => Tenant
            modelBuilder.Entity<UserTenantModel>().HasOne(ut => ut.Tenant)
                .WithMany(t => t.UserTenants)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_UT_tnt_utnt");

            //级联删除TenantSetting => Tenant
            modelBuilder.Entity<TenantSettingModel>().HasOne(ts => ts.Tenant)
                .WithMany(t => t.TenantSettings)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_TS_tnt_tsets");

            //级联删除TenantPropRestrictionModeel => Tenant
            modelBuilder.Entity<TenantPropRestrictionModel>().HasOne(tpr => tpr.Tenant)
                .WithMany(t => t.TenantPropRestrictions)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_TPR_tnt_tpr");

            //级联删除TenantPropRestriction --> TenantProp
            modelBuilder.Entity<TenantPropRestrictionModel>().HasOne(tpr => tpr.TenantProp)
                .WithMany(p => p.TenantpropRestrictions)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_TPR_tprop_tpr");

            //级联删除Role => Tenant
            modelBuilder.Entity<RoleModel>().HasOne(r => r.Tenant)
                .WithMany(t => t.TenantRoles)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_R_tntroles");

            //级联删除头像
            modelBuilder.Entity<UserAvatarModel>()
                .HasOne(ua => ua.User)
                .WithOne(u => u.UserAvatar)
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_UA_user_uatr");
        }

        /// <summary>
        /// Indexes with explicit names, some unique and some not. A common pattern is a plain index
        /// on the parent id for fetching children, plus a unique composite index that forbids a
        /// duplicate child, e.g. a second identical claim type for one resource. Index names, like
        /// key names, are left untouched by the snake-case pass.
        /// </summary>
        private void HandleIndex(ModelBuilder modelBuilder)
        {

            // Non-unique index on the parent name, used when loading all claims of one resource.
            modelBuilder.Entity<ApiResourceClaimModel>().HasIndex(arc => arc.ApiResourceName).HasDatabaseName("IX_ARC_arname");
            // The unique pair matches the composite key from HandleKey, so a duplicate (resource,
            // type) row is rejected by both.
            modelBuilder.Entity<ApiResourceClaimModel>().HasIndex(arc => new { arc.ApiResourceName, arc.Type }).IsUnique().HasDatabaseName("IX_ARC_arname_type");
            // Same pairing as the resource claims: a plain index on the scope name and a unique
            // index on the (scope, type) pair.
            modelBuilder.Entity<ApiScopeClaimModel>().HasIndex(asc => asc.ApiScopeName).HasDatabaseName("IX_ASC_asname");
            modelBuilder.Entity<ApiScopeClaimModel>().HasIndex(asc => new { asc.ApiScopeName, asc.Type }).IsUnique().HasDatabaseName("IX_ASC_asname_type");

            // Together with the two single-column indexes below, this gives an index for lookups
            // from the resource side and from the scope side.
            modelBuilder.Entity<ApiResourceScopeModel>().HasIndex(ars => new { ars.ApiResourceName, ars.ApiScopeName }).IsUnique().HasDatabaseName("IX_ARS_arname_asname");
            modelBuilder.Entity<ApiResourceScopeModel>().HasIndex(ars => ars.ApiResourceName).HasDatabaseName("IX_ARS_arname");
            modelBuilder.Entity<ApiResourceScopeModel>().HasIndex(ars => ars.ApiScopeName).HasDatabaseName("IX_ARS_asname");

            // Plain index for loading a resource's secrets. The unique pair on the next line
            // repeats the key's columns.
            modelBuilder.Entity<ApiSecretModel>().HasIndex(asec => asec.ApiResourceName).HasDatabaseName("IX_AS_arname");
            modelBuilder.Entity<ApiSecretModel>().HasIndex(asec => new { asec.ApiResourceName, asec.Type }).IsUnique().HasDatabaseName("IX_AS_arname_type");

            // The client child tables below all follow this pattern: a plain index on ClientId
            // plus a unique index on ClientId with the child value.
            modelBuilder.Entity<ClientClaimModel>().HasIndex(cc => cc.ClientId).HasDatabaseName("IX_CC_cid");
            modelBuilder.Entity<ClientClaimModel>().HasIndex(cc => new { cc.ClientId, cc.Type }).IsUnique().HasDatabaseName("IX_CC_cid_type");

            // Indexes grant types by client, plus a unique (client, grant type) pair.
            modelBuilder.Entity<ClientGrantTypeModel>().HasIndex(cgt => cgt.ClientId).HasDatabaseName("IX_CGT_cid");
            modelBuilder.Entity<ClientGrantTypeModel>().HasIndex(cgt => new { cgt.ClientId, cgt.GrantType }).IsUnique().HasDatabaseName("IX_CGT_cid_gt");

            // Indexes scopes by client, plus a unique (client, scope) pair.
            modelBuilder.Entity<ClientScopeModel>().HasIndex(cs => cs.ClientId).HasDatabaseName("IX_CS_cid");
            modelBuilder.Entity<ClientScopeModel>().HasIndex(cs => new { cs.ClientId, cs.Scope }).IsUnique().HasDatabaseName("IX_CS_cid_scope");

            // Indexes CORS origins by client, plus a unique (client, origin) pair.
            modelBuilder.Entity<ClientCorsOriginModel>().HasIndex(cco => cco.ClientId).HasDatabaseName("IX_CCO_cid");
            modelBuilder.Entity<ClientCorsOriginModel>().HasIndex(cco => new { cco.ClientId, cco.Origin }).IsUnique().HasDatabaseName("IX_CCO_cid_origin");

            // Indexes redirect URIs by client, plus a unique (client, URI) pair.
            modelBuilder.Entity<ClientRedirectUriModel>().HasIndex(cru => cru.ClientId).HasDatabaseName("IX_CRU_cid");
            modelBuilder.Entity<ClientRedirectUriModel>().HasIndex(cru => new { cru.ClientId, cru.RedirectUri }).IsUnique().HasDatabaseName("IX_CRU_cid_ruri");

            // Indexes post-logout redirect URIs by client, plus a unique (client, URI) pair.
            modelBuilder.Entity<ClientPostLogoutRedirectUriModel>().HasIndex(cplru => cplru.ClientId).HasDatabaseName("IX_CPLRU_cid");
            modelBuilder.Entity<ClientPostLogoutRedirectUriModel>().HasIndex(cplru => new { cplru.ClientId, cplru.PostLogoutRedirectUri }).IsUnique().HasDatabaseName("IX_CPLRU_cid_plruri");

            // Indexes identity provider restrictions by client, plus a unique (client, provider)
            // pair.
            modelBuilder.Entity<ClientIdPRestrictionModel>().HasIndex(cidpr => cidpr.ClientId).HasDatabaseName("IX_CIR_cid");
            modelBuilder.Entity<ClientIdPRestrictionModel>().HasIndex(cidpr => new { cidpr.ClientId, cidpr.Provider }).IsUnique().HasDatabaseName("IX_CIR_cid_provd");

            // Indexes available values by property id, plus a unique (property id, value) pair.
            modelBuilder.Entity<CustomizePropertyAvailableValueModel>().HasIndex(cpav => cpav.CustomizePropertyId).HasDatabaseName("IX_CPAV_cpid");
            modelBuilder.Entity<CustomizePropertyAvailableValueModel>().HasIndex(cpav => new { cpav.CustomizePropertyId, cpav.Value }).IsUnique().HasDatabaseName("IX_CPAV_cpid_value");

            // Customize property names are unique across the whole table, not per tenant or user.
            modelBuilder.Entity<CustomizePropertyModel>().HasIndex(p => p.Name).IsUnique().HasDatabaseName("IX_CP_name");

            // Indexes attributes by external user id, plus a unique (external user id, name) pair.
            modelBuilder.Entity<ExternalUserAttributeModel>().HasIndex(eua => eua.ExternalUserId).HasDatabaseName("IX_EUA_euid");
            modelBuilder.Entity<ExternalUserAttributeModel>().HasIndex(eua => new { eua.ExternalUserId, eua.Name }).IsUnique().HasDatabaseName("IX_EUA_euid_name");

            // Neither external user id nor external user name is unique here. These indexes only
            // speed up lookups.
            modelBuilder.Entity<ExternalUserModel>().HasIndex(e => e.ExternalUserId).HasDatabaseName("IX_EU_euid");
            modelBuilder.Entity<ExternalUserModel>().HasIndex(e => e.ExternalUserName).HasDatabaseName("IX_EU_euname");

            // Indexes identity resource claims by resource name, plus a unique (resource name,
            // type) pair.
            modelBuilder.Entity<IdentityResourceClaimModel>().HasIndex(irc => irc.IdentityResourceName).HasDatabaseName("IX_IRC_irname");
            modelBuilder.Entity<IdentityResourceClaimModel>().HasIndex(irc => new { irc.IdentityResourceName, irc.Type }).IsUnique().HasDatabaseName("IX_IRC_irname_type");

            // Indexes role permissions by role id, plus a unique (role id, permission name) pair.
            modelBuilder.Entity<RolePermissionModel>().HasIndex(rp => rp.RoleId).HasDatabaseName("IX_RP_rid");
            modelBuilder.Entity<RolePermissionModel>().HasIndex(rp => new { rp.RoleId, rp.PermissionName }).IsUnique().HasDatabaseName("IX_RP_rid_pname");

            // Role names are unique within a tenant only. Example: two tenants may each have a
            // role "Admin", but one tenant cannot have two.
            modelBuilder.Entity<RoleModel>().HasIndex(r => new { r.Name, r.TenantId }).IsUnique().HasDatabaseName("IX_R_rname_tntid");
            // IsUnique(false) is stated explicitly so that this single-column index allows many
            // roles per tenant.
            modelBuilder.Entity<RoleModel>().HasIndex(r => r.TenantId).HasDatabaseName("IX_R_tntid").IsUnique(false);
            // A non-unique name index for searching roles by name across tenants.
            modelBuilder.Entity<RoleModel>().HasIndex(r => r.Name).HasDatabaseName("IX_R_name").IsUnique(false);

            // The column order is the reverse of the primary key, leading with ExternalRole. The
            // plain index on the next line also covers lookups by external role alone.
            modelBuilder.Entity<RoleMappingModel>().HasIndex(rm => new { rm.ExternalRole, rm.InnerRoleId }).IsUnique().HasDatabaseName("IX_RM_er_ir");
            modelBuilder.Entity<RoleMappingModel>().HasIndex(rm => rm.ExternalRole).HasDatabaseName("IX_RM_er");

            // Group paths are unique, while names may repeat, e.g. two child groups with the same
            // name under different parents. ParentGroupId is indexed to list children.
            modelBuilder.Entity<GroupModel>().HasIndex(g => g.Path).IsUnique().HasDatabaseName("IX_G_path");
            // Non-unique index so groups can be searched by name.
            modelBuilder.Entity<GroupModel>().HasIndex(g => g.Name).HasDatabaseName("IX_G_name");
            // Non-unique index so the children of a group can be listed.
            modelBuilder.Entity<GroupModel>().HasIndex(g => g.ParentGroupId).HasDatabaseName("IX_G_pgid");

            // A username is unique per provider. The same username from two providers gives two
            // separate users. Plain indexes on Username and Email support searches that span
            // providers.
            modelBuilder.Entity<UserModel>().HasIndex(u => new { u.Username, u.ProviderId }).IsUnique().HasDatabaseName("IX_U_name_pid");
            // Non-unique index on Username for searches across all providers.
            modelBuilder.Entity<UserModel>().HasIndex(u => u.Username).HasDatabaseName("IX_U_name");
            // Non-unique index on Email, so two users may share an email address.
            modelBuilder.Entity<UserModel>().HasIndex(u => u.Email).HasDatabaseName("IX_U_email");

            // Unique user-role pair plus one index per side, for listing a user's roles or a
            // role's members.
            modelBuilder.Entity<UserRoleModel>().HasIndex(ur => new { ur.UserId, ur.RoleId }).IsUnique().HasDatabaseName("IX_UR_uid_rid");
            // Non-unique index for listing a user's roles.
            modelBuilder.Entity<UserRoleModel>().HasIndex(ur => ur.UserId).HasDatabaseName("IX_UR_uid");
            // Non-unique index for listing a role's members.
            modelBuilder.Entity<UserRoleModel>().HasIndex(ur => ur.RoleId).HasDatabaseName("IX_UR_rid");

            // Leads with UserId, while the primary key leads with GroupId, so each column order
            // has its own index.
            modelBuilder.Entity<UserGroupModel>().HasIndex(ug => new { ug.UserId, ug.GroupId }).IsUnique().HasDatabaseName("IX_UG_uid_gid");
            // Non-unique index for listing a user's groups.
            modelBuilder.Entity<UserGroupModel>().HasIndex(ur => ur.UserId).HasDatabaseName("IX_UG_uid");
            // Non-unique index for listing a group's members.
            modelBuilder.Entity<UserGroupModel>().HasIndex(ur => ur.GroupId).HasDatabaseName("IX_UG_gid");

            // This composite index is not unique, so the database does not stop one user from
            // holding several rows for the same property.
            modelBuilder.Entity<UserPropertyModel>().HasIndex(up => new { up.UserId, up.PropertyId }).HasDatabaseName("IX_UP_uid_pid");
            // Non-unique index for loading all properties of one user.
            modelBuilder.Entity<UserPropertyModel>().HasIndex(up => up.UserId).HasDatabaseName("IX_UP_uid");
            // Non-unique index for finding every user that has a given property.
            modelBuilder.Entity<UserPropertyModel>().HasIndex(up => up.PropertyId).HasDatabaseName("IX_UP_pid");

            // An inner user and external user pair can be mapped once. The single-column indexes
            // serve lookups from either side.
            modelBuilder.Entity<UserMappingModel>().HasIndex(um => new { um.InnerUserId, um.ExternalUserId }).IsUnique().HasDatabaseName("IX_UM_iuid_euid");
            // Non-unique index for finding the mappings of an inner user.
            modelBuilder.Entity<UserMappingModel>().HasIndex(um => um.InnerUserId).HasDatabaseName("IX_UM_iuid");
            // Non-unique index for finding the mappings of an external user.
            modelBuilder.Entity<UserMappingModel>().HasIndex(um => um.ExternalUserId).HasDatabaseName("IX_UM_euid");

            // Indexes extra claims by user id, plus a unique (user id, name) pair.
            modelBuilder.Entity<UserClaimModel>().HasIndex(uc => uc.UserId).HasDatabaseName("IX_UC_uid");
            modelBuilder.Entity<UserClaimModel>().HasIndex(uc => new { uc.UserId, uc.Name }).IsUnique().HasDatabaseName("IX_UC_uid_name");

            // Login logs are indexed only by username, for filtering a user's login history.
            modelBuilder.Entity<LoginLogModel>().HasIndex(l => l.Username).HasDatabaseName("IX_LL_name");

            // Claim mapping names are unique. The property name each one maps to is indexed but
            // may repeat.
            modelBuilder.Entity<ClaimMappingModel>().HasIndex(c => c.Name).IsUnique().HasDatabaseName("IX_CM_name");
            // Non-unique index on the mapped property name.
            modelBuilder.Entity<ClaimMappingModel>().HasIndex(c => c.PropName).HasDatabaseName("IX_CM_pname");

            // Tenant names are unique among siblings under the same parent, and the path is unique
            // across all tenants. The plain name index allows the same name under different
            // parents.
            modelBuilder.Entity<TenantModel>().HasIndex(t => new { t.ParentTenantId, t.Name }).IsUnique().HasDatabaseName("IX_T_ptid_tname");
            // Non-unique name index for searching tenants by name across parents.
            modelBuilder.Entity<TenantModel>().HasIndex(t => t.Name).HasDatabaseName("IX_T_name").IsUnique(false);
            // Tenant paths must be unique across all tenants.
            modelBuilder.Entity<TenantModel>().HasIndex(t => t.Path).IsUnique().HasDatabaseName("IX_T_path");

            // Tenant property names are unique table-wide.
            modelBuilder.Entity<TenantPropModel>().HasIndex(tp => tp.Name).IsUnique().HasDatabaseName("IX_TP_name");

            // This pair is not marked unique, unlike TenantPropRestriction below, which has a
            // unique index on the same two columns.
            modelBuilder.Entity<TenantPropValueModel>().HasIndex(tpv => new { tpv.TenantId, tpv.TenantPropId }).HasDatabaseName("IX_TPV_tid_tpid");
            // Non-unique index for loading all property values of one tenant.
            modelBuilder.Entity<TenantPropValueModel>().HasIndex(tpv => tpv.TenantId).HasDatabaseName("IX_TPV_tid");
            // Non-unique index for finding every tenant that has a value for a given property.
            modelBuilder.Entity<TenantPropValueModel>().HasIndex(tpv => tpv.TenantPropId).HasDatabaseName("IX_TPV_tpid");

            // Both single-column indexes are explicitly non-unique because users and tenants
            // relate many-to-many. Uniqueness of the pair comes from the composite key.
            modelBuilder.Entity<UserTenantModel>().HasIndex(ut => ut.TenantId).IsUnique(false).HasDatabaseName("IX_UT_tid");
            modelBuilder.Entity<UserTenantModel>().HasIndex(ut => ut.UserId).IsUnique(false).HasDatabaseName("IX_UT_uid");

            // The unique index repeats the key columns of UserDefaultTenantModel.
            modelBuilder.Entity<UserDefaultTenantModel>().HasIndex(ut => new { ut.UserId, ut.UserProvider }).IsUnique().HasDatabaseName("IX_UDT_uid_uidp");

            // Each tenant has at most one settings row per plugin key and settings group key.
            modelBuilder.Entity<TenantSettingModel>().HasIndex(ts => new { ts.TenantId, ts.PluginKey, ts.SettingsGroupKey }).IsUnique().HasDatabaseName("IX_TS_tid_pkey_grpkey");

            // Each tenant has at most one restriction per tenant property.
            modelBuilder.Entity<TenantPropRestrictionModel>().HasIndex(tpr => new { tpr.TenantId, tpr.TenantPropId }).IsUnique().HasDatabaseName("IX_TPR_tid_tpid");

            // Only one token row may exist for a given username, provider and tenant, so storing
            // another token for the same trio must replace the row rather than insert a new one.
            modelBuilder.Entity<Token>().HasIndex(token => new { token.Username, token.Provider, token.TenantId }).IsUnique(true).HasDatabaseName("IX_TK_U_P_T");
        }

        /// <summary>
        /// The order matters only for the last step. The four configuration steps add keys,
        /// relations and indexes and may add entity types, and FixSnakeCaseNames must come after
        /// them so it sees every entity type and property when it renames tables and columns.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Column types are set first. They do not depend on names, so the later rename leaves
            // them in place.
            HandleColumnMapping(modelBuilder);
            HandleKey(modelBuilder);
            // Relationships refer to the composite key properties defined in the previous step.
            HandleCascadeDelete(modelBuilder);
            HandleIndex(modelBuilder);
            // Must stay last. Any entity configured after this call would keep its PascalCase
            // table and column names.
            FixSnakeCaseNames(modelBuilder);
        }

        /// <summary>
        /// API资源声明
        /// </summary>
        public DbSet<ApiResourceClaimModel> ApiResourceClaims { get; set; }
        /// <summary>
        /// Api域可用声明
        /// </summary>
        public DbSet<ApiScopeClaimModel> ApiScopeClaims { get; set; }
        /// <summary>
        /// Api 域
        /// </summary>
        public DbSet<ApiScopeModel> ApiScopes { get; set; }
        /// <summary>
        /// API可用域
        /// </summary>
        public DbSet<ApiResourceScopeModel> ApiResourceScopes { get; set; }
        /// <summary>
        /// Api资源密钥
        /// </summary>
        public DbSet<ApiSecretModel> ApiSecrets { get; set; }
        /// <summary>
        /// Api资源
        /// </summary>
        public DbSet<ApiResourceModel> ApiResources { get; set; }
        /// <summary>
        /// Api身份资源声明
        /// </summary>
        public DbSet<IdentityResourceClaimModel> IdentityResourceClaims { get; set; }
        /// <summary>
        /// API身份资源
        /// </summary>
        public DbSet<IdentityResourceModel> IdentityResources { get; set; }
        /// <summary>
        /// Client授权方式
        /// </summary>
        public DbSet<ClientGrantTypeModel> ClientGrantTypes { get; set; }
        /// <summary>
        /// Client专用声明
        /// </summary>
        public DbSet<ClientClaimModel> ClientClaims { get; set; }
        /// <summary>
        /// Client授权域
        /// </summary>
        public DbSet<ClientScopeModel> ClientScopes { get; set; }
        /// <summary>
        /// Client允许跨域站点
        /// </summary>
        public DbSet<ClientCorsOriginModel> ClientCorsOrigins { get; set; }
        /// <summary>
        /// Client重定向URI
        /// </summary>
        public DbSet<ClientRedirectUriModel> ClientRedirectUris { get; set; }
        /// <summary>
        /// Client登出后的重定向URI
        /// </summary>
        public DbSet<ClientPostLogoutRedirectUriModel> ClientPostLogoutRedirectUris { get; set; }
        /// <summary>
        /// Client允许的Idp
        /// </summary>
        public DbSet<ClientIdPRestrictionModel> ClientIdentityProviderRestrictions { get; set; }
        /// <summary>
        /// 客户端
        /// </summary>
        public DbSet<ClientModel> Clients { get; set; }
        /// <summary>
        /// IdentityServer使用的授权码缓存
        /// </summary>
        public DbSet<GrantModel> Grants { get; set; }
        /// <summary>
        /// Token rows have no summary here. HandleIndex limits them to one per username, provider
        /// and tenant, and the snake-case pass names their table tokens.
        /// </summary>
        public DbSet<Token> Tokens { get; set; }

        /// <summary>
        /// 外部登录提供者
        /// </summary>
        public DbSet<ExternalLoginProviderModel> ExternalLoginProviders { get; set; }

        /// <summary>
        /// 安全提供器
        /// </summary>
        public DbSet<SecurityProviderModel> SecurityProviders { get; set; }
        /// <summary>
        /// 第三方用户属性
        /// </summary>
        public DbSet<ExternalUserAttributeModel> ExternalUserAttributes { get; set; }
        /// <summary>
        /// 第三方用户身份
        /// </summary>
        public DbSet<ExternalUserModel> ExternalUsers { get; set; }
        /// <summary>
        /// 第三方用户的token存储
        /// </summary>
        public DbSet<ExternalUserTokenModel> ExternalUserTokens { get; set; }
        /// <summary>
        /// 权限配置
        /// </summary>
        public DbSet<PermissionModel> Permissions { get; set; }
        /// <summary>
        /// 角色权限关联
        /// </summary>
        public DbSet<RolePermissionModel> RolePermissions { get; set; }
        /// <summary>
        /// 角色配置
        /// </summary>
        public DbSet<RoleModel> Roles { get; set; }
        /// <summary>
        /// 角色映射表
        /// </summary>
        public DbSet<RoleMappingModel> RoleMappings { get; set; }
        /// <summary>
        /// :自定义属性候选值
        /// </summary>
        public DbSet<CustomizePropertyAvailableValueModel> CustomizePropertyAvailableValues { get; set; }
        /// <summary>
        /// 自定义属性
        /// </summary>
        public DbSet<CustomizePropertyModel> CustomizeProperties { get; set; }
        /// <summary>
        /// 分组配置
        /// </summary>
        public DbSet<GroupModel> Groups { get; set; }
        /// <summary>
        /// 用户配置
        /// </summary>
        public DbSet<UserModel> Users { get; set; }
        /// <summary>
        /// 用户角色关联
        /// </summary>
        public DbSet<UserRoleModel> UserRoles { get; set; }
        /// <summary>
        /// 用户分组关联
        /// </summary>
        public DbSet<UserGroupModel> UserGroups { get; set; }
        /// <summary>
        /// 用户自定义属性
        /// </summary>
        public DbSet<UserPropertyModel> UserProperties { get; set; }
        /// <summary>
        /// 用户属性映射
        /// </summary>
        public DbSet<UserMappingModel> UserMappings { get; set; }
        /// <summary>
        /// 用户自定义声明
        /// </summary>
        public DbSet<UserClaimModel> UserClaims { get; set; }
        /// <summary>
        /// 用户头像
        /// </summary>
        public DbSet<UserAvatarModel> UserAvatar { get; set; }
        /// <summary>
        /// 登录日志
        /// </summary>
        public DbSet<LoginLogModel> LoginLogs { get; set; }
        /// <summary>
        /// 声明映射
        /// </summary>
        public DbSet<ClaimMappingModel> ClaimMappings { get; set; }

        /// <summary>
        /// 许可证存储表
        /// </summary>
        public DbSet<LicenseStorageModel> LicenseStorageModel { get; set; }
        /// <summary>
        /// 租户
        /// </summary>
        public DbSet<TenantModel> Tenants { get; set; }
        /// <summary>
        /// 租户属性
        /// </summary>
        public DbSet<TenantPropModel> TenantProps { get; set; }
        /// <summary>
        /// 租户属性约束
        /// </summary>
        public DbSet<TenantPropRestrictionModel> TenantPropRestrictions { get; set; }
        /// <summary>
        /// 租户属性值
        /// </summary>
        public DbSet<TenantPropValueModel> TenantPropValues { get; set; }
        /// <summary>
        /// 用户租户关系
        /// </summary>
        public DbSet<UserTenantModel> UserTenants { get; set; }
        /// <summary>
        /// 用户默认租户
        /// </summary>
        public DbSet<UserDefaultTenantModel> UserDefaultTenants { get; set; }
        /// <summary>
        /// 租户设置
        /// </summary>
        public DbSet<TenantSettingModel> TenantSettings { get; set; }

        /// <summary>
        /// 用户重设密码记录
        /// </summary>
        public DbSet<ResetPasswordModel> ResetPasswordHistories { get; set; }
        /// <summary>
        /// Google登录相关
        /// </summary>
        public DbSet<GoogleDataModel> GoogleData { get; set; }
        /// <summary>
        /// 身份服务临时数据
        /// </summary>
        public DbSet<IdentityTempDataModel> IdentityTempData { get; set; }

        /// <summary>
        /// 自定义可视化许可证表
        /// </summary>
        public DbSet<CustomVisualLicenseStorageModel> CustomVisualLicenseModel { get; set; }

        /// <summary>
        /// 第三方用户角色关联
        /// </summary>
        public DbSet<ExternalUserRoleModel> ExternalUserRoles { get; set; }
        /// <summary>
        /// 第三方用户机构关联
        /// </summary>
        public DbSet<ExternalUserOrganizationModel> ExternalUserOrganizations { get; set; }

    }
}
