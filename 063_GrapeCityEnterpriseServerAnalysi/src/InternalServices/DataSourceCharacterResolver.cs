/*
 * Supplies data-source-specific naming and type rules to the model builder. The resolver holds a
 * data source utility and a provider name. Each Resolve call returns a new nested character object
 * that uses them to quote names, build schema-qualified table names, and map CLR column types to
 * logical attribute types. The overload that takes a data source ignores its argument, so every
 * result depends only on the values given to the constructor.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
    internal class DataSourceCharacterResolver : IDataSourceCharacterResolver
    {
        private readonly IDataSourceUtility _dsUtil;
        private readonly string _provider;

        public DataSourceCharacterResolver(IDataSourceUtility datasourceUtility, string provider)
        {
            _dsUtil = datasourceUtility;
            _provider = provider;
        }

        private class DataSourceCharacter : IDataSourceCharacter
        {
            private readonly IDataSourceUtility _dsUtil;
            private readonly string _provider;

            public DataSourceCharacter(IDataSourceUtility dsUtil, string provider)
            {
                _dsUtil = dsUtil;
                _provider = provider;
            }

            public string GetFullyQualifiedName(string name)
            {
                return _dsUtil.QuoteName(name);
            }

            public string GetFullyQualifiedSchemaAndTableName(string schema, string table)
            {
                // Providers listed in PROVIDER_WITH_NO_SCHEMA, compared in lower case, get a null
                // schema, so only the table takes part in the qualified name.
                return _dsUtil.GetFullyQualifiedName(Constants.PROVIDER_WITH_NO_SCHEMA.Contains(_provider.ToLower()) ? null : schema, table, null);
            }

            public AttributeLogicalDataType InferLogicalDataType(Type dbDataType, string typeSupplement = null)
            {
                // Types are mapped by TypeCode. Types whose code is Object are told apart by exact
                // type checks, and any that remain unmatched fall through to Undefined.
                switch (Type.GetTypeCode(dbDataType))
                {
                    case TypeCode.Object:
                        if (dbDataType == typeof(byte[])) return AttributeLogicalDataType.BinaryLargeObject;
                        if (dbDataType == typeof(Guid)) return AttributeLogicalDataType.Guid;
                        // A typeSupplement of "date", in any letter case, makes DateTimeOffset
                        // columns Date. Anything else, including null, gives DateTime.
                        if (dbDataType == typeof(DateTimeOffset)) return StringComparer.InvariantCultureIgnoreCase.Equals("Date", typeSupplement) ? AttributeLogicalDataType.Date : AttributeLogicalDataType.DateTime;
                        // TimeSpan maps to String rather than Number.
                        if (dbDataType == typeof(TimeSpan)) return AttributeLogicalDataType.String;
                        break;
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                        return AttributeLogicalDataType.Number;
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        return AttributeLogicalDataType.Number;
                    case TypeCode.DateTime:
                        // DateTime follows the same "date" supplement rule as DateTimeOffset
                        // above.
                        return StringComparer.InvariantCultureIgnoreCase.Equals("Date", typeSupplement) ? AttributeLogicalDataType.Date : AttributeLogicalDataType.DateTime;
                    case TypeCode.Char:
                    case TypeCode.String:
                        return AttributeLogicalDataType.String;
                    case TypeCode.Boolean:
                        return AttributeLogicalDataType.Boolean;
                }

                // Reached by unmatched Object types and by TypeCodes with no case, such as DBNull.
                return AttributeLogicalDataType.Undefined;
            }
        }

        public IDataSourceCharacter Resolve()
        {
            return new DataSourceCharacter(_dsUtil, _provider);
        }

        public IDataSourceCharacter Resolve(IDataSource datasource) => Resolve();
    }
}
