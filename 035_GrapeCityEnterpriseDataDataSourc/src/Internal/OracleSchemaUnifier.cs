/*
 * Converts Oracle schema metadata into the unified schema tables that SchemaUnifierBase defines.
 * UnifySchema picks a branch by the lower-cased collection name and gets raw rows in one of two
 * ways: the provider's GetSchema (tables, columns, views, procedures, procedure parameters) or the
 * SQL held in the string constants (foreign keys, unique columns). SchemaTableMapping then copies
 * and converts the chosen source columns into the empty target table. An optional table-name
 * filter comes from slot 2 of the restriction array. Unknown collection names raise an
 * IllegalArgument error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.DataType;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataSource.Oracle.Internal
{
	/// <summary>
	/// Oracle implementation of the schema unifier; it keeps no per-instance state, so each call
	/// queries the connection afresh.
	/// </summary>
	internal class OracleSchemaUnifier : SchemaUnifierBase
	{
		/// <summary>
		/// Foreign-key query used unless the server reports major version 11 or lower. It reads the
		/// dictionary base tables directly and pairs each constraint column with the referenced
		/// column at the same position (POS#). COALESCE prefers the ATTRCOL$ attribute name over
		/// the plain column name. Both sides are limited to the session's schema. The text ends
		/// inside the WHERE clause so GetForeignKeys can append "AND OBJ.NAME = :tableName".
		/// </summary>
		private const string _listForeignKeys = @"
SELECT
	sys_context('userenv','current_schema') as OWNER,
    OBJ.NAME AS TABLE_NAME,
    COALESCE(ACOL.NAME, COL.NAME) AS COLUMN_NAME,
    ROBJ.NAME AS REF_TABLE_NAME,
    COALESCE(RACOL.NAME, RCOL.NAME) AS REF_COLUMN_NAME
FROM SYS.CON$ CONST
INNER JOIN SYS.CDEF$ CDEF ON CDEF.CON# = CONST.CON#
INNER JOIN SYS.CCOL$ CCOL ON CCOL.CON# = CONST.CON#
INNER JOIN SYS.COL$ COL  ON (CCOL.OBJ# = COL.OBJ#) AND (CCOL.INTCOL# = COL.INTCOL#)
INNER JOIN SYS.OBJ$ OBJ ON CCOL.OBJ# = OBJ.OBJ#
LEFT JOIN SYS.ATTRCOL$ ACOL ON (CCOL.OBJ# = ACOL.OBJ#) AND (CCOL.INTCOL# = ACOL.INTCOL#)

INNER JOIN SYS.CON$ RCONST ON RCONST.CON# = CDEF.RCON#
INNER JOIN SYS.CCOL$ RCCOL ON (RCCOL.CON# = RCONST.CON#) AND (RCCOL.POS# = CCOL.POS#)
INNER JOIN SYS.COL$ RCOL  ON (RCCOL.OBJ# = RCOL.OBJ#) AND (RCCOL.INTCOL# = RCOL.INTCOL#)
INNER JOIN SYS.OBJ$ ROBJ ON RCCOL.OBJ# = ROBJ.OBJ#
LEFT JOIN SYS.ATTRCOL$ RACOL  ON (RCCOL.OBJ# = RACOL.OBJ#) AND (RCCOL.INTCOL# = RACOL.INTCOL#)

WHERE CONST.OWNER# = userenv('SCHEMAID')
  AND RCONST.OWNER# = userenv('SCHEMAID')
  AND CDEF.TYPE# = 4
";

		/// <summary>
		/// Query for servers reporting major version 11 or lower. It joins constraint columns by
		/// name and position only and restricts to referenced keys in the same owner.
		/// </summary>
		private const string _listForeignKeysForLessEqualThan11 = @"
SELECT
 sys_context('userenv','current_schema') as OWNER,
 b.TABLE_NAME ,
 b.COLUMN_NAME,
 c.TABLE_NAME  AS REF_TABLE_NAME,
 c.COLUMN_NAME AS REF_COLUMN_NAME
 FROM all_constraints a
JOIN all_cons_columns b ON a.CONSTRAINT_NAME =b.CONSTRAINT_NAME
JOIN all_cons_columns c ON a.R_CONSTRAINT_NAME =c.CONSTRAINT_NAME AND b.POSITION =c.POSITION
WHERE a.OWNER= sys_context('userenv','current_schema') AND a.owner=a.R_OWNER
";

		/// <summary>
		/// Collects columns that are alone unique: columns of unique indexes are unioned with
		/// columns of unique or primary-key constraints, and validkeys keeps only names covering
		/// exactly one column. A two-column primary key produces two unioned rows, so COUNT is 2
		/// and both rows are dropped. Because UNION removes identical rows, an index and a
		/// constraint sharing a name and column count once. The query has no WHERE, so
		/// GetUniqueColumns appends one.
		/// </summary>
		private const string _listUniqueColumns = @"
WITH
unioned AS (
    SELECT i.TABLE_OWNER, i.TABLE_NAME, c.COLUMN_NAME, i.INDEX_NAME as INDEX_CONSTRAINT_NAME
    FROM USER_INDEXES i
    JOIN USER_IND_COLUMNS c
        ON i.UNIQUENESS = 'UNIQUE'
            AND i.INDEX_NAME = c.INDEX_NAME
    UNION
    SELECT cc.OWNER, cc.TABLE_NAME, cc.COLUMN_NAME, cc.CONSTRAINT_NAME
    FROM USER_CONSTRAINTS con
    JOIN USER_CONS_COLUMNS cc
        ON con.CONSTRAINT_TYPE in ('U','P')
            AND con.CONSTRAINT_NAME = cc.CONSTRAINT_NAME
),
validkeys AS (
    SELECT INDEX_CONSTRAINT_NAME
    FROM unioned
    GROUP BY INDEX_CONSTRAINT_NAME
    HAVING COUNT(COLUMN_NAME)=1
)
SELECT unioned.TABLE_OWNER, unioned.TABLE_NAME, unioned.COLUMN_NAME
FROM unioned
JOIN validkeys
    ON unioned.INDEX_CONSTRAINT_NAME = validkeys.INDEX_CONSTRAINT_NAME";

		/// <summary>
		/// Returns the table from CreateEmptySchema for collectionName, filled by
		/// SchemaTableMapping with rows converted from the branch's raw collection.
		/// restrictionValues only supplies the table name in slot 2.
		/// </summary>
		public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues)
		{
			DataTable emptySchema = SchemaUnifierBase.CreateEmptySchema(collectionName);
			// Lower-casing makes the match case-insensitive, e.g. "ForeignKeys" selects the
			// "foreignkeys" branch.
			string text = collectionName.ToLower();
			switch (text)
			{
				case "tables":
				{
					DataTable collection = GetCollection(connection, "tables", restrictionValues);
					List<SchemaUnifierBase.SchemaMapping> mappings = new List<SchemaUnifierBase.SchemaMapping>
					{
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "OWNER",
							TargetColumn = "TableSchema",
							ValueMapping = (object o) => o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "TABLE_NAME",
							TargetColumn = "TableName",
							ValueMapping = (object o) => o
						}
					};
					// Only rows whose TYPE equals "USER", ignoring case, are copied into the
					// result.
					SchemaUnifierBase.SchemaMappingWhereClause where = new SchemaUnifierBase.SchemaMappingWhereClause
					{
						OriginColumn = "TYPE",
						Predicate = (object o) => StringComparer.InvariantCultureIgnoreCase.Equals(o, "USER")
					};
					SchemaUnifierBase.SchemaTableMapping(collection, emptySchema, mappings, where);
					break;
				}
				case "columns":
				{
					DataTable collection = GetCollection(connection, "columns", restrictionValues);
					// DataType becomes a CLR type through FindMappingForShemaType, or null for
					// unknown names. NotNull is true when NULLABLE is "N" or parses as bool false:
					// "N" gives true, "Y" gives false, "False" gives true. IsContainTimeZone is
					// set to false for every column.
					List<SchemaUnifierBase.SchemaMapping> mappings2 = new List<SchemaUnifierBase.SchemaMapping>
					{
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "COLUMN_NAME",
							TargetColumn = "ColumnName",
							ValueMapping = (object o) => o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "DATATYPE",
							TargetColumn = "DataType",
							ValueMapping = (object o) => OracleDataTypeMappings.FindMappingForShemaType(o as string)?.ClrType
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "OWNER",
							TargetColumn = "TableSchema",
							ValueMapping = (object o) => o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "TABLE_NAME",
							TargetColumn = "TableName",
							ValueMapping = (object o) => o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "NULLABLE",
							TargetColumn = "NotNull",
							ValueMapping = (object o) => o is string nullable && (nullable.Equals("N", StringComparison.OrdinalIgnoreCase) || (bool.TryParse(nullable, out var value) && !value))
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "DATATYPE",
							TargetColumn = "IsContainTimeZone",
							ValueMapping = (object o) => false
						}
					};
					SchemaUnifierBase.SchemaTableMapping(collection, emptySchema, mappings2);
					break;
				}
				case "views":
				{
					DataTable collection = GetCollection(connection, "views", restrictionValues);
					List<SchemaUnifierBase.SchemaMapping> mappings3 = new List<SchemaUnifierBase.SchemaMapping>
					{
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "OWNER",
							TargetColumn = "TableSchema",
							ValueMapping = (object o) => o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "VIEW_NAME",
							TargetColumn = "TableName",
							ValueMapping = (object o) => o
						}
					};
					SchemaUnifierBase.SchemaTableMapping(collection, emptySchema, mappings3);
					break;
				}
				case "procedures":
				{
					DataTable collection = GetCollection(connection, "procedures", restrictionValues);
					List<SchemaUnifierBase.SchemaMapping> mappings4 = new List<SchemaUnifierBase.SchemaMapping>
					{
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "OWNER",
							TargetColumn = "ProcedureSchema",
							ValueMapping = (object o) => o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "OBJECT_NAME",
							TargetColumn = "ProcedureName",
							ValueMapping = (object o) => o
						}
					};
					SchemaUnifierBase.SchemaTableMapping(collection, emptySchema, mappings4);
					break;
				}
				// The unified name contains a space, while the provider collection requested below
				// is "procedureparameters".
				case "procedure parameters":
				{
					DataTable collection = GetCollection(connection, "procedureparameters", restrictionValues);
					// A POSITION of "0" maps to null and "3" maps to 3. An ARGUMENT_NAME of DBNull
					// becomes "" because its ToString is empty. DATA_TYPE "REF CURSOR" (exact
					// case) maps to CursorParameter; anything else goes through FindMapping.
					// TypeSupplement is "Date" only for the date type, ignoring case, and DBNull
					// otherwise.
					List<SchemaUnifierBase.SchemaMapping> mappings5 = new List<SchemaUnifierBase.SchemaMapping>
					{
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "OBJECT_NAME",
							TargetColumn = "ProcedureName",
							ValueMapping = (object o) => o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "POSITION",
							TargetColumn = "ParameterPosition",
							ValueMapping = (object o) => (int.Parse(o.ToString()) == 0) ? null : new int?(int.Parse(o.ToString()))
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "IN_OUT",
							TargetColumn = "ParameterMode",
							ValueMapping = (object o) => o.ToString()
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "ARGUMENT_NAME",
							TargetColumn = "ParameterName",
							ValueMapping = (object o) => StringComparer.InvariantCultureIgnoreCase.Equals("", o.ToString()) ? "" : o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "DATA_TYPE",
							TargetColumn = "ParameterType",
							ValueMapping = (object o) => ((string)o == "REF CURSOR") ? typeof(CursorParameter) : OracleDataTypeMappings.FindMapping(o as string)?.ClrType
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "DATA_TYPE",
							TargetColumn = "TypeSupplement",
							ValueMapping = (object o) => StringComparer.InvariantCultureIgnoreCase.Equals("date", o) ? "Date" : DBNull.Value
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "OWNER",
							TargetColumn = "SchemaName",
							ValueMapping = (object o) => o
						}
					};
					SchemaUnifierBase.SchemaTableMapping(collection, emptySchema, mappings5);
					break;
				}
				case "foreignkeys":
				{
					DataTable collection = GetForeignKeys(connection, restrictionValues);
					// OWNER fills both Schema and ReferencedSchema; both queries restrict the
					// referenced side to the current schema, so the two always match.
					List<SchemaUnifierBase.SchemaMapping> mappings6 = new List<SchemaUnifierBase.SchemaMapping>
					{
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "OWNER",
							TargetColumn = "Schema",
							ValueMapping = (object o) => o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "TABLE_NAME",
							TargetColumn = "Table",
							ValueMapping = (object o) => o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "COLUMN_NAME",
							TargetColumn = "Column",
							ValueMapping = (object o) => o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "OWNER",
							TargetColumn = "ReferencedSchema",
							ValueMapping = (object o) => o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "REF_TABLE_NAME",
							TargetColumn = "ReferencedTable",
							ValueMapping = (object o) => o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "REF_COLUMN_NAME",
							TargetColumn = "ReferencedColumn",
							ValueMapping = (object o) => o
						}
					};
					SchemaUnifierBase.SchemaTableMapping(collection, emptySchema, mappings6);
					break;
				}
				case "uniquecolumns":
				{
					// Raw rows come from the _listUniqueColumns query; only owner, table and
					// column are mapped.
					DataTable collection = GetUniqueColumns(connection, restrictionValues);
					List<SchemaUnifierBase.SchemaMapping> mappings7 = new List<SchemaUnifierBase.SchemaMapping>
					{
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "TABLE_OWNER",
							TargetColumn = "Schema",
							ValueMapping = (object o) => o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "TABLE_NAME",
							TargetColumn = "Table",
							ValueMapping = (object o) => o
						},
						new SchemaUnifierBase.SchemaMapping
						{
							OriginColumn = "COLUMN_NAME",
							TargetColumn = "Column",
							ValueMapping = (object o) => o
						}
					};
					SchemaUnifierBase.SchemaTableMapping(collection, emptySchema, mappings7);
					break;
				}
				default:
					// A null collection name is reported as an empty string in the error info.
					throw new GcException(GcErrorCode.IllegalArgument).AddInfo("CollectionName", collectionName ?? string.Empty);
			}
			return emptySchema;
		}

		/// <summary>
		/// Queries GetSchema with two restrictions: the session user from GetDefaultSchema, and the
		/// table name from slot 2 when any restriction is non-empty, otherwise null. For example,
		/// {null, null, "EMP"} becomes {user, "EMP"}, and {"", ""} becomes {user, null}. Every
		/// GetSchema-based collection receives this same two-element shape.
		/// </summary>
		private DataTable GetCollection(DbConnection connection, string collectionName, string[] restrictionValues)
		{
			connection.CreateCommand();
			string schema = GetDefaultSchema(connection);
			DataTable dataTable = new DataTable(collectionName)
			{
				TableName = collectionName
			};
			string[] restrictions = (restrictionValues != null && !restrictionValues.All((string r) => string.IsNullOrEmpty(r))) ? new string[2]
			{
				schema,
				restrictionValues[2]
			} : new string[2]
			{
				schema,
				null
			};
			return connection.GetSchema(collectionName, restrictions);
		}

		/// <summary>
		/// Returns the session user name from "select user from dual"; the "as string" cast yields
		/// null for a non-string result.
		/// </summary>
		private string GetDefaultSchema(DbConnection connection)
		{
			using DbCommand dbCommand = connection.CreateCommand();
			dbCommand.CommandText = "select user from dual";
			return dbCommand.ExecuteScalar() as string;
		}

		private static DataTable GetForeignKeys(DbConnection connection, string[] restrictions)
		{
			bool num = int.TryParse(connection.ServerVersion?.Split('.').FirstOrDefault() ?? "12", out var result) && result <= 11;
			string text = (num ? _listForeignKeysForLessEqualThan11 : _listForeignKeys);
			// Any non-empty restriction array is read at index 2 for the table name.
			string tableName = (restrictions == null || !restrictions.Any()) ? null : restrictions[2];
			// The appended condition must use the alias of whichever query was chosen (b for the
			// version-11 query, OBJ otherwise). It extends the existing WHERE with AND. An empty
			// table name leaves the query unfiltered.
			string commandText = (string.IsNullOrEmpty(tableName) ? text : new StringBuilder(text).Append(num ? "AND b.TABLE_NAME = :tableName" : "AND OBJ.NAME = :tableName")
				.ToString());
			using DbCommand dbCommand = connection.CreateCommand();
			dbCommand.CommandText = commandText;
			// The parameter is bound only when the :tableName placeholder was appended, so these
			// two conditions must stay in step.
			if (!string.IsNullOrEmpty(tableName))
			{
				DbParameter parameter = dbCommand.CreateParameter();
				parameter.ParameterName = "tableName";
				parameter.Value = tableName;
				dbCommand.Parameters.Add(parameter);
			}
			using DbDataReader reader = dbCommand.ExecuteReader();
			DataTable dataTable = new DataTable();
			// Load takes its column names from the SQL aliases (OWNER, TABLE_NAME, REF_TABLE_NAME
			// and so on), which are exactly the OriginColumn names the foreign-key mappings read.
			dataTable.Load(reader);
			return dataTable;
		}

		private static DataTable GetUniqueColumns(DbConnection connection, string[] restrictions)
		{
			// The table name is read from slot 2 in the same way as in GetForeignKeys.
			string tableName = (restrictions == null || !restrictions.Any()) ? null : restrictions[2];
			// The filter is added as a new WHERE after the final join and tests
			// unioned.TABLE_NAME. Since validkeys is computed before it, single-column detection
			// is unaffected by the filter.
			string commandText = (string.IsNullOrEmpty(tableName) ? _listUniqueColumns : new StringBuilder(_listUniqueColumns).Append(" WHERE unioned.TABLE_NAME = :tableName")
				.ToString());
			using DbCommand dbCommand = connection.CreateCommand();
			dbCommand.CommandText = commandText;
			// As for foreign keys, the parameter is bound only when the placeholder exists in the
			// command text.
			if (!string.IsNullOrEmpty(tableName))
			{
				DbParameter parameter = dbCommand.CreateParameter();
				parameter.ParameterName = "tableName";
				parameter.Value = tableName;
				dbCommand.Parameters.Add(parameter);
			}
			using DbDataReader reader = dbCommand.ExecuteReader();
			DataTable dataTable = new DataTable();
			// The resulting columns are TABLE_OWNER, TABLE_NAME and COLUMN_NAME, matching the
			// unique-column mappings.
			dataTable.Load(reader);
			return dataTable;
		}
	}
}
