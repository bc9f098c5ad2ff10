using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    /// <summary>
    /// A collection of <see cref="StreamDataParameter"/> objects.
    /// </summary>
    internal class StreamDataParameterCollection : DbParameterCollection
    {
        /// <summary>
        /// Only exact StreamDataParameter instances are accepted. CheckType compares types exactly,
        /// so derived types are rejected.
        /// </summary>
        private static readonly Type PARAM_TYPE = typeof(StreamDataParameter);

        private OrderedDictionary _parameterDict =
            new OrderedDictionary(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Exposed only through SyncRoot. No method in this class takes this lock.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Unnamed parameters get Param1, Param2 and so on (see AssignName).
        /// </summary>
        private const string DEFAULT_NAME = "Param";

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamDataParameterCollection"/> class.
        /// </summary>
        public StreamDataParameterCollection()
        {
        }

        /// <summary>
        /// Gets the number of <see cref="StreamDataParameter"/> objects in the collection.
        /// </summary>
        /// <returns>
        /// The number of <see cref="StreamDataParameter"/> objects in the collection.
        /// </returns>
        /// <filterpriority>1</filterpriority>
        public override int Count => _parameterDict.Count;

        /// <summary>
        /// Gets an object that can be used to synchronize access to the <see cref="T:System.Data.Common.DbParameterCollection"/>.
        /// </summary>
        /// <returns>
        /// An object that can be used to synchronize access to the <see cref="T:System.Data.Common.DbParameterCollection"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override object SyncRoot => _lock;

        /// <summary>
        /// Adds the specified <see cref="StreamDataParameter"/> object to the <see cref="StreamDataParameterCollection"/>.
        /// </summary>
        /// <param name="value">The <see cref="StreamDataParameter"/> to add to the collection.</param>
        /// <returns>The index of the new <see cref="StreamDataParameter"/> object.</returns>
        public override int Add(object value)
        {
            // AssignName rewrites the parameter's own name before that name becomes the key.
            CheckType(value);

            var param = value as StreamDataParameter;
            AssignName(param);

            // A duplicate name throws inside AssignName before this Add runs, so nothing is
            // replaced.
            _parameterDict.Add(param.ParameterName, param);

            return _parameterDict.Count - 1;
        }

        /// <summary>
        /// Adds an array of values to the end of the <see cref="T:System.Data.Common.DbParameterCollection"/>.
        /// </summary>
        /// <param name="values">An array of values of type <see cref="StreamDataParameter"/> to add to the collection.</param>
        public override void AddRange(Array values)
        {
            // A null or empty array is a no-op. A duplicate partway through throws after the
            // earlier entries have already been added.
            if (values != null && values.Length > 0)
            {
                foreach (var v in values)
                {
                    Add(v);
                }
            }
        }

        /// <summary>
        /// Removes all values from the <see cref="StreamDataParameterCollection"/>.
        /// </summary>
        public override void Clear() => _parameterDict.Clear();

        /// <summary>
        /// Gets a value indicating whether a <see cref="StreamDataParameter"/> object with the specified value is in the collection.
        /// </summary>
        /// <param name="value"> Specifies a <see cref="StreamDataParameter"/> object.</param>
        /// <returns>true if the collection contains the specified <see cref="StreamDataParameter"/> object; otherwise false.</returns>
        public override bool Contains(object value) => IndexOf(value) != -1;

        /// <summary>
        /// Gets a value indicating whether a <see cref="StreamDataParameter"/> object with the specified name exists in the collection.
        /// </summary>
        /// <param name="value"> Specifies the name of a <see cref="StreamDataParameter"/> object.</param>
        /// <returns>true if the collection contains the item; otherwise, false.</returns>
        public override bool Contains(string value) => _parameterDict.Contains(RemovePrefix(value));

        /// <summary>
        /// Copies Sets.Parameter elements from the DbParameterCollection to the specified
        /// array.
        /// </summary>
        /// <param name="array">
        /// An System.Array to copy the System.Data.Common.DbParameter objects to.
        /// </param>
        /// <param name="index">An integer that represents the location to start the copy operation.</param>
        public override void CopyTo(Array array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("Array is null.", nameof(array));
            }

            if (array.Length == 0)
            {
                return;
            }

            _parameterDict.Values.CopyTo(array, index);
        }

        /// <returns>An System.Collections.IEnumerator.</returns>
        /// <filterpriority>1</filterpriority>
        public override IEnumerator GetEnumerator() => _parameterDict.Values.GetEnumerator();

        /// <summary>
        /// Gets the location of a <see cref="StreamDataParameter"/> object in the <see
        /// cref="StreamDataParameterCollection"/>.
        /// </summary>
        /// <param name="value">Specifies a <see cref="StreamDataParameter"/> object.</param>
        /// <returns>The index of the specified <see cref="StreamDataParameter"/> object, or -1 if the parameter is not in the collection.</returns>
        public override int IndexOf(object value)
        {
            // A null or foreign-typed argument throws here rather than returning -1. The same
            // applies to Contains(object) and Remove(object).
            CheckType(value);

            for (var i = 0; i < _parameterDict.Count; i++)
            {
                // StreamDataParameter does not override Equals, so this matches by reference, not
                // by name or value.
                if (value.Equals(_parameterDict[i]))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Gets the location of a <see cref="StreamDataParameter"/> object with a specific name in the <see
        /// cref="StreamDataParameterCollection"/>.
        /// </summary>
        /// <param name="parameterName">Specifies the name of the <see cref="StreamDataParameter"/> object.</param>
        /// <returns>The zero-based location of the specified <see cref="StreamDataParameter"/> parameter.</returns>
        public override int IndexOf(string parameterName)
        {
            // Strips '@' so lookups match stored keys. A null or whitespace name throws instead of
            // returning -1.
            var name = RemovePrefix(parameterName);
            for (var i = 0; i < _parameterDict.Count; i++)
            {
                if (StringComparer.InvariantCultureIgnoreCase.Equals((_parameterDict[i] as DbParameter)?.ParameterName, name))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Inserts a <see cref="StreamDataParameter"/> object in the <see cref="StreamDataParameterCollection"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="value">The <see cref="StreamDataParameter"/> object to insert into the collection.</param>
        public override void Insert(int index, object value)
        {
            CheckType(value);

            var param = value as StreamDataParameter;
            AssignName(param);

            // The index is clamped to [0, Count], so an out-of-range insert lands at either end
            // instead of throwing.
            _parameterDict.Insert(index < 0 ? 0 : index > Count ? Count : index, param.ParameterName, param);
        }

        /// <summary>
        /// Removes the specified <see cref="StreamDataParameter"/> object from the collection.
        /// </summary>
        /// <param name="value">The <see cref="StreamDataParameter"/> object from the collection.</param>
        public override void Remove(object value)
        {
            var index = IndexOf(value);
            if (index != -1)
            {
                _parameterDict.RemoveAt(index);
            }
        }

        /// <summary>
        /// Removes the <see cref="StreamDataParameter"/> object at the specified from the collection.
        /// </summary>
        /// <param name="index">The index where the <see cref="StreamDataParameter"/> object is located.</param>
        public override void RemoveAt(int index)
        {
            // Not clamped. An out-of-range index throws from the underlying dictionary.
            _parameterDict.RemoveAt(index);
        }

        /// <summary>
        /// Removes the <see cref="StreamDataParameter"/> object with the specified name from the collection.
        /// </summary>
        /// <param name="parameterName">The name of the <see cref="StreamDataParameter"/> object to remove.</param>
        public override void RemoveAt(string parameterName) => _parameterDict.Remove(RemovePrefix(parameterName));

        /// <summary>
        /// Gets the parameter at the specified index.
        /// </summary>
        /// <param name="index">
        /// The index.
        /// </param>
        /// <returns>
        /// The System.Data.Common.DbParameter at the specified index.
        /// </returns>
        protected override DbParameter GetParameter(int index) => _parameterDict[index] as StreamDataParameter;

        /// <summary>
        /// Gets the parameter with the specified name.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter.
        /// </param>
        /// <returns>
        /// The System.Data.Common.DbParameter with the specified name.
        /// </returns>
        protected override DbParameter GetParameter(string parameterName) =>
            _parameterDict[RemovePrefix(parameterName)] as StreamDataParameter;

        /// <summary>
        /// Sets the <see cref="StreamDataParameter"/> object at the specified index to a new value.
        /// </summary>
        /// <param name="index">The index where the <see cref="StreamDataParameter"/> object is located.</param>
        /// <param name="value">
        /// The value to assign.
        /// </param>
        protected override void SetParameter(int index, DbParameter value)
        {
            // Removing first frees the old name. Inserting first would throw a duplicate-name
            // error whenever the replacement reuses that name.
            RemoveAt(index);
            Insert(index, value);
        }

        /// <summary>
        /// Sets the <see cref="StreamDataParameter"/> object with the specified name to a new value.
        /// </summary>
        /// <param name="parameterName">The name of the <see cref="StreamDataParameter"/> object.</param>
        /// <param name="value">
        /// The value to assign.
        /// </param>
        protected override void SetParameter(string parameterName, DbParameter value)
        {
            // An unknown name appends instead of throwing. The appended parameter keeps its own
            // name, not parameterName.
            var index = IndexOf(parameterName);
            if (index == -1)
            {
                Add(value);
            }
            else
            {
                SetParameter(index, value);
            }
        }

        private string RemovePrefix(string paramName)
        {
            // Null, empty or whitespace-only names are rejected rather than treated as not found.
            if (string.IsNullOrWhiteSpace(paramName))
            {
                throw new ArgumentException("ParameterName is null or empty.", nameof(paramName));
            }

            // All leading '@' characters are removed, so "@@a" becomes "a". Other characters are
            // kept.
            return paramName.TrimStart('@');
        }

        private void AssignName(DbParameter param)
        {
            // A null or empty name gets the lowest unused ParamN. For example, with Param1 and
            // Param3 present it assigns Param2.
            if (string.IsNullOrEmpty(param.ParameterName))
            {
                var index = 1;
                while (_parameterDict.Contains($"{DEFAULT_NAME}{index}"))
                {
                    index++;
                }

                param.ParameterName = $"{DEFAULT_NAME}{index}";
            }
            else
            {
                // Rewrites the caller's object in place, so a parameter added as "@id" reads back
                // as "id".
                param.ParameterName = param.ParameterName.TrimStart('@');
                // Case-insensitive, so "id" collides with an existing "Id".
                if (_parameterDict.Contains(param.ParameterName))
                {
                    throw new InvalidOperationException($"Parameter '{param.ParameterName}' already exist.");
                }
            }
        }

        private void CheckType(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // An exact type comparison, not an 'is' check.
            if (PARAM_TYPE != value.GetType())
            {
                throw new ArgumentException("Invalid parameter type.", nameof(value));
            }
        }
    }
}
