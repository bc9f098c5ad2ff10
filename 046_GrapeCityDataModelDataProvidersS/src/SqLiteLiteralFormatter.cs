/*
 * Renders string literals for SQLite by doubling embedded single quotes inside quotes, and byte
 * arrays as X'…' hex blob literals with the dashes removed.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Extensibility;

// ReSharper disable once CheckNamespace
namespace GrapeCity.DataModel.DataProviders.SQLite
{
	internal sealed class SQLiteLiteralFormatter : LiteralFormatter
	{
		protected override string FormatString(string value)
		{
			return $"'{value.Replace("'", "''")}'";
		}

		protected override string FormatBinary(byte[] value)
		{
			return $"X'{BitConverter.ToString(value).Replace("-", string.Empty)}'";
		}
	}
}
