/*
 * Stores named SQL parameter values with their types in one dictionary whose keys ignore case, and
 * hands them out through a lookup delegate. Each constructor fills that dictionary from a
 * different source. Plain strings are typed as string. Object values and DbParameter values are
 * typed by their runtime type, or as object when the value is null. FuncGetParamValueAndType reads
 * only that dictionary and throws a GcException that lists every known name when a name is
 * missing.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    /// <summary>
    /// Sql中的变量上下文
    /// </summary>
    public class ParameterContext
    {
        /// <summary>
        /// 参数集合
        /// </summary>
        private Dictionary<string, (object value, Type type)> _parameters;
        /// <summary>
        /// 构造函数，提供sql自定义参数集合
        /// </summary>
        /// <param name="parameters"></param>
        public ParameterContext(Dictionary<string, string> parameters)
        {
            // Null or empty input gives an empty map that ignores case. ToDictionary throws
            // ArgumentException when two keys differ only in case, for example "Id" and "ID".
            if (parameters == null || !parameters.Any())
                _parameters = new Dictionary<string, (object value, Type type)>(StringComparer.InvariantCultureIgnoreCase);
            else
                _parameters = parameters.ToDictionary(p => p.Key, p => ((object)p.Value, typeof(string)), StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 构造函数，提供sql自定义参数集合
        /// </summary>
        /// <param name="parameters"></param>
        public ParameterContext(Dictionary<string, object> parameters)
        {
            // Values keep their runtime type as given; a null value is typed as object.
            if (parameters == null || !parameters.Any())
                _parameters = new Dictionary<string, (object value, Type type)>(StringComparer.InvariantCultureIgnoreCase);
            else
                _parameters = parameters.ToDictionary(p => p.Key, p =>
                (p.Value, p.Value?.GetType() ?? typeof(object))
                , StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 构造函数，提供sql自定义参数的集合
        /// </summary>
        /// <param name="parameters"></param>
        public ParameterContext(IEnumerable<DbParameter> parameters)
        {
            // The map is created before the null check, so a null or empty sequence still leaves a
            // usable empty map.
            _parameters = new Dictionary<string, (object value, Type type)>(StringComparer.InvariantCultureIgnoreCase);

            if (parameters != null && parameters.Any())
            {
                foreach (var param in parameters)
                {
                    // Names compare without case, so "@p" followed by "@P" is a duplicate and
                    // raises GcException carrying that name.
                    if (!_parameters.ContainsKey(param.ParameterName))
                        _parameters.Add(param.ParameterName, (param.Value, param.Value?.GetType() ?? typeof(object)));
                    else
                        throw new GcException(GcErrorCode.SQL_ERROR_CUSTOM_PARAMETER_NAME_DUPLICATED)
                            .AddInfo("ParameterName", param.ParameterName);
                }
            }
        }

        /// <summary>
        /// 用于获取参数值和类型的函数
        /// </summary>
        public Func<string, (object value, Type type)> FuncGetParamValueAndType => paramName =>
        {
            // The lookup ignores case, so "userid" finds a value stored under "UserId".
            if (!_parameters.TryGetValue(paramName, out var paramValueAndType))
            {
                // The error carries all known names joined with commas, to show which names were
                // valid.
                throw new GcException(GcErrorCode.SQL_ERROR_CUSTOM_PARAMETER_NAME_NOT_FOUND)
                    .AddInfo("ParameterName", paramName)
                    .AddInfo("AvailableParameterNames", string.Join(",", _parameters.Keys.ToList()));
            }

            // The stored value and type are returned as a pair, with nothing converted.
            return paramValueAndType;
        };
    }
}
