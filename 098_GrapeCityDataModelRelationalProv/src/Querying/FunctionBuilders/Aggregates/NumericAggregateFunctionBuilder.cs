using System;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.RelationalProvider.Querying.Expressing;
using G = GrapeCity.DataModel.SemanticModeling.RelationalModel;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Aggregates
{
	/// <summary>
	/// Represents the numeric aggregate calculations.
	/// </summary>
	internal class NumericAggregateFunctionBuilder : FunctionBuilder
	{
		#region Private fields

		private readonly string _functionName;
		private readonly G.FunctionFormatter _formatter;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// The name must be one of the cases in OnFormatValue; an unknown name is accepted here and
		/// throws NotSupportedException only when a value is formatted.
		/// </summary>
		internal NumericAggregateFunctionBuilder(string functionName, G.FunctionFormatter formatter)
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

		/// <summary>
		/// Each name maps to one formatter call on the first argument, so the database dialect
		/// decides the SQL text.
		/// </summary>
		protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
		{
			switch (_functionName)
			{
				case "Max":
					return _formatter.FormatMax(arguments[0].SqlExpression);
				case "Min":
					return _formatter.FormatMin(arguments[0].SqlExpression);
				case "SqSum":
					return _formatter.FormatSqSum(arguments[0].SqlExpression);
				case "Sum":
					return _formatter.FormatSum(arguments[0].SqlExpression);
				case "Avg":
					return _formatter.FormatAverage(arguments[0].SqlExpression);
				case "StDev":
					return _formatter.FormatStDev(arguments[0].SqlExpression);
				case "StDevP":
					return _formatter.FormatStDevP(arguments[0].SqlExpression);
				case "Var":
					return _formatter.FormatVar(arguments[0].SqlExpression);
				case "VarP":
					return _formatter.FormatVarP(arguments[0].SqlExpression);
				default:
					throw new NotSupportedException(string.Format("Function {0} is not supported", _functionName));
			}
		}

		/// <summary>
		/// The result keeps the argument type, but Avg over whole numbers reports Double, as its
		/// value has a fraction; StDev over an Int column reports Int.
		/// </summary>
		protected override SqlDataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
		{
			if (_functionName == "Avg" && (arguments[0].ExpressionReturnType & (SqlDataType.Short | SqlDataType.Integer | SqlDataType.Long)) != 0)
				return SqlDataType.Double;
			return arguments[0].ExpressionReturnType;
		}

		//in case of contradiction with base here we return true
		protected override bool OnCalculateIsAggregate(SqlExpressionDescriptor[] arguments)
		{
			return true;
		}

		#endregion
	}
}
