/*
 * Turns a list of projection functions into one function that maps an input value to an object
 * array, with one slot per projection in list order. ConvertToFunctionToArray chooses a
 * hand-unrolled array builder by the list's count at conversion time. Every built delegate keeps a
 * reference to the list and reads its entries by index on each call, so the list must keep at
 * least that many entries for as long as the delegate is used. Counts without a matching case fall
 * through to code that assembles C# source text for an equivalent builder and then return null.
 * ToArray is the single-projection form, applied directly to one value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;

/// <summary>
/// Static and stateless, with no fields, so its methods share nothing between calls except the list
/// a caller passes in and the delegates built over that list.
/// </summary>
public static class TupleArrayUtility
{
    /// <summary>
    /// Extension method that applies one projection to a value and wraps the result, so 5.ToArray(x
    /// =&gt; x * 2) gives a one-element array holding a boxed 10. The value reaches f0 unchanged,
    /// null included. A null f0 throws NullReferenceException when it is invoked, and any exception
    /// from f0 escapes to the caller.
    /// </summary>
    public static object[] ToArray<Tin>(
        this Tin Tin0,
        Func<Tin, object> f0)
    {
        // The array is created fresh on every call, so a caller may keep or modify it without
        // affecting later calls.
        var data = new object[] { f0(Tin0) };
        return data;
    }
    /// <summary>
    /// Builds one delegate per list that runs every projection on an input and gathers the results.
    /// The count read here fixes the array length: entries added to the list later are ignored, and
    /// if the list shrinks below that count the delegate throws ArgumentOutOfRangeException when it
    /// reaches the missing index. A null list throws at the Count read, before any case is chosen.
    /// </summary>
    public static Func<Tin, object[]> ConvertToFunctionToArray<Tin>(
        List<Func<Tin, object>> f)
    {
        // Dispatch is on exact counts. The values 1 through 23, 522 and 523 each have a case;
        // every other count, zero included, leaves the switch and reaches the text-building code
        // after it.
        switch (f.Count)
        {
            // Single-projection case. It yields what ToArray yields, but as a reusable delegate
            // rather than a one-off call.
            case 1:
            {
                // The local function captures the list variable, not the delegate currently stored
                // at index 0, so replacing f[0] after conversion changes what later calls return.
                object F(Tin r) => f[0](r);
                // Each call allocates a new one-element array; with f holding x => x + 1 and input
                // 4, the result holds a boxed 5.
                return (Tin r) => { return new[] { F(r) }; };
            }
            // Two projections: with f holding x => x * 2 and x => x + 1 and input 5, the returned
            // delegate gives 10 in slot 0 and 6 in slot 1.
            case 2:
            {
                // Both local functions close over the same list, so one later change to the list
                // is seen by both slots.
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                // Array initializer elements are evaluated left to right, so F0 runs before F1,
                // and any side effects of the projections happen in list order, once each per
                // call.
                return (Tin r) => { return new[] { F0(r), F1(r) }; };
            }
            // Every later case repeats this pattern with one more local function, so slot k of the
            // result always holds f[k] applied to the same input.
            case 3:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                // All three projections receive the same input r, and none sees another's result,
                // so no projection can build on an earlier slot.
                return (Tin r) => { return new[] { F0(r), F1(r), F2(r) }; };
            }
            // Four projections; f[0] through f[3] must exist when the delegate runs, not only when
            // it is built.
            case 4:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                // new[] infers object[] because each local function is declared to return object,
                // so value-type results are boxed into their slots.
                return (Tin r) => { return new[] { F0(r), F1(r), F2(r), F3(r) }; };
            }
            // Five projections; the highest index read is 4, one below the count, which keeps
            // every read in range while the list keeps its length.
            case 5:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                // A null returned by a projection becomes a null slot; the array length stays five
                // regardless of what the projections return.
                return (Tin r) => { return new[] { F0(r), F1(r), F2(r), F3(r), F4(r) }; };
            }
            // Six projections, read at indices 0 through 5 on each call.
            case 6:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                // If a projection throws, the exception leaves the delegate and no array is
                // returned; the projections to its right do not run for that call.
                return (Tin r) => { return new[] { F0(r), F1(r), F2(r), F3(r), F4(r), F5(r) }; };
            }
            // Seven projections. A null entry in the list passes conversion unnoticed and throws
            // NullReferenceException only when a call reaches that slot.
            case 7:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                return (Tin r) => { return new[] { F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r) }; };
            }
            // Eight projections, indices 0 through 7. The same list can be converted again to get
            // another delegate, and both delegates then read the same entries.
            case 8:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                return (Tin r) => { return new[] { F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r) }; };
            }
            // Nine projections; with nine copies of x => x and input 3, every slot of the result
            // holds a boxed 3.
            case 9:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                return (Tin r) => { return new[] { F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r) }; };
            }
            // Ten projections. From this case on, the lambda body spans several lines only for
            // layout, and its behaviour matches the shorter cases.
            case 10:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                object F9(Tin r) => f[9](r);
                return (Tin r) =>
                {
                    return new[] { F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r), F9(r) };
                };
            }
            // Eleven projections, f[0] through f[10]. Each call performs one list index lookup and
            // one delegate invocation per slot.
            case 11:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                object F9(Tin r) => f[9](r);
                object F10(Tin r) => f[10](r);
                return (Tin r) =>
                {
                    return new[] { F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r), F9(r), F10(r) };
                };
            }
            // Twelve projections; the returned array has length 12 and index 11 holds the last
            // projection's value.
            case 12:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                object F9(Tin r) => f[9](r);
                object F10(Tin r) => f[10](r);
                object F11(Tin r) => f[11](r);
                return (Tin r) =>
                {
                    return new[]
                    {
                        F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r), F9(r), F10(r), F11(r)
                    };
                };
            }
            // Thirteen projections, read at indices 0 through 12.
            case 13:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                object F9(Tin r) => f[9](r);
                object F10(Tin r) => f[10](r);
                object F11(Tin r) => f[11](r);
                object F12(Tin r) => f[12](r);
                return (Tin r) =>
                {
                    return new[]
                    {
                        F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r), F9(r), F10(r), F11(r), F12(r)
                    };
                };
            }
            // Fourteen projections; the line break inside the initializer is layout only and does
            // not change slot order.
            case 14:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                object F9(Tin r) => f[9](r);
                object F10(Tin r) => f[10](r);
                object F11(Tin r) => f[11](r);
                object F12(Tin r) => f[12](r);
                object F13(Tin r) => f[13](r);
                return (Tin r) =>
                {
                    return new[]
                    {
                        F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r), F9(r), F10(r), F11(r), F12(r),
                        F13(r)
                    };
                };
            }
            // Fifteen projections, indices 0 through 14.
            case 15:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                object F9(Tin r) => f[9](r);
                object F10(Tin r) => f[10](r);
                object F11(Tin r) => f[11](r);
                object F12(Tin r) => f[12](r);
                object F13(Tin r) => f[13](r);
                object F14(Tin r) => f[14](r);
                return (Tin r) =>
                {
                    return new[]
                    {
                        F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r), F9(r), F10(r), F11(r), F12(r),
                        F13(r), F14(r)
                    };
                };
            }
            // Sixteen projections, indices 0 through 15.
            case 16:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                object F9(Tin r) => f[9](r);
                object F10(Tin r) => f[10](r);
                object F11(Tin r) => f[11](r);
                object F12(Tin r) => f[12](r);
                object F13(Tin r) => f[13](r);
                object F14(Tin r) => f[14](r);
                object F15(Tin r) => f[15](r);
                return (Tin r) =>
                {
                    return new[]
                    {
                        F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r), F9(r), F10(r), F11(r), F12(r),
                        F13(r), F14(r), F15(r)
                    };
                };
            }
            // Seventeen projections, indices 0 through 16.
            case 17:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                object F9(Tin r) => f[9](r);
                object F10(Tin r) => f[10](r);
                object F11(Tin r) => f[11](r);
                object F12(Tin r) => f[12](r);
                object F13(Tin r) => f[13](r);
                object F14(Tin r) => f[14](r);
                object F15(Tin r) => f[15](r);
                object F16(Tin r) => f[16](r);
                return (Tin r) =>
                {
                    return new[]
                    {
                        F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r), F9(r), F10(r), F11(r), F12(r),
                        F13(r), F14(r), F15(r), F16(r)
                    };
                };
            }
            // Eighteen projections, indices 0 through 17.
            case 18:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                object F9(Tin r) => f[9](r);
                object F10(Tin r) => f[10](r);
                object F11(Tin r) => f[11](r);
                object F12(Tin r) => f[12](r);
                object F13(Tin r) => f[13](r);
                object F14(Tin r) => f[14](r);
                object F15(Tin r) => f[15](r);
                object F16(Tin r) => f[16](r);
                object F17(Tin r) => f[17](r);
                return (Tin r) =>
                {
                    return new[]
                    {
                        F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r), F9(r), F10(r), F11(r), F12(r),
                        F13(r), F14(r), F15(r), F16(r), F17(r)
                    };
                };
            }
            // Nineteen projections, indices 0 through 18.
            case 19:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                object F9(Tin r) => f[9](r);
                object F10(Tin r) => f[10](r);
                object F11(Tin r) => f[11](r);
                object F12(Tin r) => f[12](r);
                object F13(Tin r) => f[13](r);
                object F14(Tin r) => f[14](r);
                object F15(Tin r) => f[15](r);
                object F16(Tin r) => f[16](r);
                object F17(Tin r) => f[17](r);
                object F18(Tin r) => f[18](r);
                return (Tin r) =>
                {
                    return new[]
                    {
                        F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r), F9(r), F10(r), F11(r), F12(r),
                        F13(r), F14(r), F15(r), F16(r), F17(r), F18(r)
                    };
                };
            }
            // Twenty projections, indices 0 through 19.
            case 20:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                object F9(Tin r) => f[9](r);
                object F10(Tin r) => f[10](r);
                object F11(Tin r) => f[11](r);
                object F12(Tin r) => f[12](r);
                object F13(Tin r) => f[13](r);
                object F14(Tin r) => f[14](r);
                object F15(Tin r) => f[15](r);
                object F16(Tin r) => f[16](r);
                object F17(Tin r) => f[17](r);
                object F18(Tin r) => f[18](r);
                object F19(Tin r) => f[19](r);
                return (Tin r) =>
                {
                    return new[]
                    {
                        F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r), F9(r), F10(r), F11(r), F12(r),
                        F13(r), F14(r), F15(r), F16(r), F17(r), F18(r), F19(r)
                    };
                };
            }
            // Twenty-one projections, indices 0 through 20.
            case 21:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                object F9(Tin r) => f[9](r);
                object F10(Tin r) => f[10](r);
                object F11(Tin r) => f[11](r);
                object F12(Tin r) => f[12](r);
                object F13(Tin r) => f[13](r);
                object F14(Tin r) => f[14](r);
                object F15(Tin r) => f[15](r);
                object F16(Tin r) => f[16](r);
                object F17(Tin r) => f[17](r);
                object F18(Tin r) => f[18](r);
                object F19(Tin r) => f[19](r);
                object F20(Tin r) => f[20](r);
                return (Tin r) =>
                {
                    return new[]
                    {
                        F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r), F9(r), F10(r), F11(r), F12(r),
                        F13(r), F14(r), F15(r), F16(r), F17(r), F18(r), F19(r), F20(r)
                    };
                };
            }
            // Twenty-two projections, indices 0 through 21.
            case 22:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                object F9(Tin r) => f[9](r);
                object F10(Tin r) => f[10](r);
                object F11(Tin r) => f[11](r);
                object F12(Tin r) => f[12](r);
                object F13(Tin r) => f[13](r);
                object F14(Tin r) => f[14](r);
                object F15(Tin r) => f[15](r);
                object F16(Tin r) => f[16](r);
                object F17(Tin r) => f[17](r);
                object F18(Tin r) => f[18](r);
                object F19(Tin r) => f[19](r);
                object F20(Tin r) => f[20](r);
                object F21(Tin r) => f[21](r);
                return (Tin r) =>
                {
                    return new[]
                    {
                        F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r), F9(r), F10(r), F11(r), F12(r),
                        F13(r), F14(r), F15(r), F16(r), F17(r), F18(r), F19(r), F20(r), F21(r)
                    };
                };
            }
            // Twenty-three projections, indices 0 through 22. This is the largest count that uses
            // local functions; counts 24 through 521 have no case and fall through.
            case 23:
            {
                object F0(Tin r) => f[0](r);
                object F1(Tin r) => f[1](r);
                object F2(Tin r) => f[2](r);
                object F3(Tin r) => f[3](r);
                object F4(Tin r) => f[4](r);
                object F5(Tin r) => f[5](r);
                object F6(Tin r) => f[6](r);
                object F7(Tin r) => f[7](r);
                object F8(Tin r) => f[8](r);
                object F9(Tin r) => f[9](r);
                object F10(Tin r) => f[10](r);
                object F11(Tin r) => f[11](r);
                object F12(Tin r) => f[12](r);
                object F13(Tin r) => f[13](r);
                object F14(Tin r) => f[14](r);
                object F15(Tin r) => f[15](r);
                object F16(Tin r) => f[16](r);
                object F17(Tin r) => f[17](r);
                object F18(Tin r) => f[18](r);
                object F19(Tin r) => f[19](r);
                object F20(Tin r) => f[20](r);
                object F21(Tin r) => f[21](r);
                object F22(Tin r) => f[22](r);
                return (Tin r) =>
                {
                    return new[]
                    {
                        F0(r), F1(r), F2(r), F3(r), F4(r), F5(r), F6(r), F7(r), F8(r), F9(r), F10(r), F11(r), F12(r),
                        F13(r), F14(r), F15(r), F16(r), F17(r), F18(r), F19(r), F20(r), F21(r), F22(r)
                    };
                };
            }
            // Count 522 reads the list directly inside the lambda instead of through local
            // functions, with the same outcome: slot k holds f[k](r) for k from 0 to 521,
            // evaluated left to right, and the list is still read on every call.
            case 522:
            {
                // The lambda captures the list itself, so the rule holds here as well: the list
                // must keep at least 522 entries while this delegate is in use.
                return (Tin r) =>
                {
                    return new[]
                    {
                        f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r),
                        f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r),
                        f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r), f[28](r), f[29](r),
                        f[30](r), f[31](r), f[32](r), f[33](r), f[34](r), f[35](r), f[36](r), f[37](r), f[38](r), f[39](r),
                        f[40](r), f[41](r), f[42](r), f[43](r), f[44](r), f[45](r), f[46](r), f[47](r), f[48](r), f[49](r),
                        f[50](r), f[51](r), f[52](r), f[53](r), f[54](r), f[55](r), f[56](r), f[57](r), f[58](r), f[59](r),
                        f[60](r), f[61](r), f[62](r), f[63](r), f[64](r), f[65](r), f[66](r), f[67](r), f[68](r), f[69](r),
                        f[70](r), f[71](r), f[72](r), f[73](r), f[74](r), f[75](r), f[76](r), f[77](r), f[78](r), f[79](r),
                        f[80](r), f[81](r), f[82](r), f[83](r), f[84](r), f[85](r), f[86](r), f[87](r), f[88](r), f[89](r),
                        f[90](r), f[91](r), f[92](r), f[93](r), f[94](r), f[95](r), f[96](r), f[97](r), f[98](r), f[99](r),
                        f[100](r), f[101](r), f[102](r), f[103](r), f[104](r), f[105](r), f[106](r), f[107](r), f[108](r), f[109](r),
                        f[110](r), f[111](r), f[112](r), f[113](r), f[114](r), f[115](r), f[116](r), f[117](r), f[118](r), f[119](r),
                        f[120](r), f[121](r), f[122](r), f[123](r), f[124](r), f[125](r), f[126](r), f[127](r), f[128](r), f[129](r),
                        f[130](r), f[131](r), f[132](r), f[133](r), f[134](r), f[135](r), f[136](r), f[137](r), f[138](r), f[139](r),
                        f[140](r), f[141](r), f[142](r), f[143](r), f[144](r), f[145](r), f[146](r), f[147](r), f[148](r), f[149](r),
                        f[150](r), f[151](r), f[152](r), f[153](r), f[154](r), f[155](r), f[156](r), f[157](r), f[158](r), f[159](r),
                        f[160](r), f[161](r), f[162](r), f[163](r), f[164](r), f[165](r), f[166](r), f[167](r), f[168](r), f[169](r),
                        f[170](r), f[171](r), f[172](r), f[173](r), f[174](r), f[175](r), f[176](r), f[177](r), f[178](r), f[179](r),
                        f[180](r), f[181](r), f[182](r), f[183](r), f[184](r), f[185](r), f[186](r), f[187](r), f[188](r), f[189](r),
                        f[190](r), f[191](r), f[192](r), f[193](r), f[194](r), f[195](r), f[196](r), f[197](r), f[198](r), f[199](r),
                        f[200](r), f[201](r), f[202](r), f[203](r), f[204](r), f[205](r), f[206](r), f[207](r), f[208](r), f[209](r),
                        f[210](r), f[211](r), f[212](r), f[213](r), f[214](r), f[215](r), f[216](r), f[217](r), f[218](r), f[219](r),
                        f[220](r), f[221](r), f[222](r), f[223](r), f[224](r), f[225](r), f[226](r), f[227](r), f[228](r), f[229](r),
                        f[230](r), f[231](r), f[232](r), f[233](r), f[234](r), f[235](r), f[236](r), f[237](r), f[238](r), f[239](r),
                        f[240](r), f[241](r), f[242](r), f[243](r), f[244](r), f[245](r), f[246](r), f[247](r), f[248](r), f[249](r),
                        f[250](r), f[251](r), f[252](r), f[253](r), f[254](r), f[255](r), f[256](r), f[257](r), f[258](r), f[259](r),
                        f[260](r), f[261](r), f[262](r), f[263](r), f[264](r), f[265](r), f[266](r), f[267](r), f[268](r), f[269](r),
                        f[270](r), f[271](r), f[272](r), f[273](r), f[274](r), f[275](r), f[276](r), f[277](r), f[278](r), f[279](r),
                        f[280](r), f[281](r), f[282](r), f[283](r), f[284](r), f[285](r), f[286](r), f[287](r), f[288](r), f[289](r),
                        f[290](r), f[291](r), f[292](r), f[293](r), f[294](r), f[295](r), f[296](r), f[297](r), f[298](r), f[299](r),
                        f[300](r), f[301](r), f[302](r), f[303](r), f[304](r), f[305](r), f[306](r), f[307](r), f[308](r), f[309](r),
                        f[310](r), f[311](r), f[312](r), f[313](r), f[314](r), f[315](r), f[316](r), f[317](r), f[318](r), f[319](r),
                        f[320](r), f[321](r), f[322](r), f[323](r), f[324](r), f[325](r), f[326](r), f[327](r), f[328](r), f[329](r),
                        f[330](r), f[331](r), f[332](r), f[333](r), f[334](r), f[335](r), f[336](r), f[337](r), f[338](r), f[339](r),
                        f[340](r), f[341](r), f[342](r), f[343](r), f[344](r), f[345](r), f[346](r), f[347](r), f[348](r), f[349](r),
                        f[350](r), f[351](r), f[352](r), f[353](r), f[354](r), f[355](r), f[356](r), f[357](r), f[358](r), f[359](r),
                        f[360](r), f[361](r), f[362](r), f[363](r), f[364](r), f[365](r), f[366](r), f[367](r), f[368](r), f[369](r),
                        f[370](r), f[371](r), f[372](r), f[373](r), f[374](r), f[375](r), f[376](r), f[377](r), f[378](r), f[379](r),
                        f[380](r), f[381](r), f[382](r), f[383](r), f[384](r), f[385](r), f[386](r), f[387](r), f[388](r), f[389](r),
                        f[390](r), f[391](r), f[392](r), f[393](r), f[394](r), f[395](r), f[396](r), f[397](r), f[398](r), f[399](r),
                        f[400](r), f[401](r), f[402](r), f[403](r), f[404](r), f[405](r), f[406](r), f[407](r), f[408](r), f[409](r),
                        f[410](r), f[411](r), f[412](r), f[413](r), f[414](r), f[415](r), f[416](r), f[417](r), f[418](r), f[419](r),
                        f[420](r), f[421](r), f[422](r), f[423](r), f[424](r), f[425](r), f[426](r), f[427](r), f[428](r), f[429](r),
                        f[430](r), f[431](r), f[432](r), f[433](r), f[434](r), f[435](r), f[436](r), f[437](r), f[438](r), f[439](r),
                        f[440](r), f[441](r), f[442](r), f[443](r), f[444](r), f[445](r), f[446](r), f[447](r), f[448](r), f[449](r),
                        f[450](r), f[451](r), f[452](r), f[453](r), f[454](r), f[455](r), f[456](r), f[457](r), f[458](r), f[459](r),
                        f[460](r), f[461](r), f[462](r), f[463](r), f[464](r), f[465](r), f[466](r), f[467](r), f[468](r), f[469](r),
                        f[470](r), f[471](r), f[472](r), f[473](r), f[474](r), f[475](r), f[476](r), f[477](r), f[478](r), f[479](r),
                        f[480](r), f[481](r), f[482](r), f[483](r), f[484](r), f[485](r), f[486](r), f[487](r), f[488](r), f[489](r),
                        f[490](r), f[491](r), f[492](r), f[493](r), f[494](r), f[495](r), f[496](r), f[497](r), f[498](r), f[499](r),
                        f[500](r), f[501](r), f[502](r), f[503](r), f[504](r), f[505](r), f[506](r), f[507](r), f[508](r), f[509](r),
                        f[510](r), f[511](r), f[512](r), f[513](r), f[514](r), f[515](r), f[516](r), f[517](r), f[518](r), f[519](r),
                        f[520](r), f[521](r)
                    };
                };
            }
            // Count 523 adds exactly one slot over the previous case, f[522], and keeps the same
            // direct-indexing form.
            case 523:
            {
                // A call returns a 523-element array; if any of the 523 projections throws, the
                // whole call fails and no array is produced.
                return (Tin r) =>
                {
                    return new[]
                    {
                        f[0](r), f[1](r), f[2](r), f[3](r), f[4](r), f[5](r), f[6](r), f[7](r), f[8](r), f[9](r),
                        f[10](r), f[11](r), f[12](r), f[13](r), f[14](r), f[15](r), f[16](r), f[17](r), f[18](r), f[19](r),
                        f[20](r), f[21](r), f[22](r), f[23](r), f[24](r), f[25](r), f[26](r), f[27](r), f[28](r), f[29](r),
                        f[30](r), f[31](r), f[32](r), f[33](r), f[34](r), f[35](r), f[36](r), f[37](r), f[38](r), f[39](r),
                        f[40](r), f[41](r), f[42](r), f[43](r), f[44](r), f[45](r), f[46](r), f[47](r), f[48](r), f[49](r),
                        f[50](r), f[51](r), f[52](r), f[53](r), f[54](r), f[55](r), f[56](r), f[57](r), f[58](r), f[59](r),
                        f[60](r), f[61](r), f[62](r), f[63](r), f[64](r), f[65](r), f[66](r), f[67](r), f[68](r), f[69](r),
                        f[70](r), f[71](r), f[72](r), f[73](r), f[74](r), f[75](r), f[76](r), f[77](r), f[78](r), f[79](r),
                        f[80](r), f[81](r), f[82](r), f[83](r), f[84](r), f[85](r), f[86](r), f[87](r), f[88](r), f[89](r),
                        f[90](r), f[91](r), f[92](r), f[93](r), f[94](r), f[95](r), f[96](r), f[97](r), f[98](r), f[99](r),
                        f[100](r), f[101](r), f[102](r), f[103](r), f[104](r), f[105](r), f[106](r), f[107](r), f[108](r), f[109](r),
                        f[110](r), f[111](r), f[112](r), f[113](r), f[114](r), f[115](r), f[116](r), f[117](r), f[118](r), f[119](r),
                        f[120](r), f[121](r), f[122](r), f[123](r), f[124](r), f[125](r), f[126](r), f[127](r), f[128](r), f[129](r),
                        f[130](r), f[131](r), f[132](r), f[133](r), f[134](r), f[135](r), f[136](r), f[137](r), f[138](r), f[139](r),
                        f[140](r), f[141](r), f[142](r), f[143](r), f[144](r), f[145](r), f[146](r), f[147](r), f[148](r), f[149](r),
                        f[150](r), f[151](r), f[152](r), f[153](r), f[154](r), f[155](r), f[156](r), f[157](r), f[158](r), f[159](r),
                        f[160](r), f[161](r), f[162](r), f[163](r), f[164](r), f[165](r), f[166](r), f[167](r), f[168](r), f[169](r),
                        f[170](r), f[171](r), f[172](r), f[173](r), f[174](r), f[175](r), f[176](r), f[177](r), f[178](r), f[179](r),
                        f[180](r), f[181](r), f[182](r), f[183](r), f[184](r), f[185](r), f[186](r), f[187](r), f[188](r), f[189](r),
                        f[190](r), f[191](r), f[192](r), f[193](r), f[194](r), f[195](r), f[196](r), f[197](r), f[198](r), f[199](r),
                        f[200](r), f[201](r), f[202](r), f[203](r), f[204](r), f[205](r), f[206](r), f[207](r), f[208](r), f[209](r),
                        f[210](r), f[211](r), f[212](r), f[213](r), f[214](r), f[215](r), f[216](r), f[217](r), f[218](r), f[219](r),
                        f[220](r), f[221](r), f[222](r), f[223](r), f[224](r), f[225](r), f[226](r), f[227](r), f[228](r), f[229](r),
                        f[230](r), f[231](r), f[232](r), f[233](r), f[234](r), f[235](r), f[236](r), f[237](r), f[238](r), f[239](r),
                        f[240](r), f[241](r), f[242](r), f[243](r), f[244](r), f[245](r), f[246](r), f[247](r), f[248](r), f[249](r),
                        f[250](r), f[251](r), f[252](r), f[253](r), f[254](r), f[255](r), f[256](r), f[257](r), f[258](r), f[259](r),
                        f[260](r), f[261](r), f[262](r), f[263](r), f[264](r), f[265](r), f[266](r), f[267](r), f[268](r), f[269](r),
                        f[270](r), f[271](r), f[272](r), f[273](r), f[274](r), f[275](r), f[276](r), f[277](r), f[278](r), f[279](r),
                        f[280](r), f[281](r), f[282](r), f[283](r), f[284](r), f[285](r), f[286](r), f[287](r), f[288](r), f[289](r),
                        f[290](r), f[291](r), f[292](r), f[293](r), f[294](r), f[295](r), f[296](r), f[297](r), f[298](r), f[299](r),
                        f[300](r), f[301](r), f[302](r), f[303](r), f[304](r), f[305](r), f[306](r), f[307](r), f[308](r), f[309](r),
                        f[310](r), f[311](r), f[312](r), f[313](r), f[314](r), f[315](r), f[316](r), f[317](r), f[318](r), f[319](r),
                        f[320](r), f[321](r), f[322](r), f[323](r), f[324](r), f[325](r), f[326](r), f[327](r), f[328](r), f[329](r),
                        f[330](r), f[331](r), f[332](r), f[333](r), f[334](r), f[335](r), f[336](r), f[337](r), f[338](r), f[339](r),
                        f[340](r), f[341](r), f[342](r), f[343](r), f[344](r), f[345](r), f[346](r), f[347](r), f[348](r), f[349](r),
                        f[350](r), f[351](r), f[352](r), f[353](r), f[354](r), f[355](r), f[356](r), f[357](r), f[358](r), f[359](r),
                        f[360](r), f[361](r), f[362](r), f[363](r), f[364](r), f[365](r), f[366](r), f[367](r), f[368](r), f[369](r),
                        f[370](r), f[371](r), f[372](r), f[373](r), f[374](r), f[375](r), f[376](r), f[377](r), f[378](r), f[379](r),
                        f[380](r), f[381](r), f[382](r), f[383](r), f[384](r), f[385](r), f[386](r), f[387](r), f[388](r), f[389](r),
                        f[390](r), f[391](r), f[392](r), f[393](r), f[394](r), f[395](r), f[396](r), f[397](r), f[398](r), f[399](r),
                        f[400](r), f[401](r), f[402](r), f[403](r), f[404](r), f[405](r), f[406](r), f[407](r), f[408](r), f[409](r),
                        f[410](r), f[411](r), f[412](r), f[413](r), f[414](r), f[415](r), f[416](r), f[417](r), f[418](r), f[419](r),
                        f[420](r), f[421](r), f[422](r), f[423](r), f[424](r), f[425](r), f[426](r), f[427](r), f[428](r), f[429](r),
                        f[430](r), f[431](r), f[432](r), f[433](r), f[434](r), f[435](r), f[436](r), f[437](r), f[438](r), f[439](r),
                        f[440](r), f[441](r), f[442](r), f[443](r), f[444](r), f[445](r), f[446](r), f[447](r), f[448](r), f[449](r),
                        f[450](r), f[451](r), f[452](r), f[453](r), f[454](r), f[455](r), f[456](r), f[457](r), f[458](r), f[459](r),
                        f[460](r), f[461](r), f[462](r), f[463](r), f[464](r), f[465](r), f[466](r), f[467](r), f[468](r), f[469](r),
                        f[470](r), f[471](r), f[472](r), f[473](r), f[474](r), f[475](r), f[476](r), f[477](r), f[478](r), f[479](r),
                        f[480](r), f[481](r), f[482](r), f[483](r), f[484](r), f[485](r), f[486](r), f[487](r), f[488](r), f[489](r),
                        f[490](r), f[491](r), f[492](r), f[493](r), f[494](r), f[495](r), f[496](r), f[497](r), f[498](r), f[499](r),
                        f[500](r), f[501](r), f[502](r), f[503](r), f[504](r), f[505](r), f[506](r), f[507](r), f[508](r), f[509](r),
                        f[510](r), f[511](r), f[512](r), f[513](r), f[514](r), f[515](r), f[516](r), f[517](r), f[518](r), f[519](r),
                        f[520](r), f[521](r), f[522](r)
                    };
                };
            }
        }

        // Reached for count 0, for 24 through 521, and for counts above 523. Builds one text
        // fragment per projection; only the index is used, not the element, so a three-entry list
        // gives f[0](r), f[1](r) and f[2](r). An empty list gives an empty sequence.
        var i2oDatas = f.Select((f, index) =>
        {
            // For index 2 this produces the text f[2](r); the result is source text, and no
            // projection is invoked here.
            return $"f[{index}](r)";
        }).ToList();
        // Joins the fragments with a comma and Environment.NewLine, then wraps them in an object
        // array initializer. Doubled braces in the interpolated string become literal braces, so
        // three entries give (Tin r)=>new object[]{f[0](r), f[1](r) and f[2](r)} spread over three
        // lines. An empty list gives (Tin r)=>new object[]{}.
        var code = $"(Tin r)=>new object[]{{{string.Join($",{Environment.NewLine}", i2oDatas)}}}";

        // Verbatim interpolated string holding the source of a whole file: the usings, the same
        // namespace, and a partial TupleArrayUtility whose ConvertToFunctionToArray returns the
        // lambda text held in code. Its doubled braces also stand for single braces in the
        // produced text.
        var content = @$"using System;
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;
public static partial class TupleArrayUtility
{{
    public static Func<Tin, object[]> ConvertToFunctionToArray<Tin>(
        List<Func<Tin, object>> f)
    {{
        return {code};
    }}
}}";
        // Callers receive null for any count without a case, so they must check the result before
        // invoking it; invoking it would throw NullReferenceException.
        return null;
    }
}
