/*
 * Helpers shared by the query builders: one wraps a SQL expression so it only yields a value where
 * a filter condition holds, and the rest translate between the SqlDataType flags, CLR types and
 * the semantic model's DataType. The methods keep no state and don't call each other. Unmatched
 * input gets a fallback in one direction and an exception in the others.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using D = GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Querying.Expressing
{
	internal class ExpressionHelper
	{
		#region Internal methods

		/// <summary>
		/// Builds "(CASE WHEN filter THEN expression ELSE NULL END)", for example filter "x &gt; 0"
		/// and expression "y" give "(CASE WHEN x &gt; 0 THEN y ELSE NULL END)", so rows failing the
		/// filter yield NULL, which standard SQL aggregates skip; return type and nullability are
		/// taken from the expression.
		/// </summary>
		internal static SqlExpressionDescriptor ApplyFilter(SqlExpressionDescriptor filter,
			SqlExpressionDescriptor expression)
		{
			// filter expression
			string filterExpression = filter.SqlExpression;

			// combine expression and filter expression to conditional expression
			SqlExpressionDescriptor result;
			result = new SqlExpressionDescriptor($"(CASE WHEN {filterExpression} THEN {expression.SqlExpression} ELSE NULL END)",
				expression.ExpressionReturnType, expression.IsNullable);

			// return calculated expression
			return result;
		}

		/// <summary>
		/// Tests flag members in a fixed order, so a value carrying several flags resolves to the
		/// first listed member whose bits are all present; reordering the checks changes the result
		/// for such values.
		/// </summary>
		internal static Type GetType(SqlDataType type)
		{
			if (type == SqlDataType.Void) return null;

			if ((type & SqlDataType.DateTime) == SqlDataType.DateTime)
				return typeof(DateTime);

			if ((type & SqlDataType.Double) == SqlDataType.Double)
				return typeof(double);

			if ((type & SqlDataType.Decimal) == SqlDataType.Decimal)
				return typeof(decimal);

			if ((type & SqlDataType.Long) == SqlDataType.Long)
				return typeof(long);

			if ((type & SqlDataType.Int) == SqlDataType.Int)
				return typeof(int);

			if ((type & SqlDataType.Short) == SqlDataType.Short)
				return typeof(short);

			if ((type & SqlDataType.Bool) == SqlDataType.Bool)
				return typeof(bool);

			if ((type & SqlDataType.String) == SqlDataType.String)
				return typeof(string);

			if ((type & SqlDataType.Binary) == SqlDataType.Binary)
				return typeof(byte[]);

			// BitFlags maps to bool, the same as Bool.
			if ((type & SqlDataType.BitFlags) == SqlDataType.BitFlags)
				return typeof(bool);

			if ((type & SqlDataType.Guid) == SqlDataType.Guid)
				return typeof(Guid);

			if ((type & SqlDataType.Object) == SqlDataType.Object)
				return typeof(object);

			// Reached when no listed flag is fully present in the value.
			throw new SqlProviderException(string.Format("Unsupported data type: {0}.", type));
		}

		/// <summary>
		/// Type.GetTypeCode returns Empty for null, so a null type gives Void; types whose code is
		/// Object, such as Nullable&lt;int&gt;, skip the switch and reach the checks below.
		/// </summary>
		internal static SqlDataType GetSqlDataType(Type type)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean:
					return SqlDataType.Bool;
				// Unsigned and character types go to the next signed category wide enough for
				// them, e.g. UInt16 to Short and UInt32 to Int.
				case TypeCode.Byte:
				case TypeCode.Char:
				case TypeCode.Int16:
				case TypeCode.SByte:
				case TypeCode.UInt16:
					return SqlDataType.Short;
				case TypeCode.DateTime:
					return SqlDataType.DateTime;
				case TypeCode.DBNull:
				case TypeCode.Empty:
					return SqlDataType.Void;
				case TypeCode.Decimal:
					return SqlDataType.Decimal;
				case TypeCode.Double:
				case TypeCode.Single:
					return SqlDataType.Double;
				case TypeCode.Int32:
				case TypeCode.UInt32:
					return SqlDataType.Int;
				case TypeCode.Int64:
				case TypeCode.UInt64:
					return SqlDataType.Long;
				case TypeCode.String:
					return SqlDataType.String;
			}

			if (type == typeof(Guid))
				return SqlDataType.Guid;

			if (type == typeof(Byte[]))
				return SqlDataType.Binary;

			// TimeSpan and DateTimeOffset are both mapped onto DateTime.
			if (type == typeof(TimeSpan))
				return SqlDataType.DateTime;

			if (type == typeof(DateTimeOffset))
				return SqlDataType.DateTime;

			// Any other type, nullable value types included, falls back to Object.
			return SqlDataType.Object;
		}

		internal static SqlDataType GetSqlDataType(D.DataType type)
		{
			switch (type)
			{
				case D.DataType.Void:
					return SqlDataType.Void;
				case D.DataType.Date:
					return SqlDataType.DateTime;
				case D.DataType.Double:
					return SqlDataType.Double;
				case D.DataType.Decimal:
					return SqlDataType.Decimal;
				case D.DataType.Int32:
					return SqlDataType.Int;
				case D.DataType.Bool:
					return SqlDataType.Bool;
				case D.DataType.String:
					return SqlDataType.String;
				case D.DataType.Binary:
					return SqlDataType.Binary;
				// Numeric and Orderable become the broader SqlDataType categories rather than one
				// concrete type.
				case D.DataType.Numeric:
					return SqlDataType.AnyNumeric;
				case D.DataType.Orderable:
					return SqlDataType.Orderable;
				default:
					// Any DataType not listed, rather than a fallback, makes this throw.
					throw new ArgumentOutOfRangeException("type");
			}
		}

		#endregion
	}
}
