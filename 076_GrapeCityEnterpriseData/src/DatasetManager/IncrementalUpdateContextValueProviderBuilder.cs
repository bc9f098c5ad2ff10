/*
 * Registers and implements the incremental-update services. The checker treats a data set as
 * incrementally updatable whenever it has incremental update settings. The builder creates one
 * context value provider for each result column that appears in the settings' filters, taking the
 * sort direction from the matching order entry. Its decoder turns the "typeCode:value" strings
 * written by IncrementalUpdateContextProvider.Encode back into typed values.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator;
using GrapeCity.Enterprise.Data.DatasetManager.IncrementalUpdate.Service;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public static class ServicCollectionExtensions
    {
        /// <summary>
        /// Registers the builder and the checker as singletons and returns the collection so calls
        /// can be chained.
        /// </summary>
        public static IServiceCollection AddIncrementalUpdateContextProviderBuilder(this IServiceCollection services)
        {
            services.AddSingleton<IContextValueProviderBuilder, IncrementalUpdateContextValueProviderBuilder>();
            return services.AddSingleton<IIncrementalUpdatableDatasetChecker, IncrementalUpdatableDatasetChecker>();
        }
    }

    internal class IncrementalUpdatableDatasetChecker : IIncrementalUpdatableDatasetChecker
    {
        public bool SupportIncrementalUpdate(DataSetDocument datasetModel)
        {
            return datasetModel.IncrementalUpdateSettings != null;
        }
    }

    internal class IncrementalUpdateContextValueProviderBuilder : IContextValueProviderBuilder
    {
        private readonly ILogger<IncrementalUpdateContextValueProviderBuilder> _logger;
        public IncrementalUpdateContextValueProviderBuilder(ILogger<IncrementalUpdateContextValueProviderBuilder> logger)
        {
            _logger = logger;
        }
        public IContextValueProvider[] BuildProvider(
            IReadOnlyList<(string ColumnName, ColumnLogicalDataType LogicalDataType, Type RemoteDbDataType)> columnSchemas,
            FennetixQueryParameter queryParameter)
        {
            var providers = new List<IContextValueProvider>();
            // IncrementalUpdateSettings must be non-null here; callers can check it first with
            // IncrementalUpdatableDatasetChecker.
            var incrementalUpdateSettings = queryParameter.DataSetDocument.IncrementalUpdateSettings;
            for (int i = 0; i < columnSchemas.Count; i++)
            {
                var columnSchema = columnSchemas[i];
                // A filter matches by Name, falling back to Field when Name is empty, and is
                // compared case-sensitively with the column name. Columns with no matching filter
                // get no provider, so the result can be shorter than columnSchemas.
                var isFilterOnIUKeyFields = incrementalUpdateSettings.Filters.Any(x => (string.IsNullOrEmpty(x.Name) ? x.Field : x.Name).Equals(columnSchema.ColumnName));  //filter column always uses aliasname 
                if (isFilterOnIUKeyFields == false)
                {
                    continue;
                }

                // The first order entry with the same name decides the direction: "ASC" in any
                // case means ascending, and any other Order value means descending.
                var isAscending = incrementalUpdateSettings.OrderList.Where(x => x.Name.Equals(columnSchema.ColumnName))   //order column === the output column (select col, min(col2) as col from table). It is always use its alias name.
                                                   .FirstOrDefault()
                                                   .Order.Equals("ASC", StringComparison.OrdinalIgnoreCase);
                // Passing i rather than the provider count keeps each provider's index aligned
                // with the column's position in the row array.
                providers.Add(new IncrementalUpdateContextProvider(i, isAscending, columnSchema.LogicalDataType, columnSchema.RemoteDbDataType));

            }
            return providers.ToArray();
        }

        public Func<string, object> CreateDecoder()
        {
            return (str) =>
            {
                // Null or empty input decodes to null.
                if (string.IsNullOrEmpty(str)) return null;
                // Only the text before the first colon is the type code, and the value is
                // everything after "code:". For example, "1:a:b" yields code 1 and value "a:b". A
                // non-numeric code makes int.Parse throw.
                var typeCode = int.Parse(str.Split(':')[0]);
                var strValue = str.Substring(typeCode.ToString().Length + 1);
                return Converter(typeCode, strValue);
            };
        }
        private object Converter(int typeCode, string value)
        {
            // An empty value after the colon, such as "1:", throws instead of decoding to an empty
            // string.
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException("Internal error: Last incremental-update criteria value must not be null.");
            }
            switch (typeCode)
            {
                case (int)ColumnLogicalDataType.Number:
                    // Numbers always come back as double, whatever numeric type was encoded.
                    return Convert.ToDouble(value);
                case (int)ColumnLogicalDataType.Text:
                    return value;
                case (int)ColumnLogicalDataType.DateTime:
                case (int)ColumnLogicalDataType.Date:
                    // The text after the first underscore names the kind and is compared
                    // lowercased: "Utc" and "Local" restore that kind, and anything else gives
                    // Unspecified. For example, "<ticks>_Utc" yields a UTC DateTime with those
                    // ticks. Without an underscore, the ticks give an Unspecified DateTime.
                    if (value.Contains('_'))     //utc or localtime
                    {
                        var dataKind = DateTimeKind.Unspecified;

                        switch (value.Substring(value.Split('_')[0].Length + 1).ToLower())
                        {
                            case "utc":
                                dataKind = DateTimeKind.Utc;
                                break;
                            case "local":
                                dataKind = DateTimeKind.Local;
                                break;
                        }
                        return new DateTime(Convert.ToInt64(value.Split('_')[0]), dataKind);

                    }
                    else
                        return new DateTime(Convert.ToInt64(value));
                case (int)ColumnLogicalDataType.DateTimeOffset:
                case (int)ColumnLogicalDataType.DateOffset:   //UTCOffset  recommend zero
                    // The ticks are the UTC ticks written by Encode, so a zero offset rebuilds the
                    // same instant.
                    return new DateTimeOffset(Convert.ToInt64(value), new TimeSpan(0));
                case (int)ColumnLogicalDataType.Boolean:
                    return Convert.ToBoolean(value);
                case (int)ColumnLogicalDataType.GUID:
                    return Guid.Parse(value.ToString());
                default:
                    throw new NotSupportedException("Unrecognizable typeCode.");
            }
        }
    }
}
