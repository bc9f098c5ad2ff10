/*
 * Builds a row-to-array converter: given one getter per column, it returns a function that takes a
 * row of type Tin and returns an object array with one entry per getter, in list order. The single
 * method reads the getter count once and picks the converter's shape from it. For 0 to 28 getters,
 * the converter builds a fixed-size array by indexing the list directly. For more, it walks the
 * list with LINQ on every call. The returned function holds on to the caller's list rather than a
 * copy, so the list's later state matters to every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// Stateless holder for the factory method; it keeps no fields, so converters built from
    /// different lists share nothing but what their getter lists share.
    /// </summary>
    public static class TupleArrayUtility
    {
        /// <summary>
        /// The getters are called in list order, each exactly once per row, so entry i of the
        /// result is whatever columnGetters[i] returned for that row. For example, three getters
        /// returning 1, "a" and null yield { 1, "a", null }. Although the declared element type is
        /// non-nullable, an entry is null whenever its getter returns null. A getter that throws
        /// aborts that call with no partial array. A null entry in the list is only hit when the
        /// converter runs, not here.
        /// </summary>
        public static Func<Tin, object[]> CreateTupleToArrayFunc<Tin>(List<Func<Tin, object?>> columnGetters)
        {
            // The count is read once, when the converter is built, and decides which arm is used
            // for the converter's whole life. A null list throws here, at creation time. Because
            // the lambdas capture the list itself, replacing an element later changes which getter
            // a fixed-size arm calls. Removing elements makes a fixed-size arm index past the end
            // and throw ArgumentOutOfRangeException on its next call. Adding elements is ignored
            // by those arms, since they only read the first n indexes.
            var n = columnGetters.Count;
            // Each numbered arm builds its array with an initializer of exactly n elements,
            // evaluated left to right. It needs no enumerator and no per-call closure over the
            // row. The zero arm ignores its input and still allocates a new empty array on every
            // call, so callers never share one array instance. Arm n must index exactly 0 through
            // n-1. An arm that skips or repeats an index silently misplaces a column instead of
            // failing. Anything above 28, such as 30 getters, falls to the last arm.
            return n switch
            {
                0 => (Func<Tin, object[]>)(_ => new object[] { }),
                1 => r => new object?[] { columnGetters[0](r) },
                2 => r => new object?[] { columnGetters[0](r), columnGetters[1](r) },
                3 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r) },
                4 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r) },
                5 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r) },
                6 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r) },
                7 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r) },
                8 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r) },
                9 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r) },
                10 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r) },
                11 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r) },
                12 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r) },
                13 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r) },
                14 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r) },
                15 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r), columnGetters[14](r) },
                16 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r), columnGetters[14](r), columnGetters[15](r) },
                17 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r), columnGetters[14](r), columnGetters[15](r), columnGetters[16](r) },
                18 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r), columnGetters[14](r), columnGetters[15](r), columnGetters[16](r), columnGetters[17](r) },
                19 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r), columnGetters[14](r), columnGetters[15](r), columnGetters[16](r), columnGetters[17](r), columnGetters[18](r) },
                20 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r), columnGetters[14](r), columnGetters[15](r), columnGetters[16](r), columnGetters[17](r), columnGetters[18](r), columnGetters[19](r) },
                21 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r), columnGetters[14](r), columnGetters[15](r), columnGetters[16](r), columnGetters[17](r), columnGetters[18](r), columnGetters[19](r), columnGetters[20](r) },
                22 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r), columnGetters[14](r), columnGetters[15](r), columnGetters[16](r), columnGetters[17](r), columnGetters[18](r), columnGetters[19](r), columnGetters[20](r), columnGetters[21](r) },
                23 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r), columnGetters[14](r), columnGetters[15](r), columnGetters[16](r), columnGetters[17](r), columnGetters[18](r), columnGetters[19](r), columnGetters[20](r), columnGetters[21](r), columnGetters[22](r) },
                24 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r), columnGetters[14](r), columnGetters[15](r), columnGetters[16](r), columnGetters[17](r), columnGetters[18](r), columnGetters[19](r), columnGetters[20](r), columnGetters[21](r), columnGetters[22](r), columnGetters[23](r) },
                25 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r), columnGetters[14](r), columnGetters[15](r), columnGetters[16](r), columnGetters[17](r), columnGetters[18](r), columnGetters[19](r), columnGetters[20](r), columnGetters[21](r), columnGetters[22](r), columnGetters[23](r), columnGetters[24](r) },
                26 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r), columnGetters[14](r), columnGetters[15](r), columnGetters[16](r), columnGetters[17](r), columnGetters[18](r), columnGetters[19](r), columnGetters[20](r), columnGetters[21](r), columnGetters[22](r), columnGetters[23](r), columnGetters[24](r), columnGetters[25](r) },
                27 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r), columnGetters[14](r), columnGetters[15](r), columnGetters[16](r), columnGetters[17](r), columnGetters[18](r), columnGetters[19](r), columnGetters[20](r), columnGetters[21](r), columnGetters[22](r), columnGetters[23](r), columnGetters[24](r), columnGetters[25](r), columnGetters[26](r) },
                28 => r => new object?[] { columnGetters[0](r), columnGetters[1](r), columnGetters[2](r), columnGetters[3](r), columnGetters[4](r), columnGetters[5](r), columnGetters[6](r), columnGetters[7](r), columnGetters[8](r), columnGetters[9](r), columnGetters[10](r), columnGetters[11](r), columnGetters[12](r), columnGetters[13](r), columnGetters[14](r), columnGetters[15](r), columnGetters[16](r), columnGetters[17](r), columnGetters[18](r), columnGetters[19](r), columnGetters[20](r), columnGetters[21](r), columnGetters[22](r), columnGetters[23](r), columnGetters[24](r), columnGetters[25](r), columnGetters[26](r), columnGetters[27](r) },
                _ => r => columnGetters.Select(getter => (object?)getter(r)).ToArray()
            };
        }
    }
}
