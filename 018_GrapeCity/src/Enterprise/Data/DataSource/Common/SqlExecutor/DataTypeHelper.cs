/*
 * Infers and maps .NET types for the expressions of parsed SQL statements evaluated against a
 * DataColumnCollection. TypesPriority ranks each type by its TypeCode from GCTypes.Mappings, which
 * lets GetCompatibleType and GetArithmeticType pick the wider of two types. InferColumnType walks
 * an expression tree recursively. Columns resolve to their DataColumn type, literals through
 * GetLiteralValueAndType, parameters through their runtime value, functions through
 * GetFunctionReturnType and its per-category helpers, and binary operations through
 * DataTypeConverterMatrix. GetDbTypeFromType and GetTypeFromDbType translate between CLR types and
 * DbType values.
 */
using GrapeCity.Enterprise.Data.DataSource.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Data.DataSource.Common.Abstraction;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    public class DataTypeHelper
    {
        /// <summary>
        /// Shortest and longest text lengths that IsDateTimeFormat will try to parse; text outside
        /// this range is rejected before any parsing happens.
        /// </summary>
        public static readonly int DateTimeMinLength = 8; //'LENGTH("20180101")'

        public static readonly int DateTimeMaxLength = 64; //'LENGTH("2018-07-12 10:23:59.999 +0800")'

        /// <summary>
        /// Used by IsNumericType; byte, sbyte and bool are not in the list, so they do not count as
        /// numeric.
        /// </summary>
        public static Type[] NumericTypes = new Type[] { typeof(Int16), typeof(UInt16), typeof(Int32), typeof(UInt32), typeof(Int64), typeof(UInt64), typeof(Decimal), typeof(Single), typeof(double) };

        public static Type[] DateTimeTypes = new Type[] { typeof(DateTime), typeof(DateTimeOffset) };

        public static Type[] StringTypes = new Type[] { typeof(string), typeof(char[]) };

        /// <summary>
        /// This is built once, when the type is first used. A type missing from
        /// GCTypes.Mappings makes the lookups below throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<Type, int> TypesPriority = GCTypes.Mappings.ToDictionary(m => m.Key, m => m.Value.TypeCode);

        /// <summary>
        /// Returns the operand type with the higher TypeCode, and right when both rank the same. If
        /// one side is DBNull, the other side is returned, so a NULL literal never widens the
        /// result. If both sides are DBNull, the first branch returns right, which is DBNull.
        /// </summary>
        public static Type GetCompatibleType(Type left, Type right)
        {
            if (left == typeof(DBNull))
            {
                return right;
            }
            else if (right == typeof(DBNull))
            {
                return left;
            }
            else if (left == typeof(DBNull) && right == typeof(DBNull))
            {
                return typeof(DBNull);
            }

            return TypesPriority[left] > TypesPriority[right] ? left : right;
        }

        /// <summary>
        /// Types in the argument that are missing from TypesPriority are ignored. First throws
        /// InvalidOperationException when none of the types is known, and also when the sequence is
        /// empty.
        /// </summary>
        public static Type GetCompatibleType(IEnumerable<Type> types)
        {
            return TypesPriority.Where(t => types.Contains(t.Key)).OrderByDescending(t => t.Value).First().Key;
        }

        /// <summary>
        /// Promotes a type for arithmetic: a type ranked at or below int becomes int, one ranked at
        /// or below long becomes long, and any higher-ranked type is returned unchanged.
        /// </summary>
        public static Type GetArithmeticType(Type type)
        {
            var priority = TypesPriority[type];
            if (TypesPriority[typeof(int)] >= priority)
            {
                return typeof(int);
            }
            else if (TypesPriority[typeof(long)] >= priority)
            {
                return typeof(long);
            }

            return type;
        }

        public static ValueTuple<object, Type> GetLiteralValueAndType(LiteralValueExpression literal)
        {
            switch (literal.ValueType)
            {
                case LiteralValueType.Boolean:
                    // Convert.ToBoolean on a string accepts only "True" or "False", in any letter
                    // case, and throws FormatException otherwise.
                    return new ValueTuple<object, Type>(Convert.ToBoolean(literal.Value), typeof(bool));
                case LiteralValueType.Number:
                    // The narrowest type is tried first, and fractional numbers are parsed with the
                    // invariant culture. For
                    // example, "42" gives int, "3000000000" gives long and "1.5" gives double.
                    // Decimal is reached only when double parsing fails.
                    if (Int32.TryParse(literal.Value, out var intValue))
                    {
                        return new ValueTuple<object, Type>(intValue, typeof(int));
                    }
                    else if (Int64.TryParse(literal.Value, out var longValue))
                    {
                        return new ValueTuple<object, Type>(longValue, typeof(long));
                    }
                    else if (double.TryParse(literal.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var doubleValue))
                    {
                        return new ValueTuple<object, Type>(doubleValue, typeof(double));
                    }
                    else if (Decimal.TryParse(literal.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out var decimalValue))
                    {
                        return new ValueTuple<object, Type>(decimalValue, typeof(decimal));
                    }

                    // Reached only when the text parses as none of the four numeric types.
                    throw new InvalidOperationException("Invalid literal value type.");
                case LiteralValueType.String:
                    return new ValueTuple<object, Type>(literal.Value, typeof(string));
                case LiteralValueType.Blob:
                    // Blob literal text is stored as its UTF-8 bytes, so the value matches the
                    // reported byte[] type, which GetDbTypeFromType maps to Binary.
                    return new ValueTuple<object, Type>(Encoding.UTF8.GetBytes(literal.Value), typeof(byte[]));
                case LiteralValueType.Null:
                default:
                    // Null and any unlisted literal kind give DBNull, which GetCompatibleType then
                    // lets the other operand's type override.
                    return new ValueTuple<object, Type>(DBNull.Value, typeof(DBNull));
            }
        }

        /// <summary>
        /// Maps by exact type match, so nullable types such as int?, char, Guid and every other
        /// unlisted type fall through to DbType.String.
        /// </summary>
        public static DbType GetDbTypeFromType(Type type)
        {
            if (type == typeof(Boolean))
            {
                return DbType.Boolean;
            }
            else if (type == typeof(byte))
            {
                return DbType.Byte;
            }
            else if (type == typeof(sbyte))
            {
                return DbType.SByte;
            }
            else if (type == typeof(byte[]))
            {
                return DbType.Binary;
            }
            else if (type == typeof(short))
            {
                return DbType.Int16;
            }
            else if (type == typeof(ushort))
            {
                return DbType.UInt16;
            }
            else if (type == typeof(int))
            {
                return DbType.Int32;
            }
            else if (type == typeof(uint))
            {
                return DbType.UInt32;
            }
            else if (type == typeof(long))
            {
                return DbType.Int64;
            }
            else if (type == typeof(ulong))
            {
                return DbType.UInt64;
            }
            else if (type == typeof(decimal))
            {
                return DbType.Decimal;
            }
            else if (type == typeof(float))
            {
                return DbType.Single;
            }
            else if (type == typeof(double))
            {
                return DbType.Double;
            }
            else if (type == typeof(DateTime))
            {
                return DbType.DateTime;
            }
            else if (type == typeof(DateTimeOffset))
            {
                return DbType.DateTimeOffset;
            }
            else
            {
                return DbType.String;
            }
        }

        /// <summary>
        /// Reverses GetDbTypeFromType, but loses detail. Guid, Xml and the ANSI and fixed-length
        /// string kinds all become string. Date, Time and DateTime2 become DateTime, and Currency
        /// and VarNumeric become double. A round trip can therefore change the DbType; for example,
        /// Currency goes to double and comes back as Double. Unlisted kinds such as Object give
        /// object.
        /// </summary>
        public static Type GetTypeFromDbType(DbType dbType)
        {
            switch (dbType)
            {
                case DbType.AnsiString:
                case DbType.Guid:
                case DbType.String:
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                case DbType.Xml:
                    return typeof(string);
                case DbType.Binary:
                    return typeof(byte[]);
                case DbType.Int16:
                    return typeof(Int16);
                case DbType.Int32:
                    return typeof(Int32);
                case DbType.Int64:
                    return typeof(Int64);
                case DbType.UInt16:
                    return typeof(UInt16);
                case DbType.UInt32:
                    return typeof(UInt32);
                case DbType.UInt64:
                    return typeof(UInt64);
                case DbType.Date:
                case DbType.DateTime:
                case DbType.Time:
                case DbType.DateTime2:
                    return typeof(DateTime);
                case DbType.DateTimeOffset:
                    return typeof(DateTimeOffset);
                case DbType.Single:
                    return typeof(Single);
                case DbType.Currency:
                case DbType.Double:
                case DbType.VarNumeric:
                    return typeof(double);
                case DbType.Decimal:
                    return typeof(Decimal);
                case DbType.Boolean:
                    return typeof(bool);
                case DbType.Byte:
                    return typeof(byte);
                case DbType.SByte:
                    return typeof(sbyte);
                default:
                    return typeof(object);
            }
        }

        /// <summary>
        /// Quick test for text that looks like a date: the length must be from 8 to 64, then the
        /// text is tried with the current culture and next with the invariant culture. For example,
        /// "2018" fails on length alone, while "2018-07-12" is passed on to parsing.
        /// </summary>
        public static bool IsDateTimeFormat(string s)
        {
            return !string.IsNullOrEmpty(s) && s.Length >= DateTimeMinLength && s.Length <= DateTimeMaxLength &&
                (DateTime.TryParse(s, out var dateValue) || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue));
        }

        public static bool IsNumericType(Type type)
        {
            return NumericTypes.Contains(type);
        }

        /// <summary>
        /// COUNT is typed int; SUM, MAX, MIN and AVG take the type of their first argument, and
        /// other names give double. The argument is inferred with no parameter list, so a parameter
        /// inside it makes InferColumnType throw.
        /// </summary>
        public static System.Type GetAggregationFunctionReturnType(DataColumnCollection columns, FunctionExpression funcExpr)
        {
            switch (funcExpr.FunctionName.ToUpperInvariant())
            {
                case "COUNT":
                    return typeof(int);
                case "SUM":
                case "MAX":
                case "MIN":
                case "AVG":
                    return InferColumnType(columns, funcExpr.SubExpressions[0], null);
                default:
                    return typeof(double);
            }
        }

        /// <summary>
        /// ABS and POWER keep the type of their first argument, SIGN gives int, and any other maths
        /// function gives double.
        /// </summary>
        public static System.Type GetMathematicsFunctionReturnType(DataColumnCollection columns, FunctionExpression funcExpr)
        {
            switch (funcExpr.FunctionName.ToUpperInvariant())
            {
                case "ABS":
                case "POWER":
                    return InferColumnType(columns, funcExpr.SubExpressions[0], null);
                case "SIGN":
                    return typeof(int);
                default:
                    return typeof(double);
            }
        }

        /// <summary>
        /// INDEXOF and LEN give int, ISNULL takes the type of its first argument, and all other
        /// string functions give string.
        /// </summary>
        public static System.Type GetStringFunctionReturnType(DataColumnCollection columns, FunctionExpression funcExpr)
        {
            switch (funcExpr.FunctionName.ToUpperInvariant())
            {
                case "INDEXOF":
                case "LEN":
                    return typeof(int);
                case "ISNULL":
                    return InferColumnType(columns, funcExpr.SubExpressions[0], null);
                default:
                    return typeof(string);
            }
        }

        /// <summary>
        /// DATEDIFF gives double and DATEPART gives int; other date functions are typed DateTime.
        /// No column collection is taken, because no case looks at the arguments.
        /// </summary>
        public static System.Type GetDateTimeFunctionReturnType(FunctionExpression funcExpr)
        {
            switch (funcExpr.FunctionName.ToUpperInvariant())
            {
                case "DATEDIFF":
                    return typeof(double);
                case "DATEPART":
                    return typeof(int);
                default:
                    return typeof(DateTime);
            }
        }

        /// <summary>
        /// Looks the name up case-insensitively in the SqlConstants lists in this order:
        /// aggregation, mathematics, string, date-time. A name found in several lists uses the
        /// first match, and a name found in none throws.
        /// </summary>
        public static System.Type GetFunctionReturnType(DataColumnCollection columns, FunctionExpression funcExpr)
        {
            if (SqlConstants.AggregationFunctions.Contains(funcExpr.FunctionName, StringComparer.OrdinalIgnoreCase))
            {
                return GetAggregationFunctionReturnType(columns, funcExpr);
            }
            else if (SqlConstants.MathematicFunctions.Contains(funcExpr.FunctionName, StringComparer.OrdinalIgnoreCase))
            {
                return GetMathematicsFunctionReturnType(columns, funcExpr);
            }
            else if (SqlConstants.StringFunctions.Contains(funcExpr.FunctionName, StringComparer.OrdinalIgnoreCase))
            {
                return GetStringFunctionReturnType(columns, funcExpr);
            }
            else if (SqlConstants.DateTimeFunctions.Contains(funcExpr.FunctionName, StringComparer.OrdinalIgnoreCase))
            {
                return GetDateTimeFunctionReturnType(funcExpr);
            }

            throw new InvalidOperationException($"Not supported function '{funcExpr.FunctionName}' detected.");
        }

        /// <summary>
        /// parameters may be null, and in that case any parameter reference in the tree throws.
        /// </summary>
        public static Type InferColumnType(DataColumnCollection columns, IExpression expr, IEnumerable<GCDbParameter> parameters)
        {
            switch (expr.Type)
            {
                case ExpressionType.Operation:
                    {
                        var opExp = (OperationExpression)expr;
                        if (opExp.OperationType == OperationType.Unary)
                        {
                            // A unary operation keeps its operand's type, so -x has the type of x.
                            return InferColumnType(columns, opExp.SubExpressions[0], parameters);
                        }
                        if (opExp.Operator == "*" || opExp.Operator == "/")
                        {
                            // 乘,除法统一返还double类型
                            return typeof(double);
                        }
                        else if (opExp.Operator == "%")
                        {
                            // The remainder operator is always typed int, whatever the operand
                            // types are.
                            return typeof(int);
                        }
                        else
                        {
                            // Other binary operators, such as + and -, take the common type that
                            // DataTypeConverterMatrix picks for the two inferred operand types.
                            return DataTypeConverterMatrix.GetCompatibleTypeConverter(
                                InferColumnType(columns, opExp.SubExpressions[0], parameters),
                                InferColumnType(columns, opExp.SubExpressions[1], parameters)).Item2;
                        }
                    }
                case ExpressionType.Column:
                    {
                        var colExp = (ColumnExpression)expr;
                        if (colExp.IsExpression)
                        {
                            // A computed column takes the type of its inner expression instead of
                            // a table column's type.
                            return InferColumnType(columns, colExp.SubExpressions[0], parameters);
                        }
                        else
                        {
                            var column = columns[colExp.ColumnName];
                            // The string indexer of DataColumnCollection returns null for an
                            // unknown name, so a missing column is reported here by name.
                            if (column == null)
                            {
                                throw new InvalidOperationException($"Column '{colExp.ColumnName}' does not exists.");
                            }
                            return column.DataType;
                        }
                    }
                case ExpressionType.Function:
                    return GetFunctionReturnType(columns, (FunctionExpression)expr);
                case ExpressionType.LiteralValue:
                    var t = GetLiteralValueAndType((LiteralValueExpression)expr);
                    return t.Item2;
                case ExpressionType.Param:
                    {
                        var paramExpr = (ParamExpression)expr;
                        // Names are matched with ordinal, case-sensitive string equality, and the
                        // first match wins.
                        var param = parameters?.FirstOrDefault(p => p.ParameterName == paramExpr.ParamName);
                        if (param == null)
                        {
                            throw new Exception($"Parameter '{paramExpr.ParamName}' does not exist.");
                        }
                        // The type comes from the runtime value, so a null Value throws
                        // NullReferenceException and a DBNull value gives DBNull.
                        return param.Value.GetType();
                    }
                default:
                    // Any other kind of expression is typed as string.
                    return typeof(string);
            }
        }
    }
}
