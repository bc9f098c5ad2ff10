/*
 * Translates Elasticsearch field type names into CLR column types. It also converts a cell value
 * when a pair of source and target types needs special handling. Lookup ignores case, and any type
 * name not listed, such as keyword or text, maps to string.
 */
using Nest;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;

namespace GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL.Internal
{
    internal class FieldTypeMapping
    {
        /// <summary>
        /// Several types appear both with and without underscores, so both spellings resolve:
        /// half_float and halffloat both give float.
        /// </summary>
        private static Dictionary<string, Type> mappings = new Dictionary<string, Type>()
        {
            { "binary", typeof(string)},
            { "date", typeof(DateTime) },
            { "date_nanos", typeof(DateTime) },
            { "datenanos", typeof(DateTime) },
            { "boolean", typeof(bool) },
            { "integer", typeof(int) },
            { "long", typeof(long) },
            { "unsigned_long", typeof(ulong) },
            { "unsignedlong", typeof(ulong) },
            { "short", typeof(short) },
            { "byte", typeof(byte) },
            { "float",typeof(float) },
            { "half_float",typeof(float) },
            { "halffloat",typeof(float) },
            { "scaled_float",typeof(float) },
            { "scaledfloat",typeof(float) },
            { "double",typeof(double) }
        };

        /// <summary>
        /// The name is lowercased before lookup, so Date and DATE both give DateTime. A null name
        /// throws.
        /// </summary>
        public static Type GetType(string name)
        {
            if (mappings.TryGetValue(name.ToLower(), out Type type))
            {
                return type;
            }
            else
            {
                return typeof(string);
            }
        }

        /// <summary>
        /// Only the long-to-double pair is handled. The long is printed and parsed back, so 42L
        /// becomes 42.0. A value that is not actually a long is returned unchanged.
        /// </summary>
        private static readonly Dictionary<(Type From, Type To), Func<object, object>> _specialConverters = new Dictionary<(Type, Type), Func<object, object>>()
        {
            { (typeof(long), typeof(double)),cell=>{
                if(cell is long data){
                    if(double.TryParse(data.ToString(),out var realData)){
                        return realData;
                    }
                }
                return cell;
            }}
        };

        /// <summary>
        /// If either type is null, or the pair has no converter, the value is returned unchanged.
        /// </summary>
        public static object ConvertSpecialValue(Type from, Type to, object value)
        {
            if (from == null || to == null)
            {
                return value;
            }

            if (_specialConverters.TryGetValue((from, to), out var specialConveter))
            {
                return specialConveter(value);
            }
            return value;
        }
    }
}
