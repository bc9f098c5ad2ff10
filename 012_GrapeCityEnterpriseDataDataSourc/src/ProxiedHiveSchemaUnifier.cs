/*
 * Answers schema collection requests for Hive. Tables, columns and views go straight to the
 * connection's GetSchema, and unique columns and foreign keys get an empty schema from the base.
 * Any other name raises an unknown-provider error.
 */
using System;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using System.Data.Common;
using System.Data;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.Hive
{
    public sealed class ProxiedHiveSchemaUnifier : SchemaUnifierBase
    {
        public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            // Lower-casing makes matching case-insensitive, so "Tables" and "TABLES" both pass
            // through.
            switch (collectionName.ToLower())
            {
                case "tables":
                case "columns":
                case "views":
                    return connection.GetSchema(collectionName, restrictionValues);
                case "uniquecolumns":
                case "foreignkeys":
                    return CreateEmptySchema(collectionName);
                default:
                    throw new GcException(GcErrorCode.UnknownProvider).AddInfo("CollectionName", collectionName ?? string.Empty);
            }
        }
    }
}
