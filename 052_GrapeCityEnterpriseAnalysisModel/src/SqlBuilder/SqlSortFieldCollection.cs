/*
 * Stores sort fields under explicit integer positions, set through Insert or the indexer. Lookups
 * compare by reference, both for the stored fields and for the expressions beneath them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    /// <summary>
    /// Sort fields are kept by integer position in a dictionary, so positions may have gaps;
    /// enumeration follows the position.
    /// </summary>
    class SqlSortFieldCollection : IEnumerable
    {
        private readonly Dictionary<int, SqlSortField> _collection;

        internal SqlSortFieldCollection()
        {
            _collection = new Dictionary<int, SqlSortField>();
        }

        /// <summary>
        /// The getter throws KeyNotFoundException for an unused position. The setter adds a field,
        /// or replaces one, without complaint.
        /// </summary>
        public SqlSortField this[int index]
        {
            get
            {
                return _collection[index];
            }
            set
            {
                _collection[index] = value;
            }
        }
        public int Count
        {
            get
            {
                return _collection.Count;
            }
        }
        public bool Contains(SqlSortField value)
        {
            foreach (SqlSortField key in _collection.Values)
            {
                if (key == value)
                    return true;
            }
            return false;
        }

        public bool Contains(SqlExpression field)
        {
            foreach (SqlSortField key in _collection.Values)
            {
                if (key.TableTreeField == field)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Copies in the dictionary's own value order, which need not match the ascending positions
        /// used when enumerating.
        /// </summary>
        public void CopyTo(SqlSortField[] array, int index)
        {
            _collection.Values.CopyTo(array, index);
        }
        public int IndexOf(SqlSortField value)
        {
            for (var i = 0; i < _collection.Count; i++)
            {
                if (_collection.ContainsKey(i) && _collection[i] == value)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Scans from 0 up to the largest key, so positions left as gaps are skipped. For example,
        /// with keys 0 and 5 it probes 0 through 5. With no entries it returns -1.
        /// </summary>
        public int IndexOf(SqlExpression tableTreeField)
        {
            var max = 0;
            foreach (var item in _collection.Keys)
            {
                if (item > max)
                    max = item;
            }
            for (var i = 0; i <= max; i++)
            {
                if (_collection.ContainsKey(i))
                {
                    if (_collection[i].TableTreeField == tableTreeField)
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Uses Dictionary.Add, so inserting at an occupied position throws ArgumentException
        /// rather than shifting the later fields.
        /// </summary>
        public void Insert(int index, SqlSortField value)
        {
            _collection.Add(index, value);
        }
        /// <summary>
        /// Removes the key that IndexOf returns. When the field is not found, that key is -1.
        /// </summary>
        public void Remove(SqlSortField value)
        {
            _collection.Remove(IndexOf(value));
        }

        public IEnumerator GetEnumerator()
        {
            return _collection.OrderBy(pair => pair.Key).Select(pair => pair.Value).GetEnumerator();
        }
    }
}
