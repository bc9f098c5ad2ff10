/*
 * Wraps a row enumerator so that disposing it also releases a ResourceCleanUp handle. Current,
 * MoveNext and Reset are passed straight through to the wrapped enumerator.
 */
using System.Collections;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal class RowCollectionEnumerator : IEnumerator<IEnumerable<object>>
    {
        readonly IEnumerator<IEnumerable<object>> _underlying;
        readonly GrapeCity.Enterprise.Data.DatasetManager.ResourceCleanUp _resourceCleanUp;
        bool _disposed;

        public RowCollectionEnumerator(IEnumerable<IEnumerable<object>> rows, GrapeCity.Enterprise.Data.DatasetManager.ResourceCleanUp resourceCleanUp)
        {
            _underlying = rows.GetEnumerator();
            _resourceCleanUp = resourceCleanUp;
        }

        public IEnumerable<object> Current => _underlying.Current;

        object IEnumerator.Current => _underlying.Current;

        public void Dispose()
        {
            // The flag ensures Release and the inner Dispose run only once, however often Dispose
            // is called.
            if (!_disposed)
            {
                // The cleanup handle may be null, in which case only the inner enumerator is
                // disposed.
                _resourceCleanUp?.Release();
                _underlying?.Dispose();
                _disposed = true;
            }
        }

        public bool MoveNext() => _underlying.MoveNext();

        public void Reset() => _underlying.Reset();
    }
}
