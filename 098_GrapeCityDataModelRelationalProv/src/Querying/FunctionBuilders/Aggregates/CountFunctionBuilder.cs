/*
 * Formats Count and CountDistinct through the formatter given at construction, using only the
 * first argument's SQL text. The result type is fixed to Int through the base constructor, and the
 * call always counts as an aggregate.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.RelationalProvider.Querying.Expressing;
using G = GrapeCity.DataModel.SemanticModeling.RelationalModel;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Aggregates
{
	/// <summary>
	/// Represents the Count calculation.
	/// </summary>
	internal class CountFunctionBuilder : FunctionBuilder
	{
		#region Private fields

		private readonly string _functionName;
		private readonly G.FunctionFormatter _formatter;
		private const SqlDataType _returnType = SqlDataType.Int;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// The name chooses the formatter method later; a name other than "Count" or
		/// "CountDistinct" is accepted here and only fails when formatting.
		/// </summary>
		internal CountFunctionBuilder(string functionName, G.FunctionFormatter formatter)
			: base(_returnType)
		{
			_functionName = functionName;
			_formatter = formatter;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Gets the name.
		/// </summary>
		public override string FunctionName
		{
			get
			{
				return _functionName;
			}
		}

		#endregion

		#region Protected methods

		// in case of contradiction with base here we return true
		protected override bool OnCalculateIsAggregate(SqlExpressionDescriptor[] arguments)
		{
			return true;
		}

		protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
		{
			switch (_functionName)
			{
				case "Count":
					return _formatter.FormatCount(arguments[0].SqlExpression);
				case "CountDistinct":
					return _formatter.FormatCountDistinct(arguments[0].SqlExpression);
				default:
					// Thrown on each format call for a name this builder doesn't handle.
					throw new NotSupportedException(string.Format("Function {0} is not supported.", _functionName));
			}
		}

		#endregion
	}
}
