/*
 * Holds a query's column names paired with their types, plus the row sequence, and checks only
 * that the names and types line up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Query.Interface;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Query
{
    internal class QueryResult : IQueryResult
    {
        //<name, type>
        private readonly (string, Type)[] _columns;
        private readonly IEnumerable<object[]> _rows;
        public QueryResult(string[] names, Type[] dataTypes, IEnumerable<object[]> rows)
        {
            if (names == null)
            {
                throw new ArgumentNullException(nameof(names));
            }
            if (dataTypes == null)
            {
                throw new ArgumentNullException(nameof(dataTypes));
            }
            if (names.Length != dataTypes.Length)
            {
                throw new ArgumentException("The lengths of names and dataTypes are inconsistent");
            }

            // Pairs by index: names ["Id", "Name"] with types [int, string] give [("Id", int),
            // ("Name", string)].
            _columns = names.Select((name, i) => (name, dataTypes[i])).ToArray();
            // Rows are kept as given and are not enumerated or checked here.
            _rows = rows;
        }
        public (string, Type)[] Columns => _columns;

        public IEnumerable<object[]> Rows => _rows;
    }
}
