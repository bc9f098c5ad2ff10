/*
 * Factory methods that build DirectQueryException objects for the JSON-to-DAX conversion, each
 * with a fixed ErrorCode from 78201 to 78212 and an ExceptionType. Nothing is thrown here: callers
 * throw the returned object, as the visitor does with throw
 * Exceptions.DaxElementTypeNotSupported(). All codes are marked User except the row-limit one,
 * which is marked Exceed. Some methods also copy their arguments into the exception's Data
 * dictionary under fixed keys, so handlers can read those values without parsing the message.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// Holds no state; every member is static and builds a new exception on each call.
    /// </summary>
    class Exceptions
    {
        /// <summary>
        /// 计算值的数据类型不支持 78201
        /// </summary>
        public static DirectQueryException CalcValueTypeNotSupported()
        {
            // The message names no rejected value, so only the number 78201 tells this case apart
            // from the other "not supported" errors.
            return new DirectQueryException("Calculated value type is not supported. ")
                { ErrorCode = 78201, ExceptionType = ExceptionType.User };
        }

        /// <summary>
        /// 汇总类型不支持 78202
        /// </summary>
        public static DirectQueryException AggregationTypeNotSupported()
        {
            return new DirectQueryException("Aggregation type is not supported. ")
                { ErrorCode = 78202, ExceptionType = ExceptionType.User };
        }
        /// <summary>
        /// 过滤类型不支持 78203
        /// </summary>
        public static DirectQueryException FilterByTypeNotSupported()
        {
            return new DirectQueryException("Filter type is not supported. ")
                { ErrorCode = 78203, ExceptionType = ExceptionType.User };
        }

        /// <summary>
        /// Dax元素类型不支持 78204
        /// </summary>
        public static DirectQueryException DaxElementTypeNotSupported()
        {
            return new DirectQueryException("Dax element type is not supported. ")
                { ErrorCode = 78204, ExceptionType = ExceptionType.User };
        }

        /// <summary>
        /// 没有找到指定的列 78205
        /// </summary>
        public static DirectQueryException AttributeNotFound()
        {
            // Shares its name with the two-argument overload below but uses a different code: this
            // one (78205) carries no table or column, while the overload uses 78212 and fills
            // Data.
            return new DirectQueryException("This current custom attribute is not found. ")
            { ErrorCode = 78205, ExceptionType = ExceptionType.User };
        }

        /// <summary>
        /// 提示用户列名和表达式的数量不一致 78206
        /// </summary>
        public static DirectQueryException NamesAndExpressionsAmountInconsistentException()
        {
            return new DirectQueryException("Names and expressions amount is inconsistent. ")
            { ErrorCode = 78206, ExceptionType = ExceptionType.User };
        }

        /// <summary>
        /// 排序类型不支持 78207
        /// </summary>
        public static DirectQueryException OrderByTypeNotSupported()
        {
            return new DirectQueryException("Order by type is not supported. ")
                { ErrorCode = 78207, ExceptionType = ExceptionType.User };
        }

        /// <summary>
        /// 周类型不支持 78208
        /// </summary>
        public static DirectQueryException WeekTypeNotSupported(DayOfWeek dayOfWeek)
        {
            // The day is shown by its enum name, e.g. DayOfWeek.Monday gives "The first day of
            // week is Monday, ...". Nothing is added to Data.
            return new DirectQueryException($"The first day of week is {dayOfWeek}, the week type is not supported. ")
                { ErrorCode = 78208, ExceptionType = ExceptionType.User };
        }

        /// <summary>
        /// 提交的查询大于MaxQueryDataRow 78209
        /// </summary>
        public static DirectQueryException ExceedMaxAggregatePoint(long maxQueryDataRow)
        {
            // The limit goes both into the message through string.Format, e.g. 10000 gives
            // "...limit (10000).", and into Data as a long under "MaxQueryDataRows".
            return new DirectQueryException(
                    string.Format("The amount of returned data rows exceeds the MaxQueryDataRows limit ({0}).",
                        maxQueryDataRow)) { ErrorCode = 78209, ExceptionType = ExceptionType.Exceed, Data = { { "MaxQueryDataRows", maxQueryDataRow } } };
        }

        /// <summary>
        /// 用户不可以使用该聚合函数类型 | 联合窗口函数 来建立计算列 78210
        /// </summary>
        public static DirectQueryException CalculatedColumnUseAggregationFunctionsOrCombinationWindowFunction(string type, string functionName)
        {
            // Both arguments are joined into the message, e.g. "aggregation" and "SUM" give "User
            // couldn't use this aggregation function(SUM) ...". Only functionName is stored in
            // Data.
            return new DirectQueryException("User couldn't use this " + type + $" function({functionName}) to create a calculated column.")
            { ErrorCode = 78210, ExceptionType = ExceptionType.User, Data = { { "FunctionName", functionName } } };
        }

        /// <summary>
        /// 用户建立计算列时使用了不存在的表格 78211
        /// </summary>
        public static DirectQueryException EntityNotFound(string tableName)
        {
            return new DirectQueryException("Entity " + tableName + " doesn't exist.")
            { ErrorCode = 78211, ExceptionType = ExceptionType.User, Data = { { "TableName", tableName } } };
        }

        /// <summary>
        /// 用户建立计算列时使用了该表格中不存在的列 78212
        /// </summary>
        public static DirectQueryException AttributeNotFound(string tableName, string columnName)
        {
            // Both names go into Data, but the message puts the column first and the table second.
            return new DirectQueryException("Attribute " + columnName + " doesn't exist in entity " + tableName + ".")
            { ErrorCode = 78212, ExceptionType = ExceptionType.User, Data = { { "TableName", tableName }, { "ColumnName", columnName } } };
        }
    }
}
