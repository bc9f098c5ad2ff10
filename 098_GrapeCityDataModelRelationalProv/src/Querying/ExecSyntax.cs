/*
 * Holds the tokens that ExecStatement uses to write a call: the command keyword, the opening and
 * closing brackets around the parameter list, and the separator placed between parameters.
 */
using System;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
	internal class ExecSyntax
	{
		private readonly string _exec;
		private readonly string _parametersLeftBrace;
		private readonly string _parametersRightBrace;
		private readonly string _parametersSeparator;

		public ExecSyntax(string exec, string parametersLeftBrace, string parametersRightBrace, string parametersSeparator)
		{
			// Only the keyword is checked. The bracket and separator tokens may be null or empty,
			// and string.Format and concatenation then render them as nothing.
			if (string.IsNullOrEmpty(exec))
				throw new ArgumentNullException("exec");

			_exec = exec;
			_parametersLeftBrace = parametersLeftBrace;
			_parametersRightBrace = parametersRightBrace;
			_parametersSeparator = parametersSeparator;
		}

		#region Properties

		public string Exec
		{
			get { return _exec; }
		}

		public string ParametersLeftBrace
		{
			get { return _parametersLeftBrace; }
		}

		public string ParametersRightBrace
		{
			get { return _parametersRightBrace; }
		}

		public string ParametersSeparator
		{
			get { return _parametersSeparator; }
		}

		#endregion
	}
}
