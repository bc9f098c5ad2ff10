/*
 * Renders a variable declaration from the keyword held by the syntax object plus a settable name
 * and type.
 */
using System;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
	internal class DeclareStatement
	{
		private readonly DeclareSyntax _syntax;

		public DeclareStatement(DeclareSyntax syntax)
		{
			if (syntax == null)
				throw new ArgumentNullException("syntax");

			_syntax = syntax;
		}

		public string VariableName { get; set; }
		public string VariableType { get; set; }

		public override string ToString()
		{
			// For example, keyword DECLARE, name @x and type int give "DECLARE @x int". A null
			// property prints as empty.
			return string.Format("{0} {1} {2}", _syntax.Declare, VariableName, VariableType);
		}
	}
}
