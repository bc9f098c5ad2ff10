/*
 * Converts Postgres schema collections into the unified schema tables built by the base class.
 * UnifySchema creates an empty target for the requested collection. It then fetches raw rows,
 * either from the connection's GetSchema or from its own catalog queries, and copies them column
 * by column through SchemaMapping lambdas, optionally filtered by a where clause. The column path
 * also resolves user-defined types through UDTHelper, rewrites multi-bit "bit" types, and merges
 * column descriptions from a second query. Restriction values always reach SQL as command
 * parameters created by AddParameter, never as literal text.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.DataType;
using System;
using System.Globalization;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using Npgsql;

namespace GrapeCity.Enterprise.Data.DataSource.Postgres.Internal
{
	/// <summary>
	/// Every collection follows one pattern: raw rows go in, a list of origin-to-target column
	/// mappings is applied, and rows land in the table returned by CreateEmptySchema.
	/// </summary>
	internal class PostgresSchemaUnifier:SchemaUnifierBase
	{
		// 系统的schema集合，不需要包含数据到界面中
		private static List<String> _systemSchema = new List<String> {
			"pg_internal",
		};

		/// <summary>
		/// Passes any value that is none of the listed schema names; Object.Equals makes the match
		/// exact and case-sensitive, so "PG_CATALOG" or DBNull would pass.
		/// </summary>
		private static Predicate<object> NoSystemViewSchema = new Predicate<object>(o => !Object.Equals(o, "pg_catalog")
																&& !Object.Equals(o, "information_schema")
																&& !Object.Equals(o, "timescaledb_information")
																&& !Object.Equals(o, "_timescaledb_cache")
																&& !Object.Equals(o,"_timescaledb_catalog")
																&& !Object.Equals(o,"_timescaledb_config")
																&& !Object.Equals(o,"_timescaledb_internal"));

        /// <summary>
        /// Returns the target table filled for the collection; an unrecognised name does not return
        /// an empty table but throws.
        /// </summary>
        public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            DataTable schema = CreateEmptySchema(collectionName);

            // Matching is case-insensitive, so "Tables" and "tables" take the same branch.
            switch (collectionName.ToLower())
            {
                case "tables":
                    {
                        DataTable rawSchema = GetCollection(connection, "tables", restrictionValues);
                        // 设置转换的方法
                        List<SchemaMapping> mappings = new List<SchemaMapping>
                        {
                            new SchemaMapping{
                                OriginColumn="table_schema",
                                TargetColumn="TableSchema",
                                ValueMapping=(o) => _systemSchema.Contains((o as String).ToLower()) ? null : o,
                            },
                            new SchemaMapping{
                                OriginColumn="table_name",
                                TargetColumn="TableName",
                                ValueMapping=(o) => o,
                            }
                        };
                        // Rows whose table_schema fails NoSystemViewSchema are excluded before
                        // mapping.
                        SchemaTableMapping(rawSchema, schema, mappings, new SchemaMappingWhereClause { OriginColumn = "table_schema", Predicate = NoSystemViewSchema });
                    }
                    break;
                case "columns":
                    GetColumns(connection, restrictionValues, schema);
                    break;
                case "views":
		            {
		                DataTable rawSchema = GetCollection(connection,"views",restrictionValues);
                        List<SchemaMapping> mapping = new List<SchemaMapping>
                        {
                            new SchemaMapping
                            {
                                OriginColumn = "table_schema",
                                TargetColumn = "TableSchema",
                                ValueMapping=(o)=> o
                            },
                            new SchemaMapping
                            {
                                OriginColumn = "table_name",
                                TargetColumn = "TableName",
                                ValueMapping=(o)=> o
                            }
                        };
                        // Views get the same schema filter as tables but no _systemSchema mapping.
                        SchemaTableMapping(rawSchema,schema,mapping,new SchemaMappingWhereClause{OriginColumn="table_schema",Predicate=(s=> NoSystemViewSchema(s))});
		            }
                    break;
                case "procedures":
                    {
                        // The query deliberately ends in a WHERE clause, so GetQueryCommandText
                        // can append further conditions starting with " AND".
                        string proceduresSql = @"select proc.specific_schema as procedure_schema,
							proc.routine_name as procedure_name,
							proc.external_language
						from information_schema.routines proc
						where proc.routine_schema not in ('pg_catalog', 'information_schema')
						and proc.routine_type = 'PROCEDURE'";
                        DbCommand command = connection.CreateCommand();
                        // Restriction values become parameterised LIKE conditions on the procedure
                        // columns.
                        command.CommandText = GetQueryCommandText(command, proceduresSql, restrictionValues);
                        DataTable rawSchema = GetTable(command.ExecuteReader());
                        // 设置转换的方法
                        List<SchemaMapping> mappings = new List<SchemaMapping>
                        {
                            new SchemaMapping{
                                OriginColumn="procedure_schema",
                                TargetColumn="ProcedureSchema",
                                ValueMapping=(o) => o,
                            },
                            new SchemaMapping{
                                OriginColumn="procedure_name",
                                TargetColumn="ProcedureName",
                                ValueMapping=(o) => o,
                            }
                        };
                        SchemaTableMapping(rawSchema, schema, mappings);
                    }

                    break;
                case "procedure parameters":
                    {
						// The left join keeps a procedure without parameters as one row whose
						// parameter columns are null.
						string proceduresparameters = @"select proc.specific_schema as 
							procedure_schema,
							proc.specific_name,
							proc.routine_name as procedure_name,
							proc.external_language,
							args.parameter_name,
							args.parameter_mode,
							args.data_type,
							ordinal_position
					from information_schema.routines proc
					left join information_schema.parameters args
							on proc.specific_schema = args.specific_schema
							and proc.specific_name = args.specific_name
					where proc.routine_schema not in ('pg_catalog', 'information_schema')
						and proc.routine_type = 'PROCEDURE'";
		                DbCommand command = connection.CreateCommand();
						command.CommandText = GetQueryCommandText(command, proceduresparameters, restrictionValues);
						DataTable rawSchema = GetTable(command.ExecuteReader());
                        // Mappings: ordinal_position that is DBNull (a procedure with no
                        // parameters) or 0 becomes null, and "2" becomes int 2; parameter_mode and
                        // an empty or DBNull parameter_name become strings; data_type "date" in
                        // any case yields the supplement "Date", otherwise DBNull.
                        List<SchemaMapping> mappings = new List<SchemaMapping>
                        {
                            new SchemaMapping{
                                // ProcedureName is filled from specific_name, the same column the
                                // join uses to tie parameters to one routine, not from the plain
                                // routine name.
                                OriginColumn="specific_name",
                                TargetColumn="ProcedureName",
                                ValueMapping=(o) => o,
                            },
                            new SchemaMapping{
                                OriginColumn="ordinal_position",
                                TargetColumn="ParameterPosition",
                                ValueMapping=(o) => o == DBNull.Value || int.Parse(o.ToString()) == 0 ? null : int.Parse(o.ToString()),
                            },
                            new SchemaMapping{
                                OriginColumn="parameter_mode",
                                TargetColumn="ParameterMode",
                                ValueMapping=(o) => o.ToString(),
                            },
                            new SchemaMapping{
                                OriginColumn="parameter_name",
                                TargetColumn="ParameterName",
                                ValueMapping=(o) => StringComparer.InvariantCultureIgnoreCase.Equals("", o.ToString()) ? "" : o,
                            },
                            new SchemaMapping{
                                OriginColumn="data_type",
                                TargetColumn="ParameterType",
                                ValueMapping=(o) => {
									// Cursor results get the marker type CursorParameter instead
									// of a CLR type.
									if ((string)o == "REF CURSOR")
									{
										return typeof(CursorParameter);
									}
									// An unknown type name yields null through the
									// null-conditional operator.
									return PostgresDataTypeMappings.FindMapping(o as string)?.ClrType;
								},
                            },
                            new SchemaMapping{
                                OriginColumn="data_type",
                                TargetColumn="TypeSupplement",
                                ValueMapping=(o) => StringComparer.InvariantCultureIgnoreCase.Equals("date", o)?"Date":DBNull.Value,
                            },
                            new SchemaMapping{
                                OriginColumn="procedure_schema",
                                TargetColumn="SchemaName",
                                ValueMapping=(o) => o,
                            }
                        }; 
		                SchemaTableMapping(rawSchema, schema, mappings);
                    }
                    break;
                case "foreignkeys":
                {
                    // Foreign keys come from a custom catalog query and not from GetSchema, and
                    // the columns are mapped one to one.
                    DataTable rawSchema = GetForeignKeys(connection,restrictionValues);
                    var mapping = new List<SchemaMapping>
                    {
                        new SchemaMapping{
                            OriginColumn="table_schema",
                            TargetColumn="Schema",
                            ValueMapping=(o)=>o
                        },
                        new SchemaMapping{
                            OriginColumn="table_name",
                            TargetColumn="Table",
                            ValueMapping=(o)=>o
                        },
                        new SchemaMapping{
                            OriginColumn="column_name",
                            TargetColumn="Column",
                            ValueMapping=(o)=>o
                        },
                        new SchemaMapping{
                            OriginColumn="foreign_schema_name",
                            TargetColumn="ReferencedSchema",
                            ValueMapping=(o)=>o
                        },
                        new SchemaMapping{
                            OriginColumn="foreign_table_name",
                            TargetColumn="ReferencedTable",
                            ValueMapping=(o)=>o
                        },
                        new SchemaMapping{
                            OriginColumn="foreign_column_name",
                            TargetColumn="ReferencedColumn",
                            ValueMapping=(o)=>o
                        }
                    };
                    SchemaTableMapping(rawSchema,schema,mapping);
                } 
                    break;
                case "uniquecolumns":
                {
                    // Unique columns likewise come from a custom catalog query, so only columns
                    // that alone form a unique index appear.
                    DataTable rawSchema = GetUniqueColumns(connection,restrictionValues);
                    var mapping = new List<SchemaMapping>
                    {
                        new SchemaMapping {
                            OriginColumn = "c_schema",
                            TargetColumn = "Schema",
                            ValueMapping = o => o
                        },
                        new SchemaMapping {
                            OriginColumn = "c_table",
                            TargetColumn = "Table",
                            ValueMapping = o => o
                        },
                        new SchemaMapping {
                            OriginColumn = "c_column",
                            TargetColumn = "Column",
                            ValueMapping = o => o
                        }
                    };
                    SchemaTableMapping(rawSchema,schema,mapping);
                }
                    break;
                default:
                    // The null fallback only affects the attached info; the name is recorded so
                    // the caller can see which collection was unsupported.
                    throw new GcException(GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcErrorCode.ASSERT).AddInfo("CollectionName", collectionName ?? String.Empty);
            }
            return schema;
        }

		#region columns
		/// <summary>
		/// Fills schema with one row per column, then tries to add descriptions. The connection
		/// must be a GcPostgresConnection, or the cast throws before anything is read.
		/// </summary>
		public virtual void GetColumns(DbConnection connection,string[] restrictionValues,DataTable schema)
		{
            var udtHelper = new UDTHelper(((GcPostgresConnection)connection).UnderlyingConnection);
            // Maps formatted type names to their categories, so DataType can resolve enum,
            // composite and range columns that have no direct mapping.
            var udtDict = udtHelper.GetUDTs();
			// 用原始ADO.NET的Columns方法取出数据
			DataTable rawDataTable = GetCollection(connection,"columns",restrictionValues);
			// Sorting by ordinal_position, and copying through DefaultView.ToTable, makes rows
			// reach schema in column order.
			rawDataTable.DefaultView.Sort="ordinal_position ASC";
			DataTable rawSchema=rawDataTable.DefaultView.ToTable();
			// 设置转换的方法
			List<SchemaMapping> mappings = new List<SchemaMapping> {
				new SchemaMapping{
					// Further mappings: NotNull is true for "NO" in any case, and for a string
					// that parses as a boolean it is that value negated; "YES", other text or a
					// non-string give false. IsContainTimeZone is true only for timetz or "time
					// with time zone".
					OriginColumn="column_name",
					TargetColumn="ColumnName",
					ValueMapping=(o) => o,
				},
				new SchemaMapping{
					OriginColumn="data_type",
					TargetColumn="DataType",
					ValueMapping=(o) => {
                        string dataType = o as String;
                        // A user-defined type is resolved by its category first; any type with no
                        // mapping falls back to typeof(object), so DataType is never null.
                        if (udtDict.TryGetValue(dataType, out UDTCategory category))
                        {
                            return PostgresDataTypeMappings.FindMapping(category)?.ClrType ?? typeof(object);
                        }
						return PostgresDataTypeMappings.FindMapping(dataType)?.ClrType ?? typeof(object);
					},
				},
				new SchemaMapping{
					OriginColumn="table_schema",
					TargetColumn="TableSchema",
					ValueMapping=(o) => o,
				},
				new SchemaMapping{
					OriginColumn="table_name",
					TargetColumn="TableName",
					ValueMapping=(o) => o,
				},
				new SchemaMapping{
					OriginColumn="data_type",
					TargetColumn="TypeSupplement",
					ValueMapping=(o) => StringComparer.InvariantCultureIgnoreCase.Equals("date", o) ? "Date" : DBNull.Value,
				},
                new SchemaMapping{
					OriginColumn="is_nullable",
					TargetColumn="NotNull",
					ValueMapping=(o) => o != null?(o as String) != null? ((o as String).Equals("NO", StringComparison.OrdinalIgnoreCase) ? true : ( Boolean.TryParse(o as String, out bool r) ? !r : false)):false:false
				},
				new SchemaMapping{
					OriginColumn="data_type",
					TargetColumn="IsContainTimeZone",
					ValueMapping=(o) => (StringComparer.InvariantCultureIgnoreCase.Equals("timetz", o)
					|| StringComparer.InvariantCultureIgnoreCase.Equals("time with time zone", o))?true:false
				}
			};
			// The local mapping variant is used so that multi-bit "bit" columns are renamed before
			// mapping.
			SchemaTableMapping_FixBitNDataType(rawSchema, schema, mappings);
			// The description step is best-effort: any failure is swallowed, and schema keeps its
			// column rows without descriptions.
			try
			{
				if (connection.State != ConnectionState.Open) connection.Open();
				using (DbCommand command = connection.CreateCommand())
				{
					// The ON clause of the last join is left open on purpose, so that restriction
					// conditions land inside it; the closing parenthesis is appended after them.
					command.CommandText = @"
					SELECT 
						c.table_schema as TableSchema,
						c.table_name as TableName,
						c.column_name as ColumnName,
						pgd.description as Description
					FROM 
						pg_catalog.pg_statio_all_tables as st
					INNER JOIN 
						pg_catalog.pg_description pgd 
					ON 
						(pgd.objoid=st.relid)
					INNER JOIN 
						information_schema.columns as c 
					ON 
						(pgd.objsubid=c.ordinal_position 
						AND c.table_schema=st.schemaname 
						AND c.table_name=st.relname";

					// Restriction positions 1, 2 and 3 filter schema, table and column, and
					// position 0 is ignored; an array shorter than four throws inside the try and
					// so only skips descriptions.
					if(restrictionValues!=null)
					{
						if(!String.IsNullOrEmpty(restrictionValues[1]))
						{
							command.CommandText+=" AND c.table_schema = "+AddParameter(command, "table_schema", restrictionValues[1]);
						}
						if(!String.IsNullOrEmpty(restrictionValues[2]))
						{
							command.CommandText+=" AND c.table_name = "+AddParameter(command, "table_name", restrictionValues[2]);
						}
						if(!String.IsNullOrEmpty(restrictionValues[3]))
						{
							command.CommandText+=" AND c.column_name = "+AddParameter(command, "column_name", restrictionValues[3]);
						}
					}
					// Must be appended after every restriction, because it closes the ON clause
					// opened in the query text.
					command.CommandText+=")";
					// DescriptionMapping, from the base class, merges the description rows into
					// schema.
					using (DbDataReader reader = command.ExecuteReader())
						DescriptionMapping(GetTable(reader), schema);
				}
			}
			catch 
			{
			}
		}
        /// <summary>
        /// For each raw row a new target row is built. A mapping whose origin column is absent from
        /// the raw table is skipped, and the first mapping that returns null abandons the whole
        /// row. DBNull is not null, so DBNull values are written normally.
        /// </summary>
        private void SchemaTableMapping_FixBitNDataType(DataTable rawSchema, DataTable target, List<SchemaMapping> mappings)
		{
			foreach (DataRow row in rawSchema.Rows)
			{
				bool isInvalidRow = false;
				DataRow p = target.NewRow();
				foreach (var m in mappings)
				{
					if (rawSchema.Columns.Contains(m.OriginColumn))
					{
						var val = row[m.OriginColumn];
						// Example: data_type "bit" with character_maximum_length 8 hands "bit(n)"
						// to the DataType mapping only, while TypeSupplement and IsContainTimeZone
						// still see "bit"; a length of 1 keeps "bit".
						if (ShouldFixBitNDataType(row, m.OriginColumn, m.TargetColumn))
						{
							val = "bit(n)";
						}
						// call ValueMapping method
						var mapped = m.ValueMapping(val);
						if (mapped != null)
							p[m.TargetColumn] = mapped;
						else
						{
							isInvalidRow = true;
							break;
						}
					}
				}
				// 当值转换失败时，不需要添加这样的一行
				if (!isInvalidRow)
					target.Rows.Add(p);
			}
		}

		private bool ShouldFixBitNDataType(DataRow row, string originColumn, string targetColumn)
		{
			// Only the data_type to DataType mapping is ever rewritten.
			if ("data_type" == originColumn && "DataType" == targetColumn)
			{
				var val = row["data_type"];
				if (val != null && "bit" == val.ToString())
				{
					// A DBNull length turns into "" and fails to parse, so the rewrite does not
					// happen; the raw table must contain a character_maximum_length column, or
					// indexing throws.
					var intParseSucceed = Int32.TryParse(row["character_maximum_length"]?.ToString() ?? "", out int i);
					if (intParseSucceed && 1 != i)
						return true;
				}
			}
			return false;
		}
		#endregion

		#region procedures
		private string GetQueryCommandText(DbCommand command, string queryCommand, string[] restrictionValues)
		{
			var restrictionEntries = new[] {"proc.SPECIFIC_CATALOG", 
				"proc.specific_schema", 
				"proc.SPECIFIC_NAME", 
				"proc.ROUTINE_TYPE" };
			StringBuilder builder = new StringBuilder(queryCommand);
			StringBuilder restrictionBuilder = new StringBuilder();
			if (restrictionValues != null)
			{
				for (int i = 0; i < restrictionEntries.Length; i++)
				{
					// A shorter array stops early, and values beyond position 3 are ignored.
					if (i >= restrictionValues.Length)
					{
						break;
					}
					if (restrictionValues[i] != null && restrictionValues[i] != string.Empty)
					{
						if (restrictionBuilder.Length > 0)
						{
							restrictionBuilder.Append(" AND ");
						}
						// LIKE is used, so % and _ inside a value act as wildcards.
						restrictionBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} LIKE {1}", new object[] { restrictionEntries[i], AddParameter(command, "restriction" + i, restrictionValues[i]) });
					}
				}
			}
			if (restrictionBuilder.Length > 0)
			{
				builder.AppendFormat(CultureInfo.InvariantCulture, " AND {0}", new object[] { restrictionBuilder.ToString() });
			}
			return builder.ToString();
		}
		#endregion

		private static string AddParameter(DbCommand command, string name, string value)
		{
			DbParameter parameter = command.CreateParameter();
			parameter.ParameterName = name;
			parameter.Value = value;
			command.Parameters.Add(parameter);
			return "@" + name;
		}

		/// <summary>
		/// Passes restrictions straight to the provider's GetSchema.
		/// </summary>
		private DataTable GetCollection(DbConnection connection, string collectionName, string[] restrictionValues)
		{
			return connection.GetSchema(collectionName, restrictionValues);
		}
        public virtual DataTable GetForeignKeys(DbConnection connection, string[] restrictions)
        {
            // Pairs each referencing column with the referenced column in the same position of the
            // unique constraint, so a two-column foreign key yields two rows.
            const string _listForeignKeys =
@"
SELECT
    tc.table_schema, 
    tc.table_name, 
    kcu.column_name, 
	ccu.table_schema AS foreign_schema_name,
    ccu.table_name AS foreign_table_name,
    ccu.column_name AS foreign_column_name 
FROM 
    information_schema.table_constraints AS tc 
    JOIN information_schema.key_column_usage AS kcu
      ON tc.constraint_name = kcu.constraint_name
      AND tc.table_schema = kcu.table_schema
    JOIN information_schema.referential_constraints AS rc
      ON rc.constraint_name = tc.constraint_name
      AND rc.constraint_schema = tc.constraint_schema
    JOIN information_schema.key_column_usage AS ccu
      ON ccu.constraint_name = rc.unique_constraint_name
      AND ccu.constraint_schema = rc.unique_constraint_schema
      AND ccu.ordinal_position = kcu.position_in_unique_constraint
WHERE tc.constraint_type = 'FOREIGN KEY' 
";

            DbCommand cmd = connection.CreateCommand();
            string sql;
            // Only positions 1 (schema) and 2 (table) are used; each non-empty value adds an
            // equality condition after the existing WHERE.
            if (restrictions != null && restrictions.Any())
            {
                var schema = restrictions[1];
                var tableName = restrictions[2];
                if (!String.IsNullOrEmpty(schema) || !String.IsNullOrEmpty(tableName))
                {
                    StringBuilder sb = new StringBuilder(_listForeignKeys);
                    if (!String.IsNullOrEmpty(schema))
                    {
                        sb.Append(" and tc.table_schema=").Append(AddParameter(cmd, "schema_name", schema));
                    }
                    if (!String.IsNullOrEmpty(tableName))
                    {
                        sb.Append(" and tc.table_name=").Append(AddParameter(cmd, "table_name", tableName));
                    }
                    sql = sb.ToString();
                }else sql = _listForeignKeys;
            }else sql = _listForeignKeys;

            cmd.CommandText = sql;
            using (var reader = cmd.ExecuteReader())
            {
                var dt = new DataTable();
                // Load consumes the reader; the using block then disposes it before the table is
                // returned.
                dt.Load(reader);
                return dt;
            }
        }
        /// <summary>
        /// cte lists every column of every unique index (attnum &gt; 0 excludes system columns).
        /// valid_keys keeps only indexes with exactly one column, and the final DISTINCT returns
        /// columns that alone are unique; members of composite unique indexes are excluded.
        /// </summary>
        const string _listUniqueColumns= 
@"
WITH cte AS (
	SELECT
		n.nspname as c_schema,
		c.relname as c_table,
		a.attname as c_column,
		pgc.relname as c_constraint_index
	FROM pg_class c
		INNER JOIN pg_namespace n ON n.oid = c.relnamespace
		INNER JOIN pg_attribute a ON a.attrelid = c.oid
		LEFT JOIN pg_index i
			ON i.indrelid = c.oid AND a.attnum = ANY(i.indkey)
		INNER JOIN pg_class pgc on pgc.oid = i.indexrelid
	WHERE a.attnum > 0
	and i.indisunique IS TRUE
),
valid_keys AS(
	SELECT
		c_schema as v_schema,
		c_table as v_table,
		c_constraint_index as v_constraint_index
	FROM cte
	GROUP BY
		c_schema,
		c_table,
		c_constraint_index
	HAVING COUNT(c_column) = 1
)
SELECT DISTINCT
	c_schema,
	c_table,
	c_column
FROM cte
INNER JOIN valid_keys ON
	c_schema = v_schema AND
	c_table = v_table AND
	c_constraint_index = v_constraint_index
";
        public virtual DataTable GetUniqueColumns(DbConnection connection, string[] restrictions)
        {
            DbCommand cmd = connection.CreateCommand();
            string sql;
            if(restrictions!=null&&restrictions.Any())
            {
                var schema =restrictions[1];
                var tableName = restrictions[2];
                if (!String.IsNullOrEmpty(schema)||!String.IsNullOrEmpty(tableName))
                {
                    StringBuilder sb = new StringBuilder(_listUniqueColumns);
                    if(!String.IsNullOrEmpty(schema))
                    {
                        // The query text ends in a newline, so the appended "where" needs no
                        // leading space.
                        sb.Append("where c_schema=").Append(AddParameter(cmd, "schema_name", schema));
                        if(!String.IsNullOrEmpty(tableName))
                        {
                            sb.Append(" and c_table=").Append(AddParameter(cmd, "table_name", tableName));
                        }
                    }else if (!String.IsNullOrEmpty(tableName))
                    {
                        sb.Append("where c_table=").Append(AddParameter(cmd, "table_name", tableName));
                    }
                    sql = sb.ToString();
                }else sql = _listUniqueColumns;
            }else sql = _listUniqueColumns;

            cmd.CommandText = sql;
            using (var reader = cmd.ExecuteReader())
            {
                var dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }
	}
}
