/*
 * Runs the four SQL join kinds (inner, left, right and full outer) over in-memory row sequences,
 * in two families. One family matches rows whose keys are equal, and the other matches them by a
 * caller-supplied predicate over a left key and a right key. Each method is lazy: no table is read
 * until the result is enumerated. Outer joins pair an unmatched row with a caller-supplied
 * placeholder row for the missing side rather than null. The resultSelector always receives the
 * left row first, whichever table drives the loop.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    /// <summary>
    /// Holds no state; its two nested static classes differ only in how a left row is judged to
    /// match a right row.
    /// </summary>
    class TableJoinHelper
    {
        /// <summary>
        /// Keys match when they are equal under the default equality comparer for TKey, since
        /// neither Join, GroupJoin nor ToLookup is given a comparer here.
        /// </summary>
        public static class WithEqualCondition
        {
            /// <summary>
            /// Delegates to Enumerable.Join, so rows without a partner on the other side are
            /// dropped and output follows left-row order, then the matching right rows in their
            /// order.
            /// </summary>
            public static IEnumerable<TResult> InnerJoin<TLeftRow, TRightRow, TKey, TResult>
                (IEnumerable<TLeftRow> leftTableRows, IEnumerable<TRightRow> rightTableRows,
                Func<TLeftRow, TKey> leftKeySelector, Func<TRightRow, TKey> rightKeySelector,
                Func<TLeftRow, TRightRow, TResult> resultSelector)
            {
                return leftTableRows.Join(rightTableRows, leftKeySelector, rightKeySelector, resultSelector);
            }

            /// <summary>
            /// GroupJoin collects the matching right rows for each left row, and DefaultIfEmpty
            /// puts the placeholder in an empty group, so every left row appears at least once.
            /// Example: left keys [1,2] and right keys [1,1] give
            /// (L1,Ra),(L1,Rb),(L2,emptyRightTableRow).
            /// </summary>
            public static IEnumerable<TResult> LeftJoin<TLeftRow, TRightRow, TKey, TResult>
                (IEnumerable<TLeftRow> leftTableRows, IEnumerable<TRightRow> rightTableRows,
                Func<TLeftRow, TKey> leftKeySelector, Func<TRightRow, TKey> rightKeySelector,
                Func<TLeftRow, TRightRow, TResult> resultSelector, TRightRow emptyRightTableRow)
            {
                //Refer to https://stackoverflow.com/questions/8297830/linq-join-without-datacontext-using-edmx
                return leftTableRows.GroupJoin(rightTableRows, leftKeySelector, rightKeySelector,
                    (left, rightList) => (left, rightList))
                    .SelectMany(o => o.rightList.DefaultIfEmpty(emptyRightTableRow),
                    (o, right) => resultSelector(o.left, right));
            }

            /// <summary>
            /// Mirrors LeftJoin with the right table driving the join. Output follows right-row
            /// order, and an unmatched right row is paired with emptyLeftTableRow.
            /// </summary>
            public static IEnumerable<TResult> RightJoin<TLeftRow, TRightRow, TKey, TResult>
                (IEnumerable<TLeftRow> leftTableRows, IEnumerable<TRightRow> rightTableRows,
                Func<TLeftRow, TKey> leftKeySelector, Func<TRightRow, TKey> rightKeySelector,
                Func<TLeftRow, TRightRow, TResult> resultSelector, TLeftRow emptyLeftTableRow)
            {
                //Refer to https://stackoverflow.com/questions/8297830/linq-join-without-datacontext-using-edmx
                return rightTableRows.GroupJoin(leftTableRows, rightKeySelector, leftKeySelector,
                    (right, leftList) => (right, leftList))
                    .SelectMany(o => o.leftList.DefaultIfEmpty(emptyLeftTableRow),
                    (o, left) => resultSelector(left, o.right));
            }

            /// <summary>
            /// For each left row, yields its matches or one placeholder pair, then yields every
            /// right row whose key no left row matched. Example: left keys [1,3] and right keys
            /// [1,2,2] give (L1,R1),(L3,empty),(empty,R2a),(empty,R2b).
            /// </summary>
            public static IEnumerable<TResult> FullJoin<TLeftRow, TRightRow, TKey, TResult>
                (IEnumerable<TLeftRow> leftTableRows, IEnumerable<TRightRow> rightTableRows,
                Func<TLeftRow, TKey> leftKeySelector, Func<TRightRow, TKey> rightKeySelector,
                Func<TLeftRow, TRightRow, TResult> resultSelector, TLeftRow emptyLeftTableRow, TRightRow emptyRightTableRow)
            {
                // Pulling the enumerator by hand lets the empty-left case be detected before the
                // right table is materialized. The using block disposes it even if the consumer
                // stops enumerating early.
                using (IEnumerator<TLeftRow> leftIterator = leftTableRows.GetEnumerator())
                {
                    // With no left rows, every right row is unmatched, so they are streamed
                    // straight through without building a lookup.
                    if (!leftIterator.MoveNext())
                    {
                        foreach (var rightRow in rightTableRows)
                        {
                            yield return resultSelector(emptyLeftTableRow, rightRow);
                        }

                        yield break;
                    }

                    // ToLookup reads the whole right table once and groups it by key. Its Count is
                    // the number of distinct keys, so zero means the right table is empty.
                    var rightLookup = rightTableRows.ToLookup(rightKeySelector);
                    if (rightLookup.Count == 0)
                    {
                        // The first MoveNext has already positioned the iterator, so the body
                        // emits Current before it advances; in effect this is a do-while loop.
                        while (true) //left table has rows
                        {
                            yield return resultSelector(leftIterator.Current, emptyRightTableRow);

                            if (!leftIterator.MoveNext())
                            {
                                break;
                            }
                        }

                        yield break;
                    }
                    else
                    {
                        // Collects the left keys that found at least one right row. After the left
                        // pass, it tells which right groups were never matched.
                        var rightHash = new HashSet<TKey>();
                        while (true)
                        {
                            TLeftRow leftRow = leftIterator.Current;
                            TKey leftkey = leftKeySelector(leftRow);
                            // Indexing a lookup with an absent key returns an empty sequence
                            // instead of throwing, which sends the row to the placeholder branch
                            // below.
                            var rights = rightLookup[leftkey];
                            bool matched = false;
                            foreach (var rightRow in rights)
                            {
                                matched = true;
                                yield return resultSelector(leftRow, rightRow);
                            }

                            if (!matched)
                            {
                                yield return resultSelector(leftRow, emptyRightTableRow);
                            }
                            else
                            {
                                // When a left key repeats, the key is added again and the HashSet
                                // keeps only one copy.
                                rightHash.Add(leftkey);
                            }

                            if (!leftIterator.MoveNext())
                            {
                                break;
                            }
                        }

                        // Runs only after the last left row, so unmatched right rows always come
                        // at the end of the output, group by group in the lookup's order.
                        foreach (var rights in rightLookup)
                        {
                            if (rightHash.Contains(rights.Key))
                            {
                                continue;
                            }

                            foreach (var itm in rights)
                            {
                                yield return resultSelector(emptyLeftTableRow, itm);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A row pair matches when keyValueComparer(leftKey, rightKey) returns true, so any
        /// predicate, such as less-than, can serve. The comparer is called once for each pairing of
        /// a driving row with a distinct key of the other table, not once per row of that table.
        /// Cost therefore grows with the driving rows times the distinct keys.
        /// </summary>
        public static class WithOtherCondition
        {
            public static IEnumerable<TResult> InnerJoin<TLeftRow, TRightRow, TLeftKey, TRightKey, TResult>
                (IEnumerable<TLeftRow> leftTableRows, IEnumerable<TRightRow> rightTableRows,
                Func<TLeftRow, TLeftKey> leftKeySelector, Func<TRightRow, TRightKey> rightKeySelector,
                Func<TLeftRow, TRightRow, TResult> resultSelector, Func<TLeftKey, TRightKey, bool> keyValueComparer)
            {
                // Yields nothing when either table is empty. The right table is read only after a
                // first left row has been found.
                using (IEnumerator<TLeftRow> e_left = leftTableRows.GetEnumerator())
                {
                    if (e_left.MoveNext())
                    {
                        var rightLookup = rightTableRows.ToLookup(rightKeySelector);
                        if (rightLookup.Count > 0)
                        {
                            do
                            {
                                TLeftRow left = e_left.Current;
                                // The Where runs lazily inside the foreach below, so comparer
                                // calls interleave with the results being yielded.
                                var rights = rightLookup.Where(k => keyValueComparer(leftKeySelector(left), k.Key));
                                foreach (var r in rights)
                                {
                                    foreach (var right in r)
                                    {
                                        yield return resultSelector(left, right);
                                    }
                                }
                            } while (e_left.MoveNext());
                        }
                    }
                }
            }
            /// <summary>
            /// An empty right table yields each left row once, paired with emptyRightTableRow, and
            /// the comparer is never called.
            /// </summary>
            public static IEnumerable<TResult> LeftJoin<TLeftRow, TRightRow, TLeftKey, TRightKey, TResult>
                (IEnumerable<TLeftRow> leftTableRows, IEnumerable<TRightRow> rightTableRows,
                Func<TLeftRow, TLeftKey> leftKeySelector, Func<TRightRow, TRightKey> rightKeySelector,
                Func<TLeftRow, TRightRow, TResult> resultSelector, Func<TLeftKey, TRightKey, bool> keyValueComparer, TRightRow emptyRightTableRow)
            {
                using (IEnumerator<TLeftRow> e_left = leftTableRows.GetEnumerator())
                {
                    if (e_left.MoveNext())
                    {
                        var rightLookup = rightTableRows.ToLookup(rightKeySelector);
                        if (rightLookup.Count > 0)
                        {
                            do
                            {
                                TLeftRow left = e_left.Current;
                                // The left key is computed once per left row and captured by the
                                // Where lambda.
                                var leftKey = leftKeySelector(left);
                                var rights = rightLookup.Where(k => keyValueComparer(leftKey, k.Key));
                                bool matched = false;
                                foreach (var r in rights)
                                {
                                    // Set on the first accepted group. An accepted group always
                                    // yields at least one row, because a lookup creates no empty
                                    // groups.
                                    matched = true;                                    
                                    foreach (var right in r)
                                    {
                                        yield return resultSelector(left, right);
                                    }
                                }   
                                if(!matched)
                                {
                                    yield return resultSelector(left, emptyRightTableRow);
                                }    
                            } while (e_left.MoveNext());
                        }
                        else
                        {
                            // No right rows exist, so every left row is unmatched; the do-while
                            // works because the first MoveNext already succeeded.
                            do
                            {
                                yield return resultSelector(e_left.Current, emptyRightTableRow);
                            } while (e_left.MoveNext());
                        }
                    }
                }
            }

            /// <summary>
            /// Right rows are streamed against a lookup of the left keys. The comparer still
            /// receives the left key first, as the Where below shows. An empty right table yields
            /// nothing.
            /// </summary>
            public static IEnumerable<TResult> RightJoin<TLeftRow, TRightRow, TLeftKey, TRightKey, TResult>
                (IEnumerable<TLeftRow> leftTableRows, IEnumerable<TRightRow> rightTableRows,
                Func<TLeftRow, TLeftKey> leftKeySelector, Func<TRightRow, TRightKey> rightKeySelector,
                Func<TLeftRow, TRightRow, TResult> resultSelector, Func<TLeftKey, TRightKey, bool> keyValueComparer, TLeftRow emptyLeftTableRow)
            {
                using (IEnumerator<TRightRow> e_right = rightTableRows.GetEnumerator())
                {
                    if (e_right.MoveNext())
                    {
                        var leftLookup = leftTableRows.ToLookup(leftKeySelector);

                        if (leftLookup.Count > 0)
                        {
                            do
                            {
                                TRightRow right = e_right.Current;
                                var rightKey = rightKeySelector(right);
                                // The arguments are in (left, right) order, matching the other
                                // methods, so one predicate can serve every join kind.
                                var lefts = leftLookup.Where(k => keyValueComparer(k.Key, rightKey));
                                bool matched = false;
                                foreach (var r in lefts)
                                {
                                    matched = true;
                                    foreach (var left in r)
                                    {
                                        yield return resultSelector(left, right);
                                    }
                                }
                                if(!matched)
                                {
                                    yield return resultSelector(emptyLeftTableRow, right);
                                }
                            } while (e_right.MoveNext());
                        }
                        else
                        {
                            // No left rows exist, so each right row is paired with
                            // emptyLeftTableRow.
                            do
                            {
                                yield return resultSelector(emptyLeftTableRow, e_right.Current);
                            } while (e_right.MoveNext());
                        }
                    }
                }
            }

            /// <summary>
            /// Has the same shape as the equal-key FullJoin, but a right group counts as matched
            /// when the comparer accepted its key for any left row. Example: comparer
            /// (l,r)=&gt;l&lt;r, left keys [5] and right keys [3,7] give (L5,R7), then (empty,R3).
            /// </summary>
            public static IEnumerable<TResult> FullJoin<TLeftRow, TRightRow, TLeftKey, TRightKey, TResult>
                (IEnumerable<TLeftRow> leftTableRows, IEnumerable<TRightRow> rightTableRows,
                Func<TLeftRow, TLeftKey> leftKeySelector, Func<TRightRow, TRightKey> rightKeySelector,
                Func<TLeftRow, TRightRow, TResult> resultSelector, Func<TLeftKey, TRightKey, bool> keyValueComparer,
                TLeftRow emptyLeftTableRow, TRightRow emptyRightTableRow)
            {
                using (IEnumerator<TLeftRow> leftIterator = leftTableRows.GetEnumerator())
                {
                    // With no left rows, the comparer is never called and each right row comes out
                    // with emptyLeftTableRow.
                    if (!leftIterator.MoveNext())
                    {
                        foreach (var rightRow in rightTableRows)
                        {
                            yield return resultSelector(emptyLeftTableRow, rightRow);
                        }

                        yield break;
                    }

                    var rightLookup = rightTableRows.ToLookup(rightKeySelector);
                    if (rightLookup.Count == 0)
                    {
                        while (true) //left table has rows
                        {
                            yield return resultSelector(leftIterator.Current, emptyRightTableRow);

                            if (!leftIterator.MoveNext())
                            {
                                break;
                            }
                        }

                        yield break;
                    }
                    else
                    {
                        // Stores right keys, unlike the equal-key version, because a predicate
                        // match does not imply that the left and right keys are equal.
                        var rightHash = new HashSet<TRightKey>();
                        while (true)
                        {
                            TLeftRow leftRow = leftIterator.Current;
                            TLeftKey leftkey = leftKeySelector(leftRow);
                            var rights = rightLookup.Where(k => keyValueComparer(leftkey, k.Key));

                            bool matched = false;
                            foreach (var r in rights)
                            {
                                matched = true;
                                // A right key accepted by several left rows is added each time,
                                // and the set keeps one copy.
                                rightHash.Add(r.Key);

                                foreach (var rightRow in r)
                                {
                                    yield return resultSelector(leftRow, rightRow);
                                }
                            }

                            if (!matched)
                            {
                                yield return resultSelector(leftRow, emptyRightTableRow);
                            }

                            if (!leftIterator.MoveNext())
                            {
                                break;
                            }
                        }

                        // Runs after all left rows, so right groups that no left row accepted come
                        // last, with each of their rows paired with emptyLeftTableRow.
                        foreach (var grouping in rightLookup)
                        {
                            if (rightHash.Contains(grouping.Key))
                            {
                                continue;
                            }

                            foreach (var itm in grouping)
                            {
                                yield return resultSelector(emptyLeftTableRow, itm);
                            }
                        }
                    }
                }
            }
        }
    }
}
