/*
 * A DbParameterCollection that accepts only GCDbParameter instances and keeps their names unique
 * under case-insensitive comparison. Parameters live in a private list in insertion order. Adds
 * and inserts give unnamed parameters a generated "@ParamN" name and reject duplicates. Name
 * lookups first normalize the key with the same trim-and-prefix rule GCDbParameter applies, so
 * "id" and "@ID" find the same entry. Index and name setters replace an entry in place and keep
 * its position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Parameter
{
    public class GCDbParameterCollection : DbParameterCollection
    {
        private const string DefaultParamName = "@Param";
        private IList<GCDbParameter> _parameters;

        public GCDbParameterCollection()
        {
            _parameters = new List<GCDbParameter>();
        }

        /// <summary>
        /// The indexers are redeclared with new, but both route to the same GetParameter and
        /// SetParameter overrides that the base indexers use.
        /// </summary>
        public new DbParameter this[int index]
        {
            get { return GetParameter(index); }
            set { SetParameter(index, value); }
        }

        public new DbParameter this[string paramName]
        {
            get { return GetParameter(paramName); }
            set { SetParameter(paramName, value); }
        }

        public override int Count => _parameters.Count;

        public override object SyncRoot => this;

        /// <summary>
        /// Recomputed from the list on every read, so it always reflects the current names.
        /// </summary>
        private IEnumerable<string> ParamNames => _parameters.Select(p => p.ParameterName);

        /// <summary>
        /// 生成默认参数名称
        /// </summary>
        private string GenerateParamName()
        {
            // Counts up from 1 until a name is free, e.g. with @Param1 and @Param2 taken (in any
            // casing) it returns @Param3. Gaps are reused, so with only @Param2 present it returns
            // @Param1.
            var index = 1;
            while (ParamNameAlreadyExists($"{DefaultParamName}{index}"))
            {
                index++;
            }
            return $"{DefaultParamName}{index}";
        }

        /// <summary>
        /// 统一参数名称处理
        /// </summary>
        /// <param name="paramName"></param>
        private string HandleParamName(string paramName)
        {
            // Null, empty or whitespace-only names map to null. Other names are trimmed and get a
            // leading "@" when missing, so " id " becomes "@id". This matches how GCDbParameter
            // stores names, so lookups compare like with like.
            if (string.IsNullOrEmpty(paramName))
            {
                return null;
            }

            paramName = paramName.Trim();
            if (string.IsNullOrEmpty(paramName))
            {
                return null;
            }

            if (!paramName.StartsWith("@"))
            {
                paramName = "@" + paramName;
            }
            return paramName;
        }

        /// <summary>
        /// 判定参数名称是否已存在
        /// </summary>
        private bool ParamNameAlreadyExists(string paramName)
        {
            // Comparison ignores case, so "@ID" matches a stored "@id".
            return ParamNames.Contains(paramName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 校验参数索引
        /// </summary>
        /// <param name="index"></param>
        private void CheckIndex(int index)
        {
            // Valid indexes run from 0 to Count - 1; a failure throws InvalidOperationException
            // here, while SetParameter(int) throws IndexOutOfRangeException instead.
            if (index < 0 || index >= _parameters.Count)
            {
                throw new InvalidOperationException("Index out of range.");
            }
        }

        /// <summary>
        /// 校验参数名称。参数为空时，生成默认名称；否则名称不能重复
        /// </summary>
        /// <param name="param"></param>
        private void CheckParamName(DbParameter param)
        {
            // GCDbParameter stores blank names as empty, so a parameter added without a name gets
            // a generated one here; this changes the caller's parameter object.
            if (string.IsNullOrEmpty(param.ParameterName))
            {
                param.ParameterName = GenerateParamName();
                return;
            }

            // The check runs against the current list, so the parameter must not already be in it;
            // that is why both setters remove the old entry before calling this.
            if (ParamNameAlreadyExists(param.ParameterName))
            {
                throw new InvalidOperationException("Parameter '" + param.ParameterName + "' already exist.");
            }
        }

        /// <summary>
        /// 校验是否属于 GCDbParameter 参数
        /// </summary>
        /// <param name="value"></param>
        private void CheckIsParam(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            if (!(value is GCDbParameter))
            {
                throw new ArgumentException("Invalid parameter type.", "value");
            }
        }

        public override int Add(object value)
        {
            CheckIsParam(value);

            var param = value as GCDbParameter;

            CheckParamName(param);

            // The returned index is the new item's position, which equals the count before adding.
            var index = _parameters.Count;
            _parameters.Add(param);

            return index;
        }

        public override void AddRange(Array array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Length == 0)
            {
                return;
            }

            // Cast is deferred, so an element that is not a GCDbParameter throws
            // InvalidCastException only when the sequence is enumerated below.
            var parameters = array.Cast<GCDbParameter>();

            // Rejects the whole batch before adding anything if any incoming name already exists
            // in the collection, ignoring case. Duplicates within the array itself are caught only
            // by CheckParamName in the loop.
            if (_parameters.Any(p1 => parameters.Any(p2 => p1.ParameterName.Equals(p2.ParameterName, StringComparison.OrdinalIgnoreCase))))
            {
                throw new InvalidOperationException("Duplicate parameter name found.");
            }

            // Elements are checked and added one at a time, so a name added or generated for one
            // element is seen when checking the next.
            foreach (var p in parameters)
            {
                CheckParamName(p);

                _parameters.Add(p);
            }
        }

        public override void Clear()
        {
            _parameters.Clear();
        }

        public override bool Contains(string paramName)
        {
            paramName = HandleParamName(paramName);

            // A blank name returns false here, while IndexOf(string) and GetParameter(string)
            // throw for it.
            return !string.IsNullOrEmpty(paramName)
                    && ParamNameAlreadyExists(paramName);
        }

        public override bool Contains(object value)
        {
            CheckIsParam(value);

            // Matches by the parameter object itself, not by its name.
            return _parameters.Contains(value);
        }

        public override void CopyTo(Array array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            // An empty target array makes the call return without copying, even when the
            // collection has items.
            if (array.Length == 0)
            {
                return;
            }

            // Items are written in order starting at the index, e.g. [a, b] at 0 fills slots 0
            // and 1.
            for (int i = 0; i < _parameters.Count; i++)
            {
                array.SetValue(_parameters[i], index + i);
            }
        }

        public override IEnumerator GetEnumerator()
        {
            return _parameters.GetEnumerator();
        }

        public override int IndexOf(object value)
        {
            CheckIsParam(value);

            return _parameters.IndexOf(value as GCDbParameter);
        }

        public override int IndexOf(string parameterName)
        {
            parameterName = HandleParamName(parameterName);
            // A blank name throws; a name that is not found returns -1.
            if (string.IsNullOrEmpty(parameterName))
            {
                throw new InvalidOperationException("Parameter name can not be empty.");
            }

            for (int i = 0; i < Count; i++)
            {
                if (_parameters[i].ParameterName.Equals(parameterName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        public override void Insert(int index, object value)
        {
            CheckIsParam(value);

            var param = value as GCDbParameter;

            CheckParamName(param);

            // Out-of-range indexes are clamped rather than rejected: -3 inserts at 0, and Count +
            // 5 appends at the end.
            index = index < 0 ? 0 : index > Count ? Count : index;

            _parameters.Insert(index, param);
        }

        public override void Remove(object value)
        {
            CheckIsParam(value);

            // Removing a parameter that is not in the list does nothing.
            _parameters.Remove(value as GCDbParameter);
        }

        public override void RemoveAt(int index)
        {
            CheckIndex(index);

            _parameters.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            // A blank name throws from GetParameter; an unknown name is ignored.
            var param = GetParameter(parameterName);
            if (param != null)
            {
                _parameters.Remove(param as GCDbParameter);
            }
        }

        protected override DbParameter GetParameter(int index)
        {
            CheckIndex(index);

            return _parameters.ElementAt(index);
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            parameterName = HandleParamName(parameterName);
            if (string.IsNullOrEmpty(parameterName))
            {
                throw new InvalidOperationException("Parameter name can not be empty.");
            }

            // Returns null when no entry has the name.
            return _parameters.FirstOrDefault(p => p.ParameterName.Equals(parameterName, StringComparison.OrdinalIgnoreCase));
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            parameterName = HandleParamName(parameterName);
            if (string.IsNullOrEmpty(parameterName))
            {
                throw new InvalidOperationException("Parameter name can not be empty.");
            }

            CheckIsParam(value);

            var param = value as GCDbParameter;

            // When no entry has this name, the call returns without doing anything, so the string
            // indexer cannot add new entries.
            var index = IndexOf(parameterName);
            if (index >= 0)
            {
                // The replacement may rename the slot; a new name is refused only when another
                // entry already holds it. E.g. replacing "@a" with a parameter named "@b" throws
                // if "@b" exists, while "@A" is accepted. A blank name passes and gets a generated
                // one below.
                var paramName = HandleParamName(param.ParameterName);
                if (!parameterName.Equals(paramName, StringComparison.OrdinalIgnoreCase) && ParamNameAlreadyExists(paramName))
                {
                    throw new InvalidOperationException("Parameter '" + param.ParameterName + "' already exists.");
                }

                // Removing first keeps the slot's own name from counting as a duplicate; the new
                // parameter then goes back in at the same index.
                _parameters.RemoveAt(index);

                CheckParamName(param);

                _parameters.Insert(index, param);
            }
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            // An out-of-range index throws IndexOutOfRangeException here, while Insert clamps it
            // instead.
            if (index >= 0 && index < _parameters.Count)
            {
                CheckIsParam(value);

                var param1 = _parameters.ElementAt(index);
                var param2 = value as GCDbParameter;

                // A name differing from the replaced entry's, ignoring case, must not already
                // exist elsewhere; keeping the same name is always accepted.
                if (!param1.ParameterName.Equals(param2.ParameterName, StringComparison.OrdinalIgnoreCase)
                    && ParamNameAlreadyExists(param2.ParameterName))
                {
                    throw new InvalidOperationException("Parameter '" + param2.ParameterName + "' already exists.");
                }

                _parameters.RemoveAt(index);

                CheckParamName(param2);

                _parameters.Insert(index, param2);
                return;
            }

            throw new IndexOutOfRangeException();
        }
    }
}
