using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// Thread-safe queue that holds at most <c>capacity</c> items; enumeration gives a snapshot,
    /// oldest first.
    /// </summary>
    public class ConcurrentCircularQueue<T> : IEnumerable<T>
    {
        private readonly Queue<T> _items = new Queue<T>();
        private readonly object _lock = new object();

        public ConcurrentCircularQueue(int capacity)
        {
            Capacity = capacity;
        }

        public int Capacity { get; }

        /// <summary>
        /// Appends the item. When the queue is full the oldest item is dropped if
        /// <paramref name="overwrite"/> is true; otherwise nothing is added and false is returned.
        /// </summary>
        public bool TryAppend(T item, bool overwrite)
        {
            lock (_lock)
            {
                if (_items.Count >= Capacity)
                {
                    if (!overwrite)
                    {
                        return false;
                    }
                    _items.Dequeue();
                }
                _items.Enqueue(item);
                return true;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            List<T> snapshot;
            lock (_lock)
            {
                snapshot = _items.ToList();
            }
            return snapshot.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
