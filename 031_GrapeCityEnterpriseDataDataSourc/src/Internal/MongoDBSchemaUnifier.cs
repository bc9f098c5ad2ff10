/*
 * Builds a provider-independent schema table for MongoDB from the connection's own GetSchema
 * results. UnifySchema starts from the base class's empty table for the requested collection and
 * reduces the restriction array to a table-name restriction. It then fetches the provider's schema
 * through GetCollection and hands it to SchemaTableMapping with a list of column mappings. Tables,
 * columns and subcolumns are filled this way; views, foreign keys and unique columns come back
 * empty, and any other collection name raises a GcException.
 */
namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
  using System.Collections.Generic;
  using System.Data;
  using System.Data.Common;
  using System.Linq;
  using GrapeCity.Data.DataSource.Common.Abstraction;
  using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
  using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
  using Newtonsoft.Json;

  /// <summary>
  /// MongoDB的统一元数据实现类
  /// </summary>
  internal class MongoDBSchemaUnifier : SchemaUnifierBase
  {
    /// <summary>
    /// 用统一的模式构建元数据信息，使不同数据库呈现的结果集一致；
    /// </summary>
    /// <param name="connection">DbConnection</param>
    /// <param name="collectionName">SchemaTableName</param>
    /// <param name="restrictionValues">The restriction value of schema</param>
    /// <returns>元数据集</returns>
    public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues)
    {
      DataTable schemaTable = CreateEmptySchema(collectionName);

      // This is null when no restrictions were given, so GetSchema then receives a null
      // restriction array.
      var restrictedTableNames = this.ConvertToRestrictedTableNames(restrictionValues);

      // Matching ignores case, so "Columns" and "COLUMNS" both reach the columns case.
      switch (collectionName.ToLower())
      {
        case "tables":
          {
            // MongoDB 的 GetSchema 的返回结果符合要求
            DataTable dt = GetCollection(connection, restrictedTableNames, collectionName);
            var schemaMappings = new List<SchemaMapping>
            {
              new SchemaMapping { OriginColumn = "TableName",  TargetColumn = "TableName", ValueMapping = (object o) => o },
            };
            SchemaTableMapping(dt, schemaTable, schemaMappings);
            break;
          }

        case "columns":
          {
            // MongoDB 的 GetSchema 的返回结果符合要求
            DataTable dt = GetCollection(connection, restrictedTableNames, collectionName);
            // Every mapping passes its value through unchanged except IsContainTimeZone, which
            // reads DataType but always writes false.
            var schemaMappings = new List<SchemaMapping>
            {
              new SchemaMapping { OriginColumn = "ColumnName", TargetColumn = "ColumnName", ValueMapping = (object o) => o },
              new SchemaMapping { OriginColumn = "DataType", TargetColumn = "DataType", ValueMapping = (object o) => o },
              new SchemaMapping { OriginColumn = "TableName", TargetColumn = "TableName", ValueMapping = (object o) => o },
              new SchemaMapping { OriginColumn = "Path", TargetColumn = "Path", ValueMapping = (object o) => o },
              new SchemaMapping { OriginColumn = "IsSubTable", TargetColumn = "IsSubTable", ValueMapping = (object o) => o },
              new SchemaMapping { OriginColumn = "DataType", TargetColumn = "IsContainTimeZone", ValueMapping = (object o) => false }, // 不支持时区
            };
            SchemaTableMapping(dt, schemaTable, schemaMappings);
            break;
          }

        case "subcolumns":
          {
            // Here the table-name slot holds a JSON string array rather than a single name, e.g.
            // "[\"a\",\"b\"]" becomes {"a","b"}, and that whole array is the restriction. Without
            // restriction values, restrictedTableNames is null and indexing it throws.
            var restrictionValue = JsonConvert.DeserializeObject<string[]>(restrictedTableNames[0]);

            DataTable dt = GetCollection(connection, restrictionValue, collectionName); // MongoDB 的 GetSchema 的返回结果符合要求
            // Unlike the columns case, IsSubTable and IsContainTimeZone are not mapped here.
            var schemaMappings = new List<SchemaMapping>
            {
              new SchemaMapping { OriginColumn = "ColumnName", TargetColumn = "ColumnName", ValueMapping = (object o) => o },
              new SchemaMapping { OriginColumn = "DataType", TargetColumn = "DataType", ValueMapping = (object o) => o },
              new SchemaMapping { OriginColumn = "TableName", TargetColumn = "TableName", ValueMapping = (object o) => o },
              new SchemaMapping { OriginColumn = "Path", TargetColumn = "Path", ValueMapping = (object o) => o },
            };
            SchemaTableMapping(dt, schemaTable, schemaMappings);
            break;
          }

        // These collections return the empty table from CreateEmptySchema without querying the
        // connection.
        case "views":
        case "foreignkeys":
        case "uniquecolumns":
          break;

        default:
          throw new GcException(GcErrorCode.SchemaNotSupport).AddInfo("CollectionName", collectionName ?? string.Empty);
      }

      return schemaTable;
    }

    /// <summary>
    /// Keeps only the third restriction value, e.g. {null, null, "orders"} becomes {"orders"}. Null
    /// or empty input yields null, and a non-empty array must have at least three elements.
    /// </summary>
    private string[] ConvertToRestrictedTableNames(string[] restrictedValues)
    {
      if (restrictedValues != null && restrictedValues.Any())
      {
        // string[3] { NULL,  NULL,  tableName }
        return new[] { restrictedValues[2] };
      }
      else
      {
        return null;
      }
    }
    /// <summary>
    /// Passes the collection name through unchanged, so the provider receives the caller's original
    /// casing, not the lowered form used in the switch.
    /// </summary>
    private DataTable GetCollection(DbConnection connection, string[] restrictedTableNames, string collectionName)
    {
      return connection.GetSchema(collectionName, restrictedTableNames);
    }
  }
}
