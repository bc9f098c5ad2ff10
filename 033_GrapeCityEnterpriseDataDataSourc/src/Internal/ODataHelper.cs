/*
 * Finds a column by name among parsed OData columns, and declares plain holders for query results.
 * An OdataResult names a table and groups its selected column expressions with their indexes. Its
 * SubResult list nests OdataSubResult children, each tagged with a relation name and a master or
 * detail RelationType.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.OData.Internal
{
    internal class ODataHelper
    {
        /// <summary>
        /// Returns the first column whose name matches, ignoring case under the invariant culture.
        /// When expandComplexType is set, a complex-typed column is never matched by its own name.
        /// Only its flattened names count, formed as column name, underscore and field key. For
        /// example, column Address with field City matches "address_city" and sets complexTypeName
        /// to "City". Columns without a complex type, or any column when expansion is off, match by
        /// plain name and set complexTypeName to null. Both results are null when nothing matches.
        /// </summary>
        public static OdataColumnSchema TryToMatchOdataColumnSchema(IEnumerable<OdataColumnSchema> columns, string columName, bool expandComplexType, out string complexTypeName)
        {
            foreach (var item in columns)
            {
                if (item.ComplexType != null && expandComplexType)
                {
                    foreach (var field in item.ComplexType.Fields)
                    {
                        if (string.Equals(item.ColumnName + "_" + field.Key, columName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            complexTypeName = field.Key;
                            return item;
                        }
                    }
                }
                else
                {
                    if (string.Equals(item.ColumnName, columName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        complexTypeName = null;
                        return item;
                    }
                }
            }

            complexTypeName = null;
            return null;
        }
    }


    internal class OdataResult
    {
        public string TableName { get; set; }
        public string TableIdentifier { get; set; }
        public GroupedItem Columns { get; set; }
        public IList<OdataSubResult> SubResult { get; set; }

    }

    internal class OdataSubResult : OdataResult
    {
        public RelationType RelationType { get; set; }
        public string RelationName { get; set; }

    }

    public enum RelationType
    {
        Master = 0,
        Detail = 1
    }

    internal class GroupedItem
    {
        public string TableName { get; set; }
        public string TableIdentifier { get; set; }
        public IList<ColumnItem> ColumnItems { get; set; }
    }

    internal class ColumnItem
    {
        public ColumnExpression ColumnExpression { get; set; }
        public int Index { get; set; }
    }

}
