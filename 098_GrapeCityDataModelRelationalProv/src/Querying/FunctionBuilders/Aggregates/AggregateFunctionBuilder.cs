/*
 * Declares a generic aggregate call that emits its first argument through a "{0}" format, reports
 * that argument's data type as the result type and always counts as an aggregate.
 */
using GrapeCity.DataModel.RelationalProvider.Querying.Expressing;
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Aggregates
{
	/// <summary>
	/// Represents the aggregate calculation.
	/// </summary>
	internal class AggregateFunctionBuilder : FunctionBuilder
	{
		#region Fields

		/// <summary>
		/// "{0}" stands for the first argument only.
		/// </summary>
		private const string _formatString = "{0}";

		#endregion

		#region Public methods

		/// <summary>
		/// Gets the name.
		/// </summary>
		public override string FunctionName
		{
			get
			{
				return "Aggregate";
			}
		}

		#endregion

		#region Protected properties

		protected override string FormatString => _formatString;

		#endregion

		#region Protected methods

		/// <summary>
		/// Needs at least one argument; the result has the same type as the aggregated expression.
		/// </summary>
		protected override SqlDataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
		{
			return arguments[0].ExpressionReturnType;
		}

		protected override bool OnCalculateIsAggregate(SqlExpressionDescriptor[] arguments)
		{
			return true;
		}

		#endregion
	}
}
