using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DatasetManager.IncrementalUpdate.Service
{
    /// <summary>
    /// An enumerable that also gives its rows as object arrays, a count, a context offset and a
    /// done flag.
    /// </summary>
    public interface IEnumerableConverter : IEnumerable
    {
        IEnumerable<object[]> GetRows();

        int GetCount();

        object GetContexOffset();

        bool CheckIsDone();
    }
}
