/*
 * Pairs a sortable expression with a sort direction. Only columns, custom columns and functions
 * are accepted.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    class SqlSortField
    {
        private readonly SqlExpression _tableTreeField;
        private readonly SortDirection _sortDirection;

        internal SqlSortField(SqlExpression tableTreeField, SortDirection sortDirection)
        {
            _tableTreeField = tableTreeField;

            // A null expression fails every one of these type tests, so it is rejected as well.
            if (!(_tableTreeField is SqlColumn || _tableTreeField is SqlCustomColumn || _tableTreeField is SqlFunction))
            {
                throw new InvalidCastException("Creation of sort field over field not of the types SqlColumn, SqlCustomColumn or SqlFunction is not supported.");
            }

            _sortDirection = sortDirection;
        }

        public SqlExpression TableTreeField { get { return _tableTreeField; } }

        /// <summary>
        /// These typed views return null for other kinds; for example, a SqlCustomColumn gives null
        /// from both.
        /// </summary>
        public SqlColumn TableTreeColumn { get { return _tableTreeField as SqlColumn; } }

        public SqlFunction TableTreeFunction { get { return _tableTreeField as SqlFunction; } }

        public SortDirection SortDirection { get { return _sortDirection; } }
    }
}
