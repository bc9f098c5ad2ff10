namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions
{
    using System;

    /// <summary>
    /// A result field of a query: its (possibly dotted) name, its alias and CLR type.
    /// </summary>
    public class DataField
    {
        public DataField(string name, string alias, Type type)
        {
            Name = name;
            Alias = alias;
            Type = type;
        }

        public string Name { get; }

        public string Alias { get; }

        public Type Type { get; }
    }

    /// <summary>
    /// A result field to sort by.
    /// </summary>
    public class SortDataField
    {
        public SortDataField(string name, bool ascending)
        {
            Name = name;
            Ascending = ascending;
        }

        public string Name { get; }

        public bool Ascending { get; }
    }
}
