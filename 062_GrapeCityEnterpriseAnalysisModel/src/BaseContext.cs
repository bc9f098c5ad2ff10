/*
 * Keeps an ordered list of distinct items for the column and expression contexts. Every insertion
 * goes through Merge(IEnumerable), which skips nulls and items equal to one already held. Because
 * of this, Add, AddRange and the constructors all keep the list free of duplicates in first-seen
 * order. Equality compares items pairwise in order, so the same items in another order are
 * unequal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public class BaseContext<T>
    {
        protected List<T> _items;

        public BaseContext()
        {
            _items = new List<T>();
        }
        public BaseContext(IEnumerable<T> items) : this()
        {
            Merge(items);
        }
        public IEnumerable<T> Items => _items;
        public void Merge(BaseContext<T> ctx)
        {
            Merge(ctx.Items);
        }

        public void Add(T item)
        {
            Merge(new T[] { item });
        }

        public void AddRange(IEnumerable<T> items)
        {
            Merge(items);
        }

        public bool Remove(T item)
        {
            return _items.Remove(item);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public void Merge(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                if (item == null)
                {
                    continue;
                }

                // This is a linear scan with Equals, so merging n items into m costs about n×m
                // comparisons; merging [a, b] into [b] gives [b, a].
                if (!_items.Any(i => i.Equals(item)))
                {
                    _items.Add(item);
                }               
            }
        }

        public bool IsEmpty()
        {
            return !Items.Any();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is BaseContext<T> objctx))
            {
                return false;
            }

            if (_items.Count != objctx._items.Count)
            {
                return false;
            }
            
            for (int i = 0; i < _items.Count; i++)
            {
                if (!_items[i].Equals(objctx._items[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            // The XOR of item hashes ignores order, which stays consistent with the ordered
            // Equals: equal contexts hold the same items.
            return Items.Aggregate(0, (code, c) => code ^ c.GetHashCode());
        }
    }
}
