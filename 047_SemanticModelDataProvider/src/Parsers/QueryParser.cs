using System;
using System.Collections.Generic;
using System.Linq;
using SemanticModelDataProvider.Parsers.Bases;
using SemanticModelDataProvider.Parsers.Models;
using Sprache;
using SemanticModelDataProviderResources = SemanticModelDataProvider.Resources.SemanticModelDataProvider;

namespace SemanticModelDataProvider.Parsers
{
    /// <summary>
    /// Reads a query of the form
    /// <c>SELECT field, role.field, [name with spaces] FROM entity [WHERE filter]</c>; keywords
    /// ignore case, and the filter follows <see cref="FilterParser"/>.
    /// </summary>
    internal sealed class QueryParser : AttributeParser
    {
        private readonly FilterParser _filterParser = new FilterParser();

        internal string BaseEntity { get; private set; }

        internal List<SelectItem> SelectItems { get; } = new List<SelectItem>();

        internal List<WhereItem> WhereItems { get; } = new List<WhereItem>();

        internal void Clear()
        {
            BaseEntity = null;
            SelectItems.Clear();
            WhereItems.Clear();
        }

        internal void ParseQuery(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                throw new ArgumentNullException(nameof(query));
            }

            Clear();

            IResult<Tuple<IEnumerable<SelectItem>, string, string>> result = Query.TryParse(query);
            if (!result.WasSuccessful)
            {
                throw new ArgumentException(SemanticModelDataProviderResources.QueryIsInvalidMessage, new ParseException(result.ToString()));
            }

            SelectItems.AddRange(result.Value.Item1);
            BaseEntity = result.Value.Item2;
            if (!string.IsNullOrWhiteSpace(result.Value.Item3))
            {
                WhereItems.Add(_filterParser.ParseFilter(result.Value.Item3));
            }
        }

        /// <summary>
        /// Reads one field path, as a select list or a filter names it.
        /// </summary>
        internal SelectItem ParseSelectItem(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException(nameof(text));
            }

            IResult<SelectItem> result = SelectItemParser.End().TryParse(text);
            if (!result.WasSuccessful)
            {
                throw new ArgumentException(SemanticModelDataProviderResources.QueryIsInvalidMessage, new ParseException(result.ToString()));
            }

            return result.Value;
        }

        private Parser<string> Name
        {
            get { return NameWithBrackets.Or(NameWithoutBrackets); }
        }

        /// <summary>
        /// The full name keeps the text as written (brackets included), so the field is named as
        /// the query names it.
        /// </summary>
        private Parser<SelectItem> SelectItemParser
        {
            get
            {
                var name = NameWithBrackets.Select(n => Tuple.Create(n, "[" + n + "]"))
                    .Or(NameWithoutBrackets.Select(n => Tuple.Create(n, n)));
                return from leading in Parse.WhiteSpace.Many()
                       from names in name.DelimitedBy(Dot)
                       from trailing in Parse.WhiteSpace.Many()
                       select CreateSelectItem(names.ToList());
            }
        }

        private Parser<Tuple<IEnumerable<SelectItem>, string, string>> Query
        {
            get
            {
                return from leading in Parse.WhiteSpace.Many()
                       from selectKeyword in Parse.IgnoreCase("select").Text()
                       from space in Parse.WhiteSpace.AtLeastOnce()
                       from items in SelectItemParser.DelimitedBy(Parse.Char(','))
                       from fromKeyword in Parse.IgnoreCase("from").Text()
                       from space2 in Parse.WhiteSpace.AtLeastOnce()
                       from entity in Name
                       from trailing in Parse.WhiteSpace.Many()
                       from filter in (from whereKeyword in Parse.IgnoreCase("where").Text()
                                       from space3 in Parse.WhiteSpace.AtLeastOnce()
                                       from text in Parse.AnyChar.Many().Text()
                                       select text).Optional()
                       from end in Parse.WhiteSpace.Many().End()
                       select Tuple.Create(items, entity, filter.GetOrDefault());
            }
        }

        private static SelectItem CreateSelectItem(IList<Tuple<string, string>> names)
        {
            return new SelectItem(names.Take(names.Count - 1).Select(n => n.Item1), names[names.Count - 1].Item1,
                GetFullName(names.Select(n => n.Item2)));
        }
    }
}
