/*
 * Fills a QueryModel from raw request strings, validating each value. A rejected value throws
 * QueryException listing what would have been accepted. Enum settings go through
 * TryParseEnumIgnoreCase, and RowLimit must be a positive integer. String parameter values are
 * split into arrays by ValuesParser before the duplicate-name check. SetOptions reads
 * DataProvider, so DataProvider must be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Server.Dataset.Model;

namespace Grapecity.Enterprise.Server.Dataset
{
    static class QueryModelExtensions
    {
        public static void SetQuery(this QueryModel queryModel, string value)
        {
            // A null or empty value leaves the existing query in place.
            if (!string.IsNullOrEmpty(value))
            {
                queryModel.Query = value;
            }
        }

        public static void SetQueryType(this QueryModel queryModel, string value)
        {
            object valueObj;
            if (TryParseEnumIgnoreCase(typeof(QueryType), value, out valueObj))
                queryModel.QueryType = (QueryType)valueObj;
            else
                throw QueryException.UnrecognizedParameterValue("QueryType", String.Join(", ", Enum.GetNames(typeof(QueryType))), value);
        }

        public static void SetFormat(this QueryModel queryModel, string value)
        {
            object valueObj;
            if (TryParseEnumIgnoreCase(typeof(ResultFormat), value, out valueObj))
                queryModel.Format = (ResultFormat)valueObj;
            else
                throw QueryException.UnrecognizedParameterValue("Format", String.Join(", ", Enum.GetNames(typeof(ResultFormat))), value);
        }

        public static void SetOptions(this QueryModel queryModel, string unknownTypeHandleValue, string missParameterHandleValue, string rowLimitValue)
        {
            if (!string.IsNullOrEmpty(unknownTypeHandleValue))
            {
                object valueObj;
                if (TryParseEnumIgnoreCase(typeof(UnknownTypeHandle), unknownTypeHandleValue, out valueObj))
                    queryModel.Options.UnknownTypeHandle = (UnknownTypeHandle)valueObj;
                else
                    throw QueryException.UnrecognizedParameterValue("UnknownTypeHandle", String.Join(", ", Enum.GetNames(typeof(UnknownTypeHandle))), unknownTypeHandleValue);
            }

            if (!string.IsNullOrEmpty(missParameterHandleValue))
            {
                object valueObj;
                if (TryParseEnumIgnoreCase(typeof(MissParameterHandle), missParameterHandleValue, out valueObj))
                    queryModel.Options.MissParameterHandle = (MissParameterHandle)valueObj;
                else
                    throw QueryException.UnrecognizedParameterValue("MissParameterHandle", String.Join(", ", Enum.GetNames(typeof(MissParameterHandle))), missParameterHandleValue);
            }

            // RowLimit applies only to the Dataset provider. For other providers any value, even
            // an invalid one, is ignored. Zero, negative numbers and non-numbers throw.
            if (!string.IsNullOrEmpty(rowLimitValue) && queryModel.DataProvider == DataProvider.Dataset)
            {
                int rowLimit;
                if (int.TryParse(rowLimitValue, out rowLimit) && rowLimit > 0)
                    queryModel.Options.RowLimit = rowLimit;
                else
                    throw QueryException.UnrecognizedParameterValue("RowLimit", "positive integer", rowLimitValue);
            }
        }

        public static void SetQueryParameters(this QueryModel queryModel, IEnumerable<KeyValuePair<string, string[]>> values)
        {
            if (values != null && values.Any())
            {
                // Keys are compared case-insensitively, so "Id" followed by "id" throws
                // DuplicatedParameterName.
                queryModel.QueryParameters = new Dictionary<string, string[]>(StringComparer.InvariantCultureIgnoreCase);
                foreach (var value in values)
                {
                    if (queryModel.QueryParameters.ContainsKey(value.Key))
                        throw QueryException.DuplicatedParameterName(value.Key);
                    queryModel.QueryParameters[value.Key] = value.Value;
                }
            }
            else
            {
                // With no parameters the result is an empty dictionary that uses the default
                // case-sensitive comparer.
                queryModel.QueryParameters = new Dictionary<string, string[]>();
            }
        }

        public static void SetQueryParameters(this QueryModel queryModel, IEnumerable<KeyValuePair<string, string>> values)
        {
            // Each value is split by ValuesParser. The Select is lazy, so parsing and any
            // ParameterValueFormatError happen while the array overload enumerates. A null
            // sequence yields an empty dictionary.
            queryModel.SetQueryParameters(values?.Select(p => new KeyValuePair<string, string[]>(p.Key, ValuesParser.Parse(p.Key, p.Value))));
        }

		/// <summary>
		/// Enum.TryParse ignores case and also accepts numeric strings. The IsDefined check on the
		/// resulting name rejects numbers that have no member. Example: "1" passes when 1 is a
		/// defined value, because ToString gives its name. "99" fails because ToString gives "99".
		/// </summary>
		private static bool TryParseEnumIgnoreCase(Type enumType, string value, out object result)
        {
            result = null;
            if (Enum.TryParse(enumType, value, true /*ignoreCase*/, out result))
            {
                if (Enum.IsDefined(enumType, result.ToString()))
                    return true;
            }

            return false;
        }
	}
}
