/*
 * Stores join entries between named sources and keeps each join recorded in both directions. Add
 * updates or inserts a source-to-target entry, then inserts the mirrored target-to-source entry if
 * none exists, swapping Left and Right. AddRang appends without either step. foreach uses the
 * list's own enumerator, while MoveNext, Current, Reset and Dispose share a separate Index cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DQL
{
    public class JoinItemCollection : IEnumerable<JoinItem>, IEnumerator<JoinItem>
    {
        private List<JoinItem> JoinItems { get; } = new List<JoinItem>();
        /// <summary>
        /// Index is the cursor for the IEnumerator members; -1 means before the first item, where
        /// Current would throw.
        /// </summary>
        private int Index { get; set; } = -1;

        public int Count { get { return JoinItems.Count; } }

        public JoinItem Current => JoinItems[Index];

        object IEnumerator.Current => Current;

        public void Clear()
        {
            JoinItems.Clear();
        }

        public JoinItem this[int index]
        {
            get
            {
                return JoinItems[index];
            }
        }

        public void Add(JoinItem item)
        {
            // For example, adding A to B as Left stores it plus B to A as Right; adding A to B as
            // Inner later changes only the forward entry.
            JoinItem i = Find(item.Source, item.Target);
            if (i == null)
                JoinItems.Add(item);
            else
                i.JoinType = item.JoinType;

            // An existing reverse entry keeps its join type.
            JoinItem r = Find(item.Target, item.Source);
            if (r == null)
                JoinItems.Add(new JoinItem()
                {
                    Source = item.Target,
                    Target = item.Source,
                    JoinType = Reverse(item.JoinType)
                });
        }

        /// <summary>
        /// No duplicate check and no reverse entries.
        /// </summary>
        public void AddRang(IEnumerable<JoinItem> items)
        {
            JoinItems.AddRange(items);
        }

        public JoinItem Find(string source, string target)
        {
            // Returns the first match, or null.
            return JoinItems.Find(item => item.Source == source && item.Target == target);
        }

        private JoinType Reverse(JoinType type)
        {
            switch (type)
            {
                case JoinType.Left: return JoinType.Right;
                case JoinType.Right: return JoinType.Left;
                default: return type;
            }
        }

        #region IEnumerator

        public IEnumerator<JoinItem> GetEnumerator()
        {
            return JoinItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool MoveNext()
        {
            // With three items, Index moves 0, 1, 2; the next call returns false and Index stays
            // 2.
            if (Index < JoinItems.Count - 1)
            {
                Index++;
                return true;
            }
            return false;
        }

        public void Reset()
        {
            Index = -1;
        }

        public void Dispose()
        {
            // Only rewinds the cursor so the collection can be walked again.
            Reset();
        }

        #endregion IEnumerator
    }
}
