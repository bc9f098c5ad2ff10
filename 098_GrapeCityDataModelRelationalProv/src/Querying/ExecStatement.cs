/*
 * Builds a procedure-call string from the tokens of an ExecSyntax, a procedure name and a
 * parameter list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
	internal class ExecStatement
	{
		private readonly ExecSyntax _syntax;

		public ExecStatement(ExecSyntax syntax)
		{
			if (syntax == null)
				throw new ArgumentNullException("syntax");

			_syntax = syntax;
		}

		public string ProcedureName { get; set; }

		public IEnumerable<string> Parameters { get; set; }

		public override string ToString()
		{
			string sql = string.Format("{0} {1}", _syntax.Exec, ProcedureName);

			// Brackets are added only when there is at least one parameter. For example, EXEC, p,
			// ["@a","@b"], "(", ")" and "," give "EXEC p ( @a,@b )". The sequence is enumerated
			// twice, once by Count and once by Aggregate.
			if (Parameters != null && Parameters.Count() > 0)
				sql = string.Format("{0} {1} {2} {3}"
					, sql
					, _syntax.ParametersLeftBrace
					, Parameters.Aggregate((p1, p2) => p1 + _syntax.ParametersSeparator + p2)
					, _syntax.ParametersRightBrace);

			return sql;
		}
	}
}
