/*
 * Supplies the SQL Server dialect pieces to the shared SyntaxProvider. It creates one literal
 * formatter and one function formatter per instance and returns the same objects on every property
 * read.
 */
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;

namespace GrapeCity.DataModel.DataProviders.MSSQL
{
	sealed class MsSqlSyntaxProvider : SyntaxProvider
	{
		private readonly LiteralFormatter _formatter = new MsSqlLiteralFormatter();
		public override LiteralFormatter LiteralFormatter => _formatter;

		private readonly FunctionFormatter _functionFormatter = new MsSqlFunctionFormatter();
		public override FunctionFormatter FunctionFormatter => _functionFormatter;

		/// <summary>
		/// Identifiers are delimited with brackets, so a table named Orders is written as [Orders].
		/// </summary>
		public override string DelimitedIdentifierFormat => "[{0}]";
	}
}
