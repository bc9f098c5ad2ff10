using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Querying
{
    /// <summary>
    /// Immutable container for one parsed query: the root node, an optional filter, the sort list
    /// and two flags set by the builder. The constructor checks none of its arguments, so any of
    /// them may be null.
    /// </summary>
    public sealed class QueryTree
    {
        private readonly Node _root;
        private readonly Expression _filter;
        private readonly SortExpressionCollection _sorting;
        private readonly bool _containsAggregates;
        private readonly bool _discourageDistinct;

        public QueryTree(Node root, Expression filter, SortExpressionCollection sorting, bool containsAggregates, bool discourageDistinct)
        {
            _root = root;
            _filter = filter;
            _sorting = sorting;
            _containsAggregates = containsAggregates;
            _discourageDistinct = discourageDistinct;
        }

        public Node Root
        {
            get { return _root; }
        }

        public Expression Filter
        {
            get { return _filter; }
        }

        /// <summary>
        /// Returns the collection of expressions being sorted.
        /// </summary>
        public SortExpressionCollection Sorting
        {
            get { return _sorting; }
        }

        /// <summary>
        /// Specifies if this query tree contains aggregate expressions.
        /// </summary>
        public bool ContainsAggregates
        {
            get { return _containsAggregates; }
        }

        /// <summary>
        /// Specifies whenever it is not recommended to apply distinct on the query tree.
        /// </summary>
        public bool DiscourageDistinct
        {
            get { return _discourageDistinct; }
        }
    }
}
