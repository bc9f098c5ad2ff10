/*
 * Wraps a row sequence together with a cleanup object, so the rows can be enumerated and their
 * resources released. One RowCollectionEnumerator is built in the constructor, and both
 * GetEnumerator methods hand out that same instance.
 */
using System.Collections;
using GrapeCity.Enterprise.Data.DatasetManager;

namespace Grapecity.Enterprise.Server.Dataset;

internal class RowCollectionEnumerable : IEnumerable<IEnumerable<object>>, IDisposable
{
    private readonly IEnumerable<IEnumerable<object>> _rows;
    private readonly ResourceCleanUp _resourceCleanUp;
    private readonly IEnumerator _iterator;

    private bool _disposed;

    public RowCollectionEnumerable(IEnumerable<IEnumerable<object>> rows, ResourceCleanUp resourceCleanUp)
    {
        _rows = rows;
        _resourceCleanUp = resourceCleanUp;
        _iterator = new RowCollectionEnumerator(_rows, _resourceCleanUp);
    }
    
    
    public IEnumerator<IEnumerable<object>> GetEnumerator() => _iterator as IEnumerator<IEnumerable<object>>;
    
    IEnumerator IEnumerable.GetEnumerator() => _iterator;

    /// <summary>
    /// Disposes the enumerator when it is disposable, and otherwise releases the cleanup directly;
    /// the flag makes repeated calls do nothing.
    /// </summary>
    public void Dispose()
    {
        if (!_disposed)
        {
            if (_iterator is IDisposable disposableIterator)
                disposableIterator.Dispose();
            else
                _resourceCleanUp?.Release();

            _disposed = true;
        }
    }
}
