using System.Collections.Generic;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.Internal
{
    class TableRelationMapItem
    {
        /// <summary>
        /// Table identifier in sql statement.
        /// E.g. for table Employee, if it does not have alias in sql statement, its table identifier is like below
        /// 'SELECT ... FROM Employee'
        /// TableIdentifier is Employee
        /// otherwise the TableIdentifier is its alias
        /// 'SELECT ... FROM Employee E'
        /// TableIdentifier is E
        /// </summary>
        public string TableIdentifier { get; set; }

        /// <summary>
        /// Name the related object is reached through in SOQL, used in place of the table
        /// identifier when a join is turned into a relationship query.
        /// </summary>
        public string RelationshipName { get; set; }

        /// <summary>
        /// True when the table is reached through a child relationship, so its columns come back as
        /// a nested sub-query rather than a parent lookup.
        /// </summary>
        public bool IsSubQuery { get; set; }
    }

    /// <summary>
    /// Thrown while converting a join; SupportJoin catches it to decide the join cannot be pushed
    /// down, so it must not escape as an ordinary error there.
    /// </summary>
    class GCSalesforceJoinConversionException : GcException
    {
        public GCSalesforceJoinConversionException(GcErrorCode errCode) : base(errCode)
        {
        }
    }

    class SalesforceColumn : ColumnSchema
    {
        public int ColumnSize { get; set; }

        /// <summary>
        /// Objects a lookup field may point to; the foreign key listing uses only the first one.
        /// </summary>
        public IEnumerable<string> ReferenceTo { get; set; }

        public string RelationshipName { get; set; }
    }

    class ChildRelationship
    {
        public string ChildSObject { get; set; }

        public string Field { get; set; }

        public string RelationshipName { get; set; }
    }

    class SalesforceSObject
    {
        public string SObjectName { get; set; }

        public IEnumerable<SalesforceColumn> Columns { get; set; }

        public IEnumerable<ChildRelationship> ChildRelationships { get; set; }
    }

    class SalesforceSet
    {
        /// <summary>
        /// Keyed case-insensitively by object name; a null value means the object's fields have not
        /// been fetched yet.
        /// </summary>
        public Dictionary<string, SalesforceSObject> SObjects { get; set; }
    }
}
