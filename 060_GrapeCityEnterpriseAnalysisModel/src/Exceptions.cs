/*
 * Builds DirectQueryException objects for the JSON query engine, each with a fixed message, a
 * numeric ErrorCode and an ExceptionType. The methods only construct the exception, and callers
 * throw it. Unsupported-type and not-found cases use codes 78101 to 78112 and are marked
 * UserError. The row-limit case uses 78010, is marked OverflowException and carries its limit in
 * the exception's Data. MemoryFilterDataReader.Read throws the row-limit exception when the count
 * of filtered rows passes the configured maximum.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine
{
    /// <summary>
    /// Each factory returns a new instance, so a caller can set further properties on one exception
    /// without affecting another.
    /// </summary>
    internal class Exceptions
    {
        public static DirectQueryException CalcValueTypeNotSupported()
        {
            return new DirectQueryException("Calculated value type is not supported. ")
            {
                ErrorCode = 78101,
                ExceptionType = ExceptionType.UserError
            };
        }

        public static DirectQueryException AggregationTypeNotSupported()
        {
            return new DirectQueryException("Aggregation type is not supported. ")
            {
                ErrorCode = 78102,
                ExceptionType = ExceptionType.UserError
            };
        }

        public static DirectQueryException DateCalculationTypeNotSupported()
        {
            return new DirectQueryException("Date calculation type is not supported. ")
            {
                ErrorCode = 78103,
                ExceptionType = ExceptionType.UserError
            };
        }

        public static DirectQueryException CalcFilterTypeNotSupported()
        {
            return new DirectQueryException("Calculated filter type is not supported. ")
            {
                ErrorCode = 78104,
                ExceptionType = ExceptionType.UserError
            };
        }

        public static DirectQueryException FilterByTypeNotSupported()
        {
            return new DirectQueryException("Filter type is not supported. ")
            {
                ErrorCode = 78105,
                ExceptionType = ExceptionType.UserError
            };
        }

        public static DirectQueryException SubColumnTypeNotSupported()
        {
            return new DirectQueryException("Sub column type is not supported. ")
            {
                ErrorCode = 78106,
                ExceptionType = ExceptionType.UserError
            };
        }

        public static DirectQueryException PivotElementTypeNotSupported()
        {
            return new DirectQueryException("Pivot element type is not supported. ")
            {
                ErrorCode = 78107,
                ExceptionType = ExceptionType.UserError
            };
        }

        /// <summary>
        /// The method takes no arguments, so the caller compares the dimension and order counts
        /// before asking for this exception.
        /// </summary>
        public static DirectQueryException DimensionsAndOrdersAmountInconsistentException()
        {
            return new DirectQueryException("Dimensions and orders amount is inconsistent. ")
            {
                ErrorCode = 78108,
                ExceptionType = ExceptionType.UserError
            };
        }

        public static DirectQueryException OrderByTypeNotSupported()
        {
            return new DirectQueryException("Order by type is not supported. ")
            {
                ErrorCode = 78109,
                ExceptionType = ExceptionType.UserError
            };
        }

        public static DirectQueryException QueryColumnNotFound()
        {
            return new DirectQueryException("Query column is not found. ")
            {
                ErrorCode = 78110,
                ExceptionType = ExceptionType.UserError
            };
        }

        /// <summary>
        /// Both names are interpolated into the message: className "PivotTableBuilder" with
        /// functionName "Build" gives "Function Build in PivotTableBuilder class is not
        /// implemented. ".
        /// </summary>
        public static DirectQueryException NotImplementedException(string className, string functionName)
        {
            return new DirectQueryException($"Function {functionName} in {className} class is not implemented. ")
            {
                ErrorCode = 78111,
                ExceptionType = ExceptionType.UserError
            };
        }

        /// <summary>
        /// The DayOfWeek value is rendered by its enum name, so DayOfWeek.Wednesday yields "The
        /// first day of week is Wednesday, the week type is not supported. ".
        /// </summary>
        public static DirectQueryException WeekTypeNotSupported(DayOfWeek dayOfWeek)
        {
            return new DirectQueryException($"The first day of week is {dayOfWeek}, the week type is not supported. ")
            {
                ErrorCode = 78112,
                ExceptionType = ExceptionType.UserError
            };
        }
        /// <summary>
        /// Unlike the other factories, this one uses the 78010 code and the OverflowException type,
        /// marking a data-volume limit instead of an unsupported input.
        /// </summary>
        public static DirectQueryException ExceedMaxAggregatePoint(long maxQueryDataRow)
        {
            var e = new DirectQueryException("The amount of returned data rows exceeds the MaxQueryDataRows limit ({maxQueryDataRow}).")
            {
                ErrorCode = 78010,
                ExceptionType = ExceptionType.OverflowException
            };
            // Stores the limit under the key MaxQueryDataRows so handlers can read the number
            // without parsing the message. Data.Add throws on a duplicate key, which cannot occur
            // on this new instance.
            e.Data.Add("MaxQueryDataRows", maxQueryDataRow);
            return e;
        }
    }
}
