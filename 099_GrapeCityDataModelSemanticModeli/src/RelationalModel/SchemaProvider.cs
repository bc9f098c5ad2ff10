/*
 * Reads database metadata as lists of SchemaItem. The connection-based GetSchema splits a combined
 * SchemaType into single kinds and calls the abstract GetSchemaImpl once per kind. It turns any
 * exception thrown by that call into a traced error and an empty result. The reader-based
 * GetSchema builds Column items from the reader's schema table through the nested
 * DefaultColumnSchemaProvider. That class reads the standard schema-table columns and maps
 * unsigned and byte types to signed ones.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Data;
    using Data.Definition;
    using Diagnostics;
    using RelationalModel.Definition;
    using SemanticModeling.Data;
    using SemanticModeling.Definition;

    public abstract class SchemaProvider
    {
        /// <summary>
        /// Subclasses implement this for one single SchemaType. The filter may be null.
        /// </summary>
        protected abstract IEnumerable<SchemaItem> GetSchemaImpl(System.Data.Common.DbConnection connection, SchemaType schemaType, ISchemaFilter filter);

        public IEnumerable<SchemaItem> GetSchema(System.Data.Common.DbConnection connection, SchemaType schemaType)
        {
            // A null filter means no filter is passed on to GetSchemaImpl.
            return GetSchema(connection, schemaType, null);
        }

        public IEnumerable<SchemaItem> GetSchema(System.Data.Common.DbConnection connection, SchemaType schemaType, ISchemaFilter filter)
        {
            // A combination of kinds, such as View | Procedure, is read one single kind at a time.
            if (!Enum.IsDefined(typeof(SchemaType), schemaType))
            {
                // Enum.IsDefined is false for a combined value. The query keeps each distinct enum
                // member except Column whose value is a power of two (x & (x - 1) is zero) and
                // whose bit is set in schemaType. For View | Procedure, it calls GetSchema for
                // View, then for Procedure, and concatenates the results. Each recursive call
                // passes a defined value, so it does not split again and has its own try/catch.
                // Bits matching no member are ignored, and Column is never read through a combined
                // request.
                return Enum.GetValues(typeof(SchemaType)).Cast<SchemaType>().Distinct()
                    .Where(x => x != SchemaType.Column && ((int)x & ((int)x - 1)) == 0 && schemaType.HasFlag(x))
                    .SelectMany(x => GetSchema(connection, x, filter))
                    .ToList();
            }
            try
            {
                // The try covers only the call itself. If GetSchemaImpl returns a lazily evaluated
                // sequence, exceptions raised while that sequence is enumerated escape this catch.
                return GetSchemaImpl(connection, schemaType, filter);
            }
            catch (Exception e)
            {
                // The caller gets an empty sequence and cannot tell a failure from a schema with
                // no items. The cause is only traced through DiagContext.
                DiagContext.DataSourceView.TraceError("Unable to get schema for {0}. {1}", schemaType, e);
                return Enumerable.Empty<SchemaItem>();
            }
        }

        /// <summary>
        /// Virtual, so a provider can replace the default reader-based column reading.
        /// </summary>
        public virtual IEnumerable<SchemaItem> GetSchema(System.Data.IDataReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            return DefaultColumnSchemaProvider.GetSchema(reader);
        }

        private static class DefaultColumnSchemaProvider
        {
            public static IEnumerable<SchemaItem> GetSchema(System.Data.IDataReader reader)
            {
                if (reader == null) throw new ArgumentNullException("reader");
                // A null schema table gives an empty array rather than an exception.
                var schemaTable = reader.GetSchemaTable();
                if (schemaTable == null) return new SchemaItem[0];

                // These optional columns are looked up once. When one is missing, its flag is
                // false for every row. The other SchemaColumn names are indexed directly, and
                // DataRow throws ArgumentException if any of them is absent.
                bool hasIsReadOnly = schemaTable.Columns.Contains(SchemaColumn.IsReadOnly);
                bool hasIsAutoIncrement = schemaTable.Columns.Contains(SchemaColumn.IsAutoIncrement);
                bool hasIsLong = schemaTable.Columns.Contains(SchemaColumn.IsLong);

                // One Column is built per schema-table row, in row order. AllowDBNull and
                // ColumnSize go straight through Convert, so DBNull there throws. NumericPrecision
                // and NumericScale fall back to 0 on DBNull. ProviderType is used only when it is
                // a boxed int; any other type gives 0. The list is materialized once and returned
                // read-only.
                return (from row in schemaTable.Rows.Cast<System.Data.DataRow>()
                        let name = Convert.ToString(row[SchemaColumn.Name], CultureInfo.InvariantCulture)
                        let dataType = GetValue<Type>(row, SchemaColumn.DataType)
                        let isNullable = Convert.ToBoolean(row[SchemaColumn.IsNullable], CultureInfo.InvariantCulture)
                        let isReadOnly = hasIsReadOnly && ToBoolean(row[SchemaColumn.IsReadOnly], false)
                        let isAutoIncrement = hasIsAutoIncrement && ToBoolean(row[SchemaColumn.IsAutoIncrement], false)
                        let isLong = hasIsLong && ToBoolean(row[SchemaColumn.IsLong], false)
                        let providerType = row[SchemaColumn.ProviderType] is int ? Convert.ToInt32(row[SchemaColumn.ProviderType], CultureInfo.InvariantCulture) : 0
                        let size = Convert.ToInt32(row[SchemaColumn.DataSize], CultureInfo.InvariantCulture)
                        let numericPrecision = ToInt32(row[SchemaColumn.NumericPrecision], 0)
                        let numericScale = ToInt32(row[SchemaColumn.NumericScale], 0)
                        select (SchemaItem)new Definition.Column(name, AdjustType(dataType), size, isNullable, isAutoIncrement, isLong)
                        {
                            // These four values are not constructor arguments, so they are set
                            // through the object initializer.
                            IsReadOnly = isReadOnly,
                            NumericPrecision = numericPrecision,
                            NumericScale = numericScale,
                            ProviderType = providerType
                        })
                    .ToList()
                    .AsReadOnly();
            }

            /// <summary>
            /// Null and DBNull map to the default. Any other value goes through invariant
            /// Convert.ToBoolean.
            /// </summary>
            private static bool ToBoolean(object value, bool defaultValue)
            {
                if (value == null || value is DBNull) return defaultValue;
                return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// Null and DBNull map to the default. Any other value goes through invariant
            /// Convert.ToInt32.
            /// </summary>
            private static int ToInt32(object value, int defaultValue)
            {
                if (value == null || value is DBNull) return defaultValue;
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }

            private static T GetValue<T>(System.Data.DataRow row, string name)
            {
                var v = row[name];
                // This is a direct cast, not a conversion. DBNull gives default(T), which is null
                // for Type, and AdjustType then returns that null unchanged because
                // GetTypeCode(null) is Empty.
                return (v == null || v is DBNull) ? default(T) : (T)v;
            }

            /// <summary>
            /// Byte and SByte become short, UInt16 becomes int, and both UInt32 and UInt64 become
            /// long. For an enum, GetTypeCode reports its underlying type, so an enum backed by
            /// byte also becomes short. Every other type passes through unchanged.
            /// </summary>
            private static Type AdjustType(Type type)
            {
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                        return typeof(short);
                    case TypeCode.UInt16:
                        return typeof(int);
                    case TypeCode.UInt32:
                    case TypeCode.UInt64:
                        return typeof(long);
                    default:
                        return type;
                }
            }

            /// <summary>
            /// Column names of the table returned by IDataReader.GetSchemaTable.
            /// </summary>
            private static class SchemaColumn
            {
                public const string Name = "ColumnName";
                public const string IsNullable = "AllowDBNull";
                public const string DataType = "DataType";
                public const string DataSize = "ColumnSize";
                public const string IsReadOnly = "IsReadOnly";
                public const string IsAutoIncrement = "IsAutoIncrement";
                public const string IsLong = "IsLong";
                public const string NumericPrecision = "NumericPrecision";
                public const string NumericScale = "NumericScale";
                public const string ProviderType = "ProviderType";
            }
        }
    }
}
