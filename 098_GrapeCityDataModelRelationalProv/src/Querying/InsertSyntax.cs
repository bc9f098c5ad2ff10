/*
 * Holds the two keyword strings InsertStatement places into its output: the insert prefix and the
 * values keyword.
 */
using System;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
    internal class InsertSyntax
    {
        private readonly string _insert;
        private readonly string _values;

        public InsertSyntax(string insert, string values)
        {
            // Both null and empty insert text are rejected with ArgumentNullException, while
            // values is stored unchecked and may be null.
            if (string.IsNullOrEmpty(insert))
            {
                throw new ArgumentNullException("insert");
            }

            _insert = insert;
            _values = values;
        }

        public string Insert
        {
            get { return _insert; }
        }

        public string Values
        {
            get { return _values; }
        }
    }
}
