/*
 * Builds, from a list of per-column value selectors, one delegate that turns an input item into an
 * object array with one value per selector, in list order. The single method switches on the
 * selector count. Counts 1 through 56 each get a lambda with a fixed array initializer that calls
 * every selector by a constant index. Any other count, including 0, falls to a loop that fills an
 * array of the captured length. Either way the list stays captured by reference, so the returned
 * delegate reads it again on every call, and each call produces a new array.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 元组数组用于将数据源中的每行数据转为对象数组，按列数预先定义取值方式，供并发数据采集时接力传递。
    /// </summary>
    public static class TupleArrayUtility
    {
        /// <summary>
        /// Returns a function that maps one Tin to an object[] whose element i is funcs[i] applied
        /// to that input. The argument is read at once for its Count, so passing null throws
        /// NullReferenceException here rather than later. The list is not copied: the delegate
        /// keeps the reference and indexes into it on each call. Entries added after creation are
        /// never read, because the width is fixed now, but replacing an entry in place does change
        /// later results. A null entry only fails when the delegate runs, with
        /// NullReferenceException at that position.
        /// </summary>
        public static Func<Tin, object[]> CreateTupleArray<Tin>(List<Func<Tin, object>> funcs)
        {
            // The count decides only the shape of the returned lambda, not its result: for the
            // same list and input, a case branch and the default loop yield equal arrays. Count is
            // read once, here, and each branch bakes that number in, either as the literal size of
            // an array initializer or as the captured local in the default branch. The cases run
            // from 1 to 56 without gaps, so 0 and anything from 57 up go to default; List<T>.Count
            // is never negative.
            switch (funcs.Count)
            {
                // A single selector still produces an array, never the bare value, so callers can
                // treat every result as a row of columns whatever its width.
                case 1:
                    // Example: with funcs holding one selector that returns r.Id, an input whose
                    // Id is 7 yields the one-element array [7]. Any boxing of a value type happens
                    // inside the selector, since each selector already returns object, and not
                    // here.
                    return r => new object[] { funcs[0](r) };
                // From two selectors on, each extra column is one more element in the initializer.
                // Nothing is cached between calls, so every selector runs exactly once per call to
                // the returned delegate.
                case 2:
                    // Array initializer elements are evaluated left to right, so funcs[0] runs
                    // before funcs[1]. If funcs[0] throws, funcs[1] is never called and no array
                    // is returned. That order holds for every case below and matters whenever
                    // selectors have side effects.
                    return r => new object[] { funcs[0](r), funcs[1](r) };
                case 3:
                    // Worked example: with three selectors returning id, name and price, an input
                    // holding 5, "pen" and 1.2 gives [5, "pen", 1.2]. Element order follows list
                    // order, not any column name.
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r) };
                case 4:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r) };
                case 5:
                    // Duplicate selectors are allowed. If the same function sits at indexes 1 and
                    // 4, it is simply called twice and its value appears in both slots.
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r) };
                case 6:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r) };
                case 7:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r) };
                case 8:
                    // Each branch reads funcs[k] with a constant k from 0 to label minus one on
                    // every call. Because the list is indexed at call time, shrinking it below
                    // eight entries after creation makes this lambda throw
                    // ArgumentOutOfRangeException on its next call.
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r) };
                case 9:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r) };
                case 10:
                    // For ten selectors the delegate makes ten selector calls and one allocation
                    // per input. Processing 1,000 inputs therefore performs 10,000 selector calls
                    // and 1,000 array allocations, the same totals the default loop would give for
                    // that width.
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r) };
                case 11:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r) };
                case 12:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r) };
                case 13:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r) };
                case 14:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r) };
                case 15:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r) };
                case 16:
                    // The element count of each initializer equals its case label. Editing or
                    // adding a case must keep the last index at label minus one; otherwise the
                    // array is shorter than the list, or the lambda reads past the list's end.
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r) };
                case 17:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r) };
                case 18:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r) };
                case 19:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r) };
                case 20:
                    // Selectors run one after another on the thread that invokes the delegate. The
                    // lambda starts no tasks and takes no lock, so any concurrency lies with
                    // whoever calls it.
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r) };
                case 21:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r) };
                case 22:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r) };
                case 23:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r) };
                case 24:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r) };
                case 25:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r) };
                case 26:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r) };
                case 27:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r) };
                case 28:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r) };
                case 29:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r) };
                case 30:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r) };
                case 31:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r) };
                case 32:
                    // As in every branch, the result array is created fresh on each call. Two
                    // inputs processed one after another never share or overwrite each other's
                    // arrays, and a caller may keep or hand off each array without copying it.
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r) };
                case 33:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r) };
                case 34:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r) };
                case 35:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r) };
                case 36:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r) };
                case 37:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r) };
                case 38:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r) };
                case 39:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r) };
                case 40:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r) };
                case 41:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r) };
                case 42:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r) };
                case 43:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r) };
                case 44:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r) };
                case 45:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r), funcs[44](r) };
                case 46:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r), funcs[44](r), funcs[45](r) };
                case 47:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r), funcs[44](r), funcs[45](r), funcs[46](r) };
                case 48:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r), funcs[44](r), funcs[45](r), funcs[46](r), funcs[47](r) };
                case 49:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r), funcs[44](r), funcs[45](r), funcs[46](r), funcs[47](r), funcs[48](r) };
                case 50:
                    // The same Tin value is passed to every selector. If Tin is a reference type
                    // and a selector changes it, later selectors in the same row see that change,
                    // because nothing copies the input between calls.
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r), funcs[44](r), funcs[45](r), funcs[46](r), funcs[47](r), funcs[48](r), funcs[49](r) };
                case 51:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r), funcs[44](r), funcs[45](r), funcs[46](r), funcs[47](r), funcs[48](r), funcs[49](r), funcs[50](r) };
                case 52:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r), funcs[44](r), funcs[45](r), funcs[46](r), funcs[47](r), funcs[48](r), funcs[49](r), funcs[50](r), funcs[51](r) };
                case 53:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r), funcs[44](r), funcs[45](r), funcs[46](r), funcs[47](r), funcs[48](r), funcs[49](r), funcs[50](r), funcs[51](r), funcs[52](r) };
                case 54:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r), funcs[44](r), funcs[45](r), funcs[46](r), funcs[47](r), funcs[48](r), funcs[49](r), funcs[50](r), funcs[51](r), funcs[52](r), funcs[53](r) };
                case 55:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r), funcs[44](r), funcs[45](r), funcs[46](r), funcs[47](r), funcs[48](r), funcs[49](r), funcs[50](r), funcs[51](r), funcs[52](r), funcs[53](r), funcs[54](r) };
                // Fifty-six is the widest unrolled case. A list of 57 selectors skips every case
                // and is served by the loop in the default branch, which still returns a
                // 57-element array in the same order.
                case 56:
                    return r => new object[] { funcs[0](r), funcs[1](r), funcs[2](r), funcs[3](r), funcs[4](r), funcs[5](r), funcs[6](r), funcs[7](r), funcs[8](r), funcs[9](r), funcs[10](r), funcs[11](r), funcs[12](r), funcs[13](r), funcs[14](r), funcs[15](r), funcs[16](r), funcs[17](r), funcs[18](r), funcs[19](r), funcs[20](r), funcs[21](r), funcs[22](r), funcs[23](r), funcs[24](r), funcs[25](r), funcs[26](r), funcs[27](r), funcs[28](r), funcs[29](r), funcs[30](r), funcs[31](r), funcs[32](r), funcs[33](r), funcs[34](r), funcs[35](r), funcs[36](r), funcs[37](r), funcs[38](r), funcs[39](r), funcs[40](r), funcs[41](r), funcs[42](r), funcs[43](r), funcs[44](r), funcs[45](r), funcs[46](r), funcs[47](r), funcs[48](r), funcs[49](r), funcs[50](r), funcs[51](r), funcs[52](r), funcs[53](r), funcs[54](r), funcs[55](r) };
                // Reached for a count of 0 and for every count above 56. With 0 selectors the
                // delegate ignores its input and yields an empty array on each call. With 60 it
                // yields 60 elements, calling funcs[0] through funcs[59] in turn.
                default:
                    // Count is copied into a local before the lambda is built, so the loop bound
                    // and the array length stay at their creation-time value. Later additions to
                    // the list are therefore ignored, as in the fixed-width cases above, while
                    // removals make funcs[i] throw once i reaches the new Count.
                    var count = funcs.Count;
                    // Only count and the funcs reference are captured, and the lambda keeps no
                    // other state between calls. Repeated calls with the same input and an
                    // unchanged list give arrays with equal contents, as far as the selectors
                    // return the same values.
                    return r =>
                    {
                        // The array is allocated at full length up front, so the loop writes every
                        // slot exactly once. No slot stays null unless its selector returned null.
                        // With count 0 this is a zero-length array and the loop below does not
                        // run.
                        var values = new object[count];
                        // Iterates in ascending index order, which gives the same call order as
                        // the array initializers in the fixed cases. For count 58, funcs[0] is
                        // invoked first and funcs[57] last.
                        for (var i = 0; i < count; i++)
                        {
                            // Slot i always receives the result of selector i, so a value's
                            // position in the array is its selector's position in the list. If any
                            // selector throws, the exception leaves the lambda and the partly
                            // filled array is dropped, never returned.
                            values[i] = funcs[i](r);
                        }
                        // The array is returned as it is, with no copy and no trimming. Its Length
                        // equals the count captured when the delegate was created.
                        return values;
                    };
            }
        }
    }
}
