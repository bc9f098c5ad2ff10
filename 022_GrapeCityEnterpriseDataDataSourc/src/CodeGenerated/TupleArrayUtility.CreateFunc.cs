/*
 * Builds a delegate that turns one input value into a fresh object array by calling a list of
 * per-column getter delegates in index order. The element count of names picks one fixed-length
 * lambda. A count of 0 yields the shared empty array. Counts 1 through 40 and exactly 634 yield
 * lambdas that call vGetters[0] up to vGetters[count - 1]. Any other count leaves the result null
 * and makes CreateFunc throw NotSupportedException when it is called, not later when the delegate
 * runs. Callers build the delegate once and then invoke it once per input value. Each invocation
 * reads the captured getter list again.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    // auto gen
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// 根据类型信息，创建 T => object[] 转换的方法
        /// </summary>
        public static Func<Tin, object[]> CreateFunc<Tin>(List<string> names, List<Type> types, List<Func<Tin, object>> vGetters)
        {
            // The null start value is how unsupported counts are detected. The conditions below
            // are separate if statements, not an else-if chain, so every one is tested even after
            // a match. Each tests a different constant against the same Count, so at most one of
            // them assigns. If no branch matches, for example a count of 41, result stays null and
            // the check after the generated block throws. A null names list throws
            // NullReferenceException on this first Count access, before any delegate is built.
            Func<Tin, object[]> result = null;
            // For zero columns the lambda never touches vGetters, so the getter list's contents do
            // not matter in this case. Array.Empty<object>() returns one cached, shared
            // zero-length instance. Every row therefore maps to the same array object rather than
            // a new allocation. That is harmless because a zero-length array has no elements that
            // could be written.
            if (names.Count == 0) result = (r) => Array.Empty<object>();

            // generated code
            if (names.Count == 1) result = (r) => new object[]{vGetters[0](r)};
            // Worked example: names holds two entries and vGetters holds r => r.Id and r =>
            // r.Name. Count is 2, so only this branch assigns. Invoking the delegate on a row
            // whose Id is 5 and Name is "x" calls vGetters[0] and then vGetters[1], and returns a
            // new two-element array holding 5 and "x". A value-type result such as 5 is boxed by
            // the getter itself, because each getter already returns object.
            if (names.Count == 2) result = (r) => new object[]{vGetters[0](r),vGetters[1](r)};
            // C# evaluates array initializer elements left to right. vGetters[0](r),
            // vGetters[1](r) and vGetters[2](r) therefore always run in that order, and each runs
            // exactly once per invocation. This matters if a getter has side effects or depends on
            // an earlier getter having run. Reordering the getters in the list reorders both the
            // calls and the output positions together.
            if (names.Count == 3) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r)};
            // Only the count of names chooses the branch; the count of vGetters is never compared
            // with it. If names has 4 entries but vGetters has only 3, CreateFunc still succeeds.
            // The failure appears on the first invocation, when the List indexer throws
            // ArgumentOutOfRangeException for vGetters[3]. By then vGetters[0] through vGetters[2]
            // have already run for that row. If vGetters has more entries than names, the extra
            // getters are never called.
            if (names.Count == 4) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r)};
            if (names.Count == 5) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r)};
            if (names.Count == 6) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r)};
            if (names.Count == 7) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r)};
            if (names.Count == 8) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r)};
            // The lambda captures the vGetters parameter variable, not a snapshot of its elements.
            // The indexer is evaluated again on every invocation. Adding, removing or replacing
            // getters in the same List after CreateFunc returns changes what later calls produce,
            // or makes them throw if the list shrinks below nine entries. The delegate also keeps
            // the list, and every getter in it, reachable for as long as the delegate lives.
            if (names.Count == 9) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r)};
            if (names.Count == 10) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r)};
            if (names.Count == 11) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r)};
            // Every invocation allocates a new array of exactly twelve elements. Arrays returned
            // for different rows never share storage, so a caller may store or modify one result
            // without affecting results for other rows. Output position i always holds the value
            // of vGetters[i] for that row, so the getter order is the column order of the produced
            // arrays.
            if (names.Count == 12) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r)};
            if (names.Count == 13) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r)};
            if (names.Count == 14) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r)};
            if (names.Count == 15) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r)};
            if (names.Count == 16) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r)};
            if (names.Count == 17) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r)};
            if (names.Count == 18) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r)};
            if (names.Count == 19) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r)};
            // If any getter throws, the exception leaves the delegate unchanged. The array under
            // construction is never returned, so no partly filled array reaches the caller. The
            // getters that ran before the failing one have already executed, while those after it
            // are skipped. With twenty columns, a throw in vGetters[7] means getters 0 to 6 ran
            // and getters 8 to 19 did not.
            if (names.Count == 20) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r)};
            if (names.Count == 21) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r)};
            if (names.Count == 22) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r)};
            if (names.Count == 23) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r)};
            // The same r is passed to every getter. When Tin is a value type, each call receives
            // its own copy, so a getter that mutates its argument does not affect what the next
            // getter sees. When Tin is a reference type, all getters see the same object, so state
            // changed by one getter is visible to the later ones in this row.
            if (names.Count == 24) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r)};
            if (names.Count == 25) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r)};
            if (names.Count == 26) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r)};
            if (names.Count == 27) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r)};
            if (names.Count == 28) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r),vGetters[27](r)};
            if (names.Count == 29) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r),vGetters[27](r),vGetters[28](r)};
            // Creating the delegate costs at most a fixed series of integer comparisons plus one
            // closure allocation, whatever the count. Each call to CreateFunc builds a new
            // delegate even for identical arguments, so callers that map many rows should create
            // the delegate once and reuse it rather than calling CreateFunc per row.
            if (names.Count == 30) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r),vGetters[27](r),vGetters[28](r),vGetters[29](r)};
            if (names.Count == 31) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r),vGetters[27](r),vGetters[28](r),vGetters[29](r),vGetters[30](r)};
            if (names.Count == 32) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r),vGetters[27](r),vGetters[28](r),vGetters[29](r),vGetters[30](r),vGetters[31](r)};
            if (names.Count == 33) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r),vGetters[27](r),vGetters[28](r),vGetters[29](r),vGetters[30](r),vGetters[31](r),vGetters[32](r)};
            if (names.Count == 34) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r),vGetters[27](r),vGetters[28](r),vGetters[29](r),vGetters[30](r),vGetters[31](r),vGetters[32](r),vGetters[33](r)};
            if (names.Count == 35) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r),vGetters[27](r),vGetters[28](r),vGetters[29](r),vGetters[30](r),vGetters[31](r),vGetters[32](r),vGetters[33](r),vGetters[34](r)};
            // The lambdas hold no mutable fields of their own; their only captured state is the
            // vGetters variable. Concurrent invocations therefore share only the getter list and
            // whatever the getters themselves touch. Any synchronisation those need is up to the
            // getters and to whoever owns the list.
            if (names.Count == 36) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r),vGetters[27](r),vGetters[28](r),vGetters[29](r),vGetters[30](r),vGetters[31](r),vGetters[32](r),vGetters[33](r),vGetters[34](r),vGetters[35](r)};
            if (names.Count == 37) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r),vGetters[27](r),vGetters[28](r),vGetters[29](r),vGetters[30](r),vGetters[31](r),vGetters[32](r),vGetters[33](r),vGetters[34](r),vGetters[35](r),vGetters[36](r)};
            if (names.Count == 38) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r),vGetters[27](r),vGetters[28](r),vGetters[29](r),vGetters[30](r),vGetters[31](r),vGetters[32](r),vGetters[33](r),vGetters[34](r),vGetters[35](r),vGetters[36](r),vGetters[37](r)};
            if (names.Count == 39) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r),vGetters[27](r),vGetters[28](r),vGetters[29](r),vGetters[30](r),vGetters[31](r),vGetters[32](r),vGetters[33](r),vGetters[34](r),vGetters[35](r),vGetters[36](r),vGetters[37](r),vGetters[38](r)};
            // This is the highest count in the consecutive run that starts at 1. Counts from 41 to
            // 633 match no branch and end in NotSupportedException. Supporting a new count means
            // adding another branch whose index list runs from 0 to count minus 1 without gaps.
            // Otherwise the array would miss or repeat a column.
            if (names.Count == 40) result = (r) => new object[]{vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r),vGetters[27](r),vGetters[28](r),vGetters[29](r),vGetters[30](r),vGetters[31](r),vGetters[32](r),vGetters[33](r),vGetters[34](r),vGetters[35](r),vGetters[36](r),vGetters[37](r),vGetters[38](r),vGetters[39](r)};
            // This branch matches only a count of exactly 634; 633 or 635 still throws at
            // creation. The initializer lists indices 0 through 633, ten per line, so output
            // position i is again vGetters[i]. The left-to-right evaluation order and the
            // list-length rule from the smaller branches hold unchanged: a getter list shorter
            // than 634 fails on invocation at the first missing index.
            if (names.Count == 634) result = (r) => new object[]{
                vGetters[0](r),vGetters[1](r),vGetters[2](r),vGetters[3](r),vGetters[4](r),vGetters[5](r),vGetters[6](r),vGetters[7](r),vGetters[8](r),vGetters[9](r),
                vGetters[10](r),vGetters[11](r),vGetters[12](r),vGetters[13](r),vGetters[14](r),vGetters[15](r),vGetters[16](r),vGetters[17](r),vGetters[18](r),vGetters[19](r),
                vGetters[20](r),vGetters[21](r),vGetters[22](r),vGetters[23](r),vGetters[24](r),vGetters[25](r),vGetters[26](r),vGetters[27](r),vGetters[28](r),vGetters[29](r),
                vGetters[30](r),vGetters[31](r),vGetters[32](r),vGetters[33](r),vGetters[34](r),vGetters[35](r),vGetters[36](r),vGetters[37](r),vGetters[38](r),vGetters[39](r),
                vGetters[40](r),vGetters[41](r),vGetters[42](r),vGetters[43](r),vGetters[44](r),vGetters[45](r),vGetters[46](r),vGetters[47](r),vGetters[48](r),vGetters[49](r),
                vGetters[50](r),vGetters[51](r),vGetters[52](r),vGetters[53](r),vGetters[54](r),vGetters[55](r),vGetters[56](r),vGetters[57](r),vGetters[58](r),vGetters[59](r),
                vGetters[60](r),vGetters[61](r),vGetters[62](r),vGetters[63](r),vGetters[64](r),vGetters[65](r),vGetters[66](r),vGetters[67](r),vGetters[68](r),vGetters[69](r),
                vGetters[70](r),vGetters[71](r),vGetters[72](r),vGetters[73](r),vGetters[74](r),vGetters[75](r),vGetters[76](r),vGetters[77](r),vGetters[78](r),vGetters[79](r),
                vGetters[80](r),vGetters[81](r),vGetters[82](r),vGetters[83](r),vGetters[84](r),vGetters[85](r),vGetters[86](r),vGetters[87](r),vGetters[88](r),vGetters[89](r),
                vGetters[90](r),vGetters[91](r),vGetters[92](r),vGetters[93](r),vGetters[94](r),vGetters[95](r),vGetters[96](r),vGetters[97](r),vGetters[98](r),vGetters[99](r),
                vGetters[100](r),vGetters[101](r),vGetters[102](r),vGetters[103](r),vGetters[104](r),vGetters[105](r),vGetters[106](r),vGetters[107](r),vGetters[108](r),vGetters[109](r),
                vGetters[110](r),vGetters[111](r),vGetters[112](r),vGetters[113](r),vGetters[114](r),vGetters[115](r),vGetters[116](r),vGetters[117](r),vGetters[118](r),vGetters[119](r),
                vGetters[120](r),vGetters[121](r),vGetters[122](r),vGetters[123](r),vGetters[124](r),vGetters[125](r),vGetters[126](r),vGetters[127](r),vGetters[128](r),vGetters[129](r),
                vGetters[130](r),vGetters[131](r),vGetters[132](r),vGetters[133](r),vGetters[134](r),vGetters[135](r),vGetters[136](r),vGetters[137](r),vGetters[138](r),vGetters[139](r),
                vGetters[140](r),vGetters[141](r),vGetters[142](r),vGetters[143](r),vGetters[144](r),vGetters[145](r),vGetters[146](r),vGetters[147](r),vGetters[148](r),vGetters[149](r),
                vGetters[150](r),vGetters[151](r),vGetters[152](r),vGetters[153](r),vGetters[154](r),vGetters[155](r),vGetters[156](r),vGetters[157](r),vGetters[158](r),vGetters[159](r),
                vGetters[160](r),vGetters[161](r),vGetters[162](r),vGetters[163](r),vGetters[164](r),vGetters[165](r),vGetters[166](r),vGetters[167](r),vGetters[168](r),vGetters[169](r),
                vGetters[170](r),vGetters[171](r),vGetters[172](r),vGetters[173](r),vGetters[174](r),vGetters[175](r),vGetters[176](r),vGetters[177](r),vGetters[178](r),vGetters[179](r),
                vGetters[180](r),vGetters[181](r),vGetters[182](r),vGetters[183](r),vGetters[184](r),vGetters[185](r),vGetters[186](r),vGetters[187](r),vGetters[188](r),vGetters[189](r),
                vGetters[190](r),vGetters[191](r),vGetters[192](r),vGetters[193](r),vGetters[194](r),vGetters[195](r),vGetters[196](r),vGetters[197](r),vGetters[198](r),vGetters[199](r),
                vGetters[200](r),vGetters[201](r),vGetters[202](r),vGetters[203](r),vGetters[204](r),vGetters[205](r),vGetters[206](r),vGetters[207](r),vGetters[208](r),vGetters[209](r),
                vGetters[210](r),vGetters[211](r),vGetters[212](r),vGetters[213](r),vGetters[214](r),vGetters[215](r),vGetters[216](r),vGetters[217](r),vGetters[218](r),vGetters[219](r),
                vGetters[220](r),vGetters[221](r),vGetters[222](r),vGetters[223](r),vGetters[224](r),vGetters[225](r),vGetters[226](r),vGetters[227](r),vGetters[228](r),vGetters[229](r),
                vGetters[230](r),vGetters[231](r),vGetters[232](r),vGetters[233](r),vGetters[234](r),vGetters[235](r),vGetters[236](r),vGetters[237](r),vGetters[238](r),vGetters[239](r),
                vGetters[240](r),vGetters[241](r),vGetters[242](r),vGetters[243](r),vGetters[244](r),vGetters[245](r),vGetters[246](r),vGetters[247](r),vGetters[248](r),vGetters[249](r),
                vGetters[250](r),vGetters[251](r),vGetters[252](r),vGetters[253](r),vGetters[254](r),vGetters[255](r),vGetters[256](r),vGetters[257](r),vGetters[258](r),vGetters[259](r),
                vGetters[260](r),vGetters[261](r),vGetters[262](r),vGetters[263](r),vGetters[264](r),vGetters[265](r),vGetters[266](r),vGetters[267](r),vGetters[268](r),vGetters[269](r),
                vGetters[270](r),vGetters[271](r),vGetters[272](r),vGetters[273](r),vGetters[274](r),vGetters[275](r),vGetters[276](r),vGetters[277](r),vGetters[278](r),vGetters[279](r),
                vGetters[280](r),vGetters[281](r),vGetters[282](r),vGetters[283](r),vGetters[284](r),vGetters[285](r),vGetters[286](r),vGetters[287](r),vGetters[288](r),vGetters[289](r),
                vGetters[290](r),vGetters[291](r),vGetters[292](r),vGetters[293](r),vGetters[294](r),vGetters[295](r),vGetters[296](r),vGetters[297](r),vGetters[298](r),vGetters[299](r),
                vGetters[300](r),vGetters[301](r),vGetters[302](r),vGetters[303](r),vGetters[304](r),vGetters[305](r),vGetters[306](r),vGetters[307](r),vGetters[308](r),vGetters[309](r),
                vGetters[310](r),vGetters[311](r),vGetters[312](r),vGetters[313](r),vGetters[314](r),vGetters[315](r),vGetters[316](r),vGetters[317](r),vGetters[318](r),vGetters[319](r),
                vGetters[320](r),vGetters[321](r),vGetters[322](r),vGetters[323](r),vGetters[324](r),vGetters[325](r),vGetters[326](r),vGetters[327](r),vGetters[328](r),vGetters[329](r),
                vGetters[330](r),vGetters[331](r),vGetters[332](r),vGetters[333](r),vGetters[334](r),vGetters[335](r),vGetters[336](r),vGetters[337](r),vGetters[338](r),vGetters[339](r),
                vGetters[340](r),vGetters[341](r),vGetters[342](r),vGetters[343](r),vGetters[344](r),vGetters[345](r),vGetters[346](r),vGetters[347](r),vGetters[348](r),vGetters[349](r),
                vGetters[350](r),vGetters[351](r),vGetters[352](r),vGetters[353](r),vGetters[354](r),vGetters[355](r),vGetters[356](r),vGetters[357](r),vGetters[358](r),vGetters[359](r),
                vGetters[360](r),vGetters[361](r),vGetters[362](r),vGetters[363](r),vGetters[364](r),vGetters[365](r),vGetters[366](r),vGetters[367](r),vGetters[368](r),vGetters[369](r),
                vGetters[370](r),vGetters[371](r),vGetters[372](r),vGetters[373](r),vGetters[374](r),vGetters[375](r),vGetters[376](r),vGetters[377](r),vGetters[378](r),vGetters[379](r),
                vGetters[380](r),vGetters[381](r),vGetters[382](r),vGetters[383](r),vGetters[384](r),vGetters[385](r),vGetters[386](r),vGetters[387](r),vGetters[388](r),vGetters[389](r),
                vGetters[390](r),vGetters[391](r),vGetters[392](r),vGetters[393](r),vGetters[394](r),vGetters[395](r),vGetters[396](r),vGetters[397](r),vGetters[398](r),vGetters[399](r),
                vGetters[400](r),vGetters[401](r),vGetters[402](r),vGetters[403](r),vGetters[404](r),vGetters[405](r),vGetters[406](r),vGetters[407](r),vGetters[408](r),vGetters[409](r),
                vGetters[410](r),vGetters[411](r),vGetters[412](r),vGetters[413](r),vGetters[414](r),vGetters[415](r),vGetters[416](r),vGetters[417](r),vGetters[418](r),vGetters[419](r),
                vGetters[420](r),vGetters[421](r),vGetters[422](r),vGetters[423](r),vGetters[424](r),vGetters[425](r),vGetters[426](r),vGetters[427](r),vGetters[428](r),vGetters[429](r),
                vGetters[430](r),vGetters[431](r),vGetters[432](r),vGetters[433](r),vGetters[434](r),vGetters[435](r),vGetters[436](r),vGetters[437](r),vGetters[438](r),vGetters[439](r),
                vGetters[440](r),vGetters[441](r),vGetters[442](r),vGetters[443](r),vGetters[444](r),vGetters[445](r),vGetters[446](r),vGetters[447](r),vGetters[448](r),vGetters[449](r),
                vGetters[450](r),vGetters[451](r),vGetters[452](r),vGetters[453](r),vGetters[454](r),vGetters[455](r),vGetters[456](r),vGetters[457](r),vGetters[458](r),vGetters[459](r),
                vGetters[460](r),vGetters[461](r),vGetters[462](r),vGetters[463](r),vGetters[464](r),vGetters[465](r),vGetters[466](r),vGetters[467](r),vGetters[468](r),vGetters[469](r),
                vGetters[470](r),vGetters[471](r),vGetters[472](r),vGetters[473](r),vGetters[474](r),vGetters[475](r),vGetters[476](r),vGetters[477](r),vGetters[478](r),vGetters[479](r),
                vGetters[480](r),vGetters[481](r),vGetters[482](r),vGetters[483](r),vGetters[484](r),vGetters[485](r),vGetters[486](r),vGetters[487](r),vGetters[488](r),vGetters[489](r),
                vGetters[490](r),vGetters[491](r),vGetters[492](r),vGetters[493](r),vGetters[494](r),vGetters[495](r),vGetters[496](r),vGetters[497](r),vGetters[498](r),vGetters[499](r),
                vGetters[500](r),vGetters[501](r),vGetters[502](r),vGetters[503](r),vGetters[504](r),vGetters[505](r),vGetters[506](r),vGetters[507](r),vGetters[508](r),vGetters[509](r),
                vGetters[510](r),vGetters[511](r),vGetters[512](r),vGetters[513](r),vGetters[514](r),vGetters[515](r),vGetters[516](r),vGetters[517](r),vGetters[518](r),vGetters[519](r),
                vGetters[520](r),vGetters[521](r),vGetters[522](r),vGetters[523](r),vGetters[524](r),vGetters[525](r),vGetters[526](r),vGetters[527](r),vGetters[528](r),vGetters[529](r),
                vGetters[530](r),vGetters[531](r),vGetters[532](r),vGetters[533](r),vGetters[534](r),vGetters[535](r),vGetters[536](r),vGetters[537](r),vGetters[538](r),vGetters[539](r),
                vGetters[540](r),vGetters[541](r),vGetters[542](r),vGetters[543](r),vGetters[544](r),vGetters[545](r),vGetters[546](r),vGetters[547](r),vGetters[548](r),vGetters[549](r),
                vGetters[550](r),vGetters[551](r),vGetters[552](r),vGetters[553](r),vGetters[554](r),vGetters[555](r),vGetters[556](r),vGetters[557](r),vGetters[558](r),vGetters[559](r),
                vGetters[560](r),vGetters[561](r),vGetters[562](r),vGetters[563](r),vGetters[564](r),vGetters[565](r),vGetters[566](r),vGetters[567](r),vGetters[568](r),vGetters[569](r),
                vGetters[570](r),vGetters[571](r),vGetters[572](r),vGetters[573](r),vGetters[574](r),vGetters[575](r),vGetters[576](r),vGetters[577](r),vGetters[578](r),vGetters[579](r),
                vGetters[580](r),vGetters[581](r),vGetters[582](r),vGetters[583](r),vGetters[584](r),vGetters[585](r),vGetters[586](r),vGetters[587](r),vGetters[588](r),vGetters[589](r),
                vGetters[590](r),vGetters[591](r),vGetters[592](r),vGetters[593](r),vGetters[594](r),vGetters[595](r),vGetters[596](r),vGetters[597](r),vGetters[598](r),vGetters[599](r),
                vGetters[600](r),vGetters[601](r),vGetters[602](r),vGetters[603](r),vGetters[604](r),vGetters[605](r),vGetters[606](r),vGetters[607](r),vGetters[608](r),vGetters[609](r),
                vGetters[610](r),vGetters[611](r),vGetters[612](r),vGetters[613](r),vGetters[614](r),vGetters[615](r),vGetters[616](r),vGetters[617](r),vGetters[618](r),vGetters[619](r),
                vGetters[620](r),vGetters[621](r),vGetters[622](r),vGetters[623](r),vGetters[624](r),vGetters[625](r),vGetters[626](r),vGetters[627](r),vGetters[628](r),vGetters[629](r),
                vGetters[630](r),vGetters[631](r),vGetters[632](r),vGetters[633](r)};
            // generated code end

            if (result is null)
                throw new NotSupportedException("Tuple 最多支持40个参数");

            // Reaching this return means exactly one branch assigned, so the returned delegate is
            // never null. Its array length always equals the count of names at the moment
            // CreateFunc ran. Removing entries from names afterwards does not change the length,
            // because only vGetters is read again on each call.
            return result;
        }
    }
}
