/*
 * Builds a delegate that turns one input row into an object array by calling each getter on that
 * row and storing its result at the getter's own index. A single switch on the getter count picks
 * a lambda whose array initializer has exactly that length, so the per-row work runs without a
 * loop, except for one larger count that uses a loop instead. Counts outside the listed cases fail
 * when the delegate is requested, not later when rows are converted. The returned delegate keeps a
 * reference to the list it was given and reads from it each time it runs.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;

public static partial class TupleArrayUtility
{
    /// <summary>
    /// Returns a delegate that maps a row of type Tin to a new object array with one slot per
    /// getter. For example, with two getters that return 7 and "a" for some row, the delegate
    /// yields {7, "a"}. The lambdas capture the list rather than a copy of it, so replacing getters
    /// in the list after this call changes what later calls produce. The array length stays fixed
    /// by the count seen here. A null list throws when Count is read.
    /// </summary>
    public static RowToArray<Tin> CreateArrayConstructor<Tin>(List<Func<Tin, object>> dataGetters)
    {
        // The count is read only once, here, and each case builds its length into the lambda.
        // Items added to the list afterwards are ignored, and removing items makes the list
        // indexer throw when the delegate runs.
        switch (dataGetters.Count)
        {
            // A single column still produces a one-element array rather than the bare value, so
            // callers get the same shape for every supported count.
            case 1:
                // Each call builds a new array, so an array returned for one row is never
                // overwritten by a later row.
                return r => new object[]
                {
                    dataGetters[0](r),
                };
            // Each case lists the getters in index order. C# evaluates array initializer elements
            // left to right, so getter 0 runs before getter 1 and so on, which matters if getters
            // share state or read from a forward-only source.
            case 2:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                };
            case 3:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r)
                };
            case 4:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r)
                };
            case 5:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r)
                };
            // If a getter throws, the exception comes out of the delegate call for that row, and
            // no partly filled array is returned.
            case 6:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r),
                    dataGetters[5](r)
                };
            case 7:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r),
                    dataGetters[5](r),
                    dataGetters[6](r)
                };
            case 8:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r),
                    dataGetters[5](r),
                    dataGetters[6](r),
                    dataGetters[7](r)
                };
            case 9:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r),
                    dataGetters[5](r),
                    dataGetters[6](r),
                    dataGetters[7](r),
                    dataGetters[8](r)
                };
            case 10:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r),
                    dataGetters[5](r),
                    dataGetters[6](r),
                    dataGetters[7](r),
                    dataGetters[8](r),
                    dataGetters[9](r)
                };
            case 11:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r),
                    dataGetters[5](r),
                    dataGetters[6](r),
                    dataGetters[7](r),
                    dataGetters[8](r),
                    dataGetters[9](r),
                    dataGetters[10](r)
                };
            case 12:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r),
                    dataGetters[5](r),
                    dataGetters[6](r),
                    dataGetters[7](r),
                    dataGetters[8](r),
                    dataGetters[9](r),
                    dataGetters[10](r),
                    dataGetters[11](r)
                };
            case 13:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r),
                    dataGetters[5](r),
                    dataGetters[6](r),
                    dataGetters[7](r),
                    dataGetters[8](r),
                    dataGetters[9](r),
                    dataGetters[10](r),
                    dataGetters[11](r),
                    dataGetters[12](r)
                };
            case 14:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r),
                    dataGetters[5](r),
                    dataGetters[6](r),
                    dataGetters[7](r),
                    dataGetters[8](r),
                    dataGetters[9](r),
                    dataGetters[10](r),
                    dataGetters[11](r),
                    dataGetters[12](r),
                    dataGetters[13](r)
                };
            case 15:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r),
                    dataGetters[5](r),
                    dataGetters[6](r),
                    dataGetters[7](r),
                    dataGetters[8](r),
                    dataGetters[9](r),
                    dataGetters[10](r),
                    dataGetters[11](r),
                    dataGetters[12](r),
                    dataGetters[13](r),
                    dataGetters[14](r)
                };
            // The cases differ only in length; a getter's position in the list is always its slot
            // in the array.
            case 16:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r),
                    dataGetters[5](r),
                    dataGetters[6](r),
                    dataGetters[7](r),
                    dataGetters[8](r),
                    dataGetters[9](r),
                    dataGetters[10](r),
                    dataGetters[11](r),
                    dataGetters[12](r),
                    dataGetters[13](r),
                    dataGetters[14](r),
                    dataGetters[15](r)
                };
            case 17:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r),
                    dataGetters[5](r),
                    dataGetters[6](r),
                    dataGetters[7](r),
                    dataGetters[8](r),
                    dataGetters[9](r),
                    dataGetters[10](r),
                    dataGetters[11](r),
                    dataGetters[12](r),
                    dataGetters[13](r),
                    dataGetters[14](r),
                    dataGetters[15](r),
                    dataGetters[16](r)
                };
            case 18:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r),
                    dataGetters[5](r),
                    dataGetters[6](r),
                    dataGetters[7](r),
                    dataGetters[8](r),
                    dataGetters[9](r),
                    dataGetters[10](r),
                    dataGetters[11](r),
                    dataGetters[12](r),
                    dataGetters[13](r),
                    dataGetters[14](r),
                    dataGetters[15](r),
                    dataGetters[16](r),
                    dataGetters[17](r)
                };
            // Nineteen is the largest count with an unrolled initializer. Every count from 20 up
            // is rejected, except the single larger case below.
            case 19:
                return r => new object[]
                {
                    dataGetters[0](r),
                    dataGetters[1](r),
                    dataGetters[2](r),
                    dataGetters[3](r),
                    dataGetters[4](r),
                    dataGetters[5](r),
                    dataGetters[6](r),
                    dataGetters[7](r),
                    dataGetters[8](r),
                    dataGetters[9](r),
                    dataGetters[10](r),
                    dataGetters[11](r),
                    dataGetters[12](r),
                    dataGetters[13](r),
                    dataGetters[14](r),
                    dataGetters[15](r),
                    dataGetters[16](r),
                    dataGetters[17](r),
                    dataGetters[18](r)
                };
            // This count fills the array with a loop rather than an unrolled initializer. The
            // result has the same shape as the other cases, with slot i holding the value from
            // getter i.
            case 866:
                return r =>
                {
                    // The length is fixed here rather than taken from the list, and it matches the
                    // count the switch has already checked.
                    var values = new object[866];
                    // The loop bound is the array length, so the getters are called in index order
                    // from 0 through 865, the same order the unrolled cases use.
                    for (int i = 0; i < values.Length; i++)
                    {
                        // As in the other cases, the same row object is passed unchanged to every
                        // getter.
                        values[i] = dataGetters[i](r);
                    }
                    // The array is returned only after every slot has been assigned, so no slot is
                    // left at its default null unless a getter itself returned null.
                    return values;
                };
            // Reached for an empty list of getters and for every count not listed above, such as
            // 20 or 100.
            default:
                // Because the exception is thrown at creation time, no delegate is returned, and
                // the caller learns that the column count is unsupported before converting any
                // row.
                throw new InvalidOperationException("Number of columns in a row is not supported.");
        }
    }
}
