/*
 * Holds the five string.Format templates that SelectStatement renders with: the select template
 * takes fields and source as {0} and {1}, and the alias, where, group by and order by templates
 * each take one value as {0}.
 */
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    internal class SelectSyntax
    {
        private readonly string _select;
        private readonly string _alias;
        private readonly string _where;
        private readonly string _groupBy;
        private readonly string _orderBy;

        /// <summary>
        /// Every template is required, and an empty string is also rejected with
        /// ArgumentNullException rather than ArgumentException. The checks run in parameter order,
        /// so the first bad template is the one named.
        /// </summary>
        public SelectSyntax(string select, string alias, string where, string groupBy, string orderBy)
        {
            if (string.IsNullOrEmpty(select))
            {
                throw new ArgumentNullException(nameof(select));
            }

            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentNullException(nameof(alias));
            }

            if (string.IsNullOrEmpty(where))
            {
                throw new ArgumentNullException(nameof(where));
            }

            if (string.IsNullOrEmpty(groupBy))
            {
                throw new ArgumentNullException(nameof(groupBy));
            }

            if (string.IsNullOrEmpty(orderBy))
            {
                throw new ArgumentNullException(nameof(orderBy));
            }

            _select = select;
            _alias = alias;
            _where = where;
            _groupBy = groupBy;
            _orderBy = orderBy;
        }

        public string Select
        {
            get { return _select; }
        }

        public string Alias
        {
            get { return _alias; }
        }

        public string Where
        {
            get { return _where; }
        }

        public string GroupBy
        {
            get { return _groupBy; }
        }

        public string OrderBy
        {
            get { return _orderBy; }
        }
    }
}
