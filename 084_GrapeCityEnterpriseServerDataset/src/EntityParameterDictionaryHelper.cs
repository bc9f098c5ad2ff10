/*
 * Asks a data provider for the parameters of a connection and groups them by table name into
 * read-only lists of entity parameters. Each parameter's default value becomes its literal value,
 * and the provider's type name is mapped onto EntityParameterDataType.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal static class EntityParameterDictionaryHelper
    {
        /// <summary>
        /// Settable implementation of IEntityParameter that holds the converted values.
        /// </summary>
        private class UsedEntityParameter : IEntityParameter
        {
            public string ParameterName { get; set; }

            public string LiteralValue { get; set; }

            public EntityParameterDataType ValueType { get; set; }

            public bool IsMultivalued { get; set; }
        }

        public static IReadOnlyDictionary<string, IReadOnlyList<IEntityParameter>> GetEntityParameterDictionary(IProviderManager providerManager, string provider, string connectionString)
        {
            ProviderInfoBase providerInfoBase = providerManager.GetProviderInfo(provider);

            var colparameters = providerInfoBase.FuncGetDataSourceParameters(connectionString);
            // Grouping keeps the provider's parameter order within each table, e.g. parameters p1
            // and p2 of table Orders and p3 of table Items give Orders -> [p1, p2] and Items ->
            // [p3].
            Dictionary<string, List<UsedEntityParameter>> retList = colparameters.GroupBy(p => p.TableName)
                .ToDictionary(k => k.Key, g => g.Select(p => new UsedEntityParameter
                {
                    ParameterName = p.Name,
                    LiteralValue = p.DefaultValue,
                    ValueType = GetEntityParameterDataType(p.DataType),
                    IsMultivalued = p.IsMultivalued,
                }).ToList());

            // A new dictionary is filled because Dictionary<string, List<UsedEntityParameter>>
            // cannot be converted to IReadOnlyDictionary<string, IReadOnlyList<IEntityParameter>>;
            // each List can still be stored directly as an IReadOnlyList<IEntityParameter>.
            var parameterDictionary = new Dictionary<string, IReadOnlyList<IEntityParameter>>();
            foreach (var kv in retList)
            {
                parameterDictionary.Add(kv.Key, kv.Value);
            }
            return parameterDictionary;
        }

        private static EntityParameterDataType GetEntityParameterDataType(string dataType)
        {
            // Matching ignores case, e.g. "float" and "Integer" both map to Number; any unlisted
            // name, such as "GUID", falls back to Text.
            switch (dataType.ToUpper())
            {
                case "INTEGER":
                    return EntityParameterDataType.Number;
                case "FLOAT":
                    return EntityParameterDataType.Number;
                case "NUMBER":
                    return EntityParameterDataType.Number;
                case "TEXT":
                    return EntityParameterDataType.Text;
                case "DATE":
                    return EntityParameterDataType.Date;
                case "DATETIME":
                    return EntityParameterDataType.DateTime;
                case "BOOLEAN":
                    return EntityParameterDataType.Boolean;
                default:
                    return EntityParameterDataType.Text;
            }
        }
    }
}
