using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Builder
{
	/// <summary>
	/// Represents an in-memory description of a query.
	/// </summary>
	public sealed class QueryTree
	{
		/// <summary>
		/// All fields are readonly and set only in the constructor, so a tree never changes after
		/// it is built.
		/// </summary>
		private readonly Node _root;
		private readonly Expression _filter;
		private readonly SortExpressionCollection _sorting;
		private readonly bool _containsAggregates;
		/// <summary>
		/// Set by the caller when DISTINCT may cause the muture-row problem; this class only
		/// carries the flag.
		/// </summary>
		private readonly bool _discourageDistinct;

		/// <summary>
		/// Gets the root node in query tree.
		/// </summary>
		public Node Root { get => _root; }

		/// <summary>
		/// Gets the expression to filter rows before aggregation.
		/// </summary>
		public Expression Filter { get => _filter; }
		/// <summary>
		/// Gets the specified sorting.
		/// </summary>
		public SortExpressionCollection? Sorting { get => _sorting; }

		/// <summary>
		/// Gets a value that indicates whether there are aggregate functions used in sorting or in selection.
		/// </summary>
		public bool ContainsAggregates { get => _containsAggregates; }

		/// <summary>
		/// Gets a value that indicates whether DISTINCT clause may cause muture-row problem
		/// </summary>
		public bool DiscourageDistinct { get => _discourageDistinct; }

		 /// <summary>
		 /// The constructor stores every argument as given and checks none of them. Only sorting
		 /// may be null; a null root or filter is kept and returned by the getters unchanged.
		 /// </summary>
		 public QueryTree(Node root, Expression filter, SortExpressionCollection? sorting, bool containsAggregates, bool discourageDistinct)
		{
			_root = root;
			_filter = filter;
			_sorting = sorting;
			_containsAggregates = containsAggregates;
			_discourageDistinct = discourageDistinct;
		}
	}
}
