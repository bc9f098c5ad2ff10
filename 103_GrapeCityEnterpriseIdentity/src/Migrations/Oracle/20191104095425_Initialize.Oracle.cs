/*
 * Part of the Oracle initial migration that puts keys on five link tables. Each Add...Keys helper
 * takes a table builder and gives it a two-column primary key, plus a foreign key to its parent
 * table that cascades on delete. Column and Columns build the column-selector lambdas by name,
 * because the columns type is generic here and its properties cannot be named in code.
 */
namespace GrapeCity.Enterprise.Identity.Migrations.Oracle
{
    using System;
    using System.Linq.Expressions;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;

    public partial class Initialize : Migration
    {
        /// <summary>
        /// The composite key keeps a client from listing the same post-logout URI twice.
        /// </summary>
        private static void AddClientPostLogoutRedirectUriKeys<TColumns>(CreateTableBuilder<TColumns> table)
        {
            table.PrimaryKey("PK_CPRU_cid_plruri", Columns<TColumns>("client_id", "post_logout_redirect_uri"));
            // The arguments after the principal column are schema, on-update action and on-delete
            // action, so deleting a client removes its rows here.
            table.ForeignKey("FK_CPLRU_clt_plruri", Column<TColumns>("client_id"), "clients", "client_id", null, ReferentialAction.NoAction, ReferentialAction.Cascade);
        }

        private static void AddClientRedirectUriKeys<TColumns>(CreateTableBuilder<TColumns> table)
        {
            table.PrimaryKey("PK_CRU_cid_reuri", Columns<TColumns>("client_id", "redirect_uri"));
            table.ForeignKey("FK_CRU_clt_ruri", Column<TColumns>("client_id"), "clients", "client_id", null, ReferentialAction.NoAction, ReferentialAction.Cascade);
        }

        private static void AddClientScopeKeys<TColumns>(CreateTableBuilder<TColumns> table)
        {
            table.PrimaryKey("PK_CS_cid_scope", Columns<TColumns>("client_id", "scope"));
            table.ForeignKey("FK_CS_clt_as", Column<TColumns>("client_id"), "clients", "client_id", null, ReferentialAction.NoAction, ReferentialAction.Cascade);
        }

        private static void AddCustomizePropertyValueKeys<TColumns>(CreateTableBuilder<TColumns> table)
        {
            table.PrimaryKey("PK_CPAV_cpid_value", Columns<TColumns>("customize_property_id", "value"));
            table.ForeignKey("FK_CPAV_cp_av", Column<TColumns>("customize_property_id"), "customize_properties", "id", null, ReferentialAction.NoAction, ReferentialAction.Cascade);
        }

        private static void AddExternalUserAttributeKeys<TColumns>(CreateTableBuilder<TColumns> table)
        {
            table.PrimaryKey("PK_EUA_euid_name", Columns<TColumns>("external_user_id", "name"));
            table.ForeignKey("FK_EUA_eu_ea", Column<TColumns>("external_user_id"), "external_users", "id", null, ReferentialAction.NoAction, ReferentialAction.Cascade);
        }

        /// <summary>
        /// Builds x =&gt; x.name at run time. If name is not a property of TColumns,
        /// Expression.Property throws.
        /// </summary>
        private static Expression<Func<TColumns, object>> Column<TColumns>(string name)
        {
            var x = Expression.Parameter(typeof(TColumns), "x");
            return Expression.Lambda<Func<TColumns, object>>(Expression.Property(x, name), x);
        }

        /// <summary>
        /// Builds x =&gt; new Tuple&lt;T1, T2&gt;(x.first, x.second). For example, ("client_id",
        /// "scope") becomes a pair, and EF Core reads it as a two-column key in that order.
        /// </summary>
        private static Expression<Func<TColumns, object>> Columns<TColumns>(string first, string second)
        {
            var x = Expression.Parameter(typeof(TColumns), "x");
            var firstColumn = Expression.Property(x, first);
            var secondColumn = Expression.Property(x, second);
            // The tuple's type arguments come from the actual property types, so the constructor
            // lookup matches them exactly.
            var keyType = typeof(Tuple<,>).MakeGenericType(firstColumn.Type, secondColumn.Type);
            var key = Expression.New(keyType.GetConstructor(new[] { firstColumn.Type, secondColumn.Type }), firstColumn, secondColumn);
            return Expression.Lambda<Func<TColumns, object>>(key, x);
        }
    }
}
