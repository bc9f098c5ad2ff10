/*
 * Exposes a row sequence both as its raw rows and as a non-generic enumerable backed by one
 * ExtendedEnumerator built in the constructor. The count, context offset, per-column null flags
 * and done state are all read from that enumerator's current state.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DatasetManager.IncrementalUpdate.Service
{
    public class EnumerableConverter : IEnumerableConverter, IEnumerable
    {
        private readonly IEnumerable<object[]> _rows;
        private readonly ExtendedEnumerator _enumerator;
        public EnumerableConverter(IEnumerable<object[]> rows,IContextValueProvider  provider,int fieldCount)
        {
            _rows = rows;
            _enumerator = new ExtendedEnumerator(rows, provider,fieldCount);
        }
        /// <summary>
        /// Every call returns the same enumerator instance, so all enumerations share its position
        /// and statistics.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _enumerator;
        }
        public IEnumerable<object[]> GetRows()
        {
            return _rows;
        }
        public int GetCount()
        {
            return _enumerator.Count;
        }

        public object GetContexOffset()
        {
            return _enumerator.ContextOffset;
        }

        public bool[] GetColumnNullValueStatistics()
        {
            return _enumerator.NullValueStatistics;
        }

        public bool CheckIsDone()
        {
            return _enumerator.IsDone;
        }
    }
}
