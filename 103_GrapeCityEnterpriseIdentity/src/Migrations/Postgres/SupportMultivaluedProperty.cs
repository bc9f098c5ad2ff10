/*
 * Migrates the Postgres schema so that one user or tenant can hold several values for the same
 * property. Up swaps the composite (owner, property) primary keys on user_properties and
 * tenant_prop_values for a generated text id key, keeps those pairs as non-unique indexes, and
 * adds multivalued flags to tenant_props and customize_properties. Down reverses each step but
 * first deletes every row from both value tables.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.Postgres
{
    public partial class SupportMultivaluedProperty : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old keys and indexes are dropped first so that IX_UP_uid_pid and IX_TPV_tid_tpid
            // are free to be re-created below as plain, non-unique indexes.
            migrationBuilder.Sql(@"ALTER TABLE user_properties DROP CONSTRAINT ""PK_UP_uid_pid"";");
            migrationBuilder.Sql(@"DROP INDEX ""IX_UP_uid_pid""");
            migrationBuilder.Sql(@"ALTER TABLE tenant_prop_values DROP CONSTRAINT ""PK_TPV_tid_tpid"";");
            migrationBuilder.Sql(@"DROP INDEX ""IX_TPV_tid_tpid""");
            // Down renames these two indexes back to their longer names.
            migrationBuilder.Sql(@"ALTER INDEX ""IX_user_properties_property_id"" RENAME TO ""IX_UP_pid"";");
            migrationBuilder.Sql(@"ALTER INDEX ""IX_tenant_prop_values_tenant_prop_id"" RENAME TO ""IX_TPV_tpid"";");
            // The id column is added as nullable, filled, and only then made NOT NULL, because
            // existing rows have no value to satisfy the constraint at creation.
            migrationBuilder.Sql(@"ALTER TABLE user_properties ADD COLUMN id text;");
            // Each existing row gets md5 of a random number as text, a 32-character hex string,
            // and the primary key added later requires these values to be distinct.
            migrationBuilder.Sql(@"UPDATE user_properties SET id=md5(random()::text) WHERE id IS NULL;");
            migrationBuilder.Sql(@"ALTER TABLE user_properties ALTER COLUMN id SET NOT NULL;");
            // DEFAULT false gives existing rows a value, so NOT NULL holds at once and every
            // current property starts out single-valued.
            migrationBuilder.Sql(@"ALTER TABLE tenant_props ADD COLUMN multivalued boolean NOT NULL DEFAULT false;");
            migrationBuilder.Sql(@"ALTER TABLE tenant_prop_values ADD COLUMN id text;");
            migrationBuilder.Sql(@"UPDATE tenant_prop_values SET id=md5(random()::text) WHERE id IS NULL;");
            migrationBuilder.Sql(@"ALTER TABLE tenant_prop_values ALTER COLUMN id SET NOT NULL;");
            migrationBuilder.Sql(@"ALTER TABLE customize_properties ADD COLUMN multivalued boolean NOT NULL DEFAULT false;");
            // The new primary keys can only be added after every row has an id.
            migrationBuilder.Sql(@"ALTER TABLE user_properties ADD CONSTRAINT ""PK_user_properties"" PRIMARY KEY(id);");
            migrationBuilder.Sql(@"ALTER TABLE tenant_prop_values ADD CONSTRAINT ""PK_tenant_prop_values"" PRIMARY KEY(id);");
            // This index covers the same columns as the old primary key but is not unique, so a
            // user may now have several rows for one property.
            migrationBuilder.Sql(@"CREATE INDEX ""IX_UP_uid_pid"" ON user_properties USING btree(user_id, property_id);");
            migrationBuilder.Sql(@"CREATE INDEX ""IX_TPV_tid"" ON tenant_prop_values USING btree(tenant_id);");
            migrationBuilder.Sql(@"CREATE INDEX ""IX_TPV_tid_tpid"" ON tenant_prop_values USING btree(tenant_id, tenant_prop_id);");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql(@"DROP INDEX ""IX_TPV_tid_tpid"";");
            migrationBuilder.Sql(@"DROP INDEX ""IX_TPV_tid"";");
            migrationBuilder.Sql(@"DROP INDEX ""IX_UP_uid_pid"";");
            migrationBuilder.Sql(@"ALTER TABLE tenant_prop_values DROP CONSTRAINT ""PK_tenant_prop_values"";");
            migrationBuilder.Sql(@"ALTER TABLE user_properties DROP CONSTRAINT ""PK_user_properties"";");
            migrationBuilder.Sql(@"ALTER TABLE customize_properties DROP COLUMN multivalued;");
            // With the rows gone, dropping id and restoring the composite key below cannot fail on
            // duplicate pairs, but every stored value is lost.
            migrationBuilder.Sql(@"DELETE FROM tenant_prop_values;");
            migrationBuilder.Sql(@"ALTER TABLE tenant_prop_values DROP COLUMN id;");
            migrationBuilder.Sql(@"ALTER TABLE tenant_props DROP COLUMN multivalued;");
            migrationBuilder.Sql(@"DELETE FROM user_properties");
            migrationBuilder.Sql(@"ALTER TABLE user_properties DROP COLUMN id;");
            migrationBuilder.Sql(@"ALTER INDEX ""IX_UP_pid"" RENAME TO ""IX_user_properties_property_id"";");
            migrationBuilder.Sql(@"ALTER INDEX ""IX_TPV_tpid"" RENAME TO ""IX_tenant_prop_values_tenant_prop_id"";");
            // The old index and primary key are re-created in the reverse of the order Up dropped
            // them.
            migrationBuilder.Sql(@"CREATE INDEX ""IX_TPV_tid_tpid"" ON tenant_prop_values USING btree(tenant_id, tenant_prop_id);");
            migrationBuilder.Sql(@"ALTER TABLE tenant_prop_values ADD CONSTRAINT ""PK_TPV_tid_tpid"" PRIMARY KEY(tenant_id, tenant_prop_id);");
            migrationBuilder.Sql(@"CREATE INDEX ""IX_UP_uid_pid"" ON user_properties USING btree(user_id, property_id);");
            migrationBuilder.Sql(@"ALTER TABLE user_properties ADD CONSTRAINT ""PK_UP_uid_pid"" PRIMARY KEY(user_id, property_id);");
        }
    }
}
