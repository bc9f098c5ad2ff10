/*
 * Builds a SQL searched CASE from alternating condition and result arguments, taking the result
 * type from the first result. The text is produced entirely in OnFormatValue, so no format string
 * is used.
 */
using GrapeCity.DataModel.RelationalProvider.Querying.Expressing;
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.Conditional
{
	/// <summary>
	/// Represents the Switch calculation.
	/// </summary>
	internal class SwitchFunctionBuilder : FunctionBuilder
	{
		#region Public methods

		/// <summary>
		/// Gets the name.
		/// </summary>
		public override string FunctionName
		{
			get
			{
				return "Switch";
			}
		}

		#endregion

		#region Protected methods

		protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
		{
			// Integer division pairs the arguments; with five arguments two pairs are built and
			// the fifth is ignored.
			SqlExpressionDescriptor[] conditions = new SqlExpressionDescriptor[arguments.Length / 2],
				results = new SqlExpressionDescriptor[arguments.Length / 2];
			for (int i = 0; i < conditions.Length * 2; i++)
			{
				if (i % 2 == 0)
				{
					conditions[i / 2] = arguments[i];
				}
				else
				{
					results[i / 2] = arguments[i];
				}
			}

			string[] pairs = new string[conditions.Length];
			for (int i = 0; i < conditions.Length; i++)
			{
				// The condition's own expression text is rewritten before it is put into the pair.
				if (conditions[i].ExpressionReturnType == SqlDataType.Bit)
				{
					// A Bit expression is compared with 1 so the WHEN clause gets a predicate
					// rather than a bare value.
					conditions[i].SqlExpression = "1 = " + conditions[i].SqlExpression;
				}
				pairs[i] = string.Format("WHEN ({0}) THEN ({1})",
					conditions[i].SqlExpression, results[i].SqlExpression);
			}
			// No ELSE branch is written, so rows matching no condition get NULL; for (c1, r1, c2,
			// r2) the text is "(CASE WHEN (c1) THEN (r1) WHEN (c2) THEN (r2) END)".
			return $"(CASE {string.Join(" ", pairs)} END)";
		}

		protected override string FormatString => null;

		protected override SqlDataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
		{
			// Needs at least two arguments; later results are not checked against this type.
			return arguments[1].ExpressionReturnType;
		}

		#endregion
	}
}
