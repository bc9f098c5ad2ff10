/*
 * Holds a column's name and CLR type as a settable pair.
 */
using System;

namespace GrapeCity.Enterprise.Data.DataSource.MySql.Internal
{
    internal class SchemaColumn
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }
}
