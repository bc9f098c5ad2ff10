/*
 * Tracks one result column's boundary value for incremental updates. It reads the value at a fixed
 * index in each row and folds the values into a running extreme: the largest when ascending, the
 * smallest when descending. It encodes the final value as "typeCode:text" for storage. Decoding is
 * done by the function from IContextValueProviderBuilder.CreateDecoder, which parses the same
 * format.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator;
using GrapeCity.Enterprise.Data.DatasetManager.IncrementalUpdate.Service;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    internal class IncrementalUpdateContextProvider : IContextValueProvider
    {
        private readonly int _index;
        private readonly bool _isAscending;
        private readonly ColumnLogicalDataType _colType;
        /// <summary>
        /// Fixed in the constructor by the sort direction; Accumulate only calls it.
        /// </summary>
        private readonly Func<object, object, object> _compareFunction;

        public IncrementalUpdateContextProvider(int index, bool isAscending, ColumnLogicalDataType dataType, Type remoteDbDataType)
        {
            _isAscending = isAscending;
            _colType = dataType;
            _index = index;
            if (_isAscending)
            {
                // Ascending keeps the larger value: previous 5 and current 7 give 7, and equal
                // values keep previous. A null or DBNull current keeps previous, and a null
                // previous takes current. Both values must implement IComparable and be comparable
                // to each other, or the cast or CompareTo throws.
                _compareFunction =
                    (current, previous) =>
                    {
                        if (current == null || current == DBNull.Value) return previous;
                        if (previous == null || previous == DBNull.Value) return current;
                        return ((IComparable)current).CompareTo((IComparable)previous) > 0 ? current : previous;
                    };
            }
            else
            {
                // Descending keeps the smaller value: previous 5 and current 7 give 5, and equal
                // values return current. Null handling is the same as in the ascending case.
                _compareFunction =
                    (current, previous) =>
                    {
                        if (current == null || current == DBNull.Value) return previous;
                        if (previous == null || previous == DBNull.Value) return current;
                        return ((IComparable)current).CompareTo((IComparable)previous) > 0 ? previous : current;
                    };
            }
        }

        public object Accumulate(object previous, object current)
        {
            // The arguments are swapped relative to this method's parameters to match the lambdas'
            // (current, previous) order.
            return _compareFunction(current, previous);
        }

        public object Decode(string historicValue)
        {
            throw new NotImplementedException("Call IContextValueProviderBuilder.CreateDecoder instead.");
        }

        public string Encode(object accumulatedValue)
        {
            // Each case prefixes the value with its logical type's integer code and a colon. The
            // decoder splits on the first colon only, so text values may contain colons.
            switch (_colType)
            {
                case ColumnLogicalDataType.Number:
                    return $"{(int)ColumnLogicalDataType.Number}:{accumulatedValue}"; //0:numberstring
                case ColumnLogicalDataType.Text:
                    return $"{(int)ColumnLogicalDataType.Text}:{accumulatedValue}";   //1:text
                case ColumnLogicalDataType.DateTime:
                    // A DateTime keeps its Kind after an underscore, so a UTC value encodes as
                    // "<DateTime code>:<ticks>_Utc" and the decoder can restore the kind.
                    if (accumulatedValue is DateTime)    //2:ticks_Kind
                    {
                        var v = (DateTime)accumulatedValue;
                        return $"{(int)ColumnLogicalDataType.DateTime}:{v.Ticks}_{v.Kind}";
                    }
                    else if (accumulatedValue is DateTimeOffset)    //6:ticKs  UTCOffset latest value is recommend Zero
                    {
                        // A DateTimeOffset is stored as UTC ticks under the DateTimeOffset code
                        // rather than the DateTime code. Its offset is dropped, and it decodes
                        // with a zero offset at the same instant.
                        var v = (DateTimeOffset)accumulatedValue;
                        return $"{(int)ColumnLogicalDataType.DateTimeOffset}:{v.UtcTicks}";
                    }
                    else throw new NotSupportedException("Unrecognizable accumulatedValue datetime type.");
                case ColumnLogicalDataType.Date:
                    if (accumulatedValue is DateTime)      //3:ticks_Kind
                    {
                        var v = (DateTime)accumulatedValue;
                        return $"{(int)ColumnLogicalDataType.Date}:{v.Ticks}_{v.Kind}";
                    }
                    else if (accumulatedValue is DateTimeOffset)    //7:ticKs
                    {
                        var v = (DateTimeOffset)accumulatedValue;
                        return $"{(int)ColumnLogicalDataType.DateOffset}:{v.UtcTicks}";
                    }
                    else throw new NotSupportedException("Unrecognizable accumulatedValue date type.");
                case ColumnLogicalDataType.Boolean:
                    return $"{(int)ColumnLogicalDataType.Boolean}:{accumulatedValue}";  //4:True or 4:False
                case ColumnLogicalDataType.GUID:
                    return $"{(int)ColumnLogicalDataType.GUID}:{accumulatedValue}";  //5:136b6e5e-e8f0-4f29-9411-b63915f5fb95
                default:
                    throw new NotSupportedException("Unrecognizable accumulatedValue  column logical data type.");
            }
        }

        /// <summary>
        /// Returns the raw value at the index given at construction, which is the column's position
        /// in the row array.
        /// </summary>
        public object GetValue(object[] dataRow)
        {
            return dataRow[_index];
        }
    }
}
