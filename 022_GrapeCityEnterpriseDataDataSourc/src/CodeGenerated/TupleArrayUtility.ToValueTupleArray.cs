using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Fds = GrapeCity.Enterprise.Data.DataSource.Abstraction;
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    ///     Provide some utilities for tuple array
    /// </summary>
    public static partial class TupleArrayUtility
    {
        #region Public Methods

        /// <summary>
        ///     covert a IEnumerable 1 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static System.ValueTuple<TResult1>[] ToTupleArray<Tin, TResult1>(
            this IEnumerable<Tin> inputs)
        {
            // The explicit check reports the parameter as "inputs", whereas Enumerable.Select
            // would report "source". Keep the literal in step if the parameter is renamed. Because
            // this is an extension method, a null receiver still reaches this check instead of
            // failing at the call site.
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            // The list depends only on Tin and not on the requested result types. It is fetched
            // once per call and captured by the projection, so every row sees the same delegates.
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            // The count is checked once, before any row is read. A mismatch therefore throws even
            // when inputs is empty, and no partial array is ever built. Delegate index i feeds
            // tuple element i+1, so the order of the list decides which value lands in which
            // element.
            if (fieldfunctions.Count != 1)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // C# has no one-element tuple literal, because (x) is only a parenthesised expression,
            // so the single-field case has to build ValueTuple<TResult1> with an explicit
            // constructor. The cast is checked at run time for each row, so a value that cannot
            // become TResult1 fails here, after the count check has already passed.
            return inputs.Select(r => new System.ValueTuple<TResult1>((TResult1) fieldfunctions[0](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 2 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static System.ValueTuple<TResult1, TResult2>[] ToTupleArray<
            Tin, TResult1, TResult2>(
            this IEnumerable<Tin> inputs)
        {
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            // The count must be exactly 2. The list is indexed at 0 and 1 only, so a longer list
            // would drop fields silently if this check were loosened.
            if (fieldfunctions.Count != 2)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // ToArray runs the projection at once and walks inputs a single time. A sequence that
            // can only be enumerated once is therefore fine, and any exception from a delegate or
            // a cast surfaces during this call rather than later. Within a row the delegates run
            // left to right, index 0 first.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 3 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <typeparam name="TResult3">The type of property 3 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static System.ValueTuple<TResult1, TResult2, TResult3>[]
            ToTupleArray<Tin, TResult1, TResult2, TResult3>(
                this IEnumerable<Tin> inputs)
        {
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            // The count must be exactly 3, one delegate per TResult parameter and in the same
            // order.
            if (fieldfunctions.Count != 3)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // Worked example: ToTupleArray<Row, int, string, decimal> over a list of three
            // delegates yields (int, string, decimal)[] whose Item2 comes from fieldfunctions[1].
            // A list of two or four delegates throws instead.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r), (TResult3) fieldfunctions[2](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 4 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <typeparam name="TResult3">The type of property 3 of output item</typeparam>
        /// <typeparam name="TResult4">The type of property 4 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static System.ValueTuple<TResult1, TResult2, TResult3, TResult4>[]
            ToTupleArray<Tin, TResult1, TResult2, TResult3, TResult4>(
                this IEnumerable<Tin> inputs)
        {
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            // The count must be exactly 4. A list whose count is correct but in a different order
            // still passes this check, because only Count is compared and never the field types.
            if (fieldfunctions.Count != 4)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // Each cast is checked per value at run time. A null cast to a non-nullable value
            // type, or any value that cannot become its element type, fails on the row where it
            // occurs, and nothing is returned for earlier rows.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r), (TResult3) fieldfunctions[2](r), (TResult4) fieldfunctions[3](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 5 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <typeparam name="TResult3">The type of property 3 of output item</typeparam>
        /// <typeparam name="TResult4">The type of property 4 of output item</typeparam>
        /// <typeparam name="TResult5">The type of property 5 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static System.ValueTuple<TResult1, TResult2, TResult3, TResult4,
                TResult5>[]
            ToTupleArray<Tin, TResult1, TResult2, TResult3, TResult4, TResult5>(
                this IEnumerable<Tin> inputs)
        {
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            // The count must be exactly 5. The types are not compared here, so a type mismatch
            // shows up only later, when a row is cast.
            if (fieldfunctions.Count != 5)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // Select and ToArray keep the order of inputs, so the array length equals the number
            // of input items and row n of the result comes from item n.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r), (TResult3) fieldfunctions[2](r), (TResult4) fieldfunctions[3](r), (TResult5) fieldfunctions[4](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 6 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <typeparam name="TResult3">The type of property 3 of output item</typeparam>
        /// <typeparam name="TResult4">The type of property 4 of output item</typeparam>
        /// <typeparam name="TResult5">The type of property 5 of output item</typeparam>
        /// <typeparam name="TResult6">The type of property 6 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static System.ValueTuple<TResult1, TResult2, TResult3, TResult4,
                TResult5, TResult6>[]
            ToTupleArray<Tin, TResult1, TResult2, TResult3, TResult4, TResult5,
                TResult6>(
                this IEnumerable<Tin> inputs)
        {
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            if (fieldfunctions.Count != 6)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // Empty inputs give an empty array of length 0, not null, provided the count check has
            // passed.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r), (TResult3) fieldfunctions[2](r), (TResult4) fieldfunctions[3](r), (TResult5) fieldfunctions[4](r), (TResult6) fieldfunctions[5](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 7 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <typeparam name="TResult3">The type of property 3 of output item</typeparam>
        /// <typeparam name="TResult4">The type of property 4 of output item</typeparam>
        /// <typeparam name="TResult5">The type of property 5 of output item</typeparam>
        /// <typeparam name="TResult6">The type of property 6 of output item</typeparam>
        /// <typeparam name="TResult7">The type of property 7 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static System.ValueTuple<TResult1, TResult2, TResult3, TResult4,
                TResult5, TResult6, TResult7>[]
            ToTupleArray<Tin, TResult1, TResult2, TResult3, TResult4, TResult5,
                TResult6, TResult7>(this IEnumerable<Tin> inputs)
        {
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            if (fieldfunctions.Count != 7)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // Seven is the largest arity ValueTuple holds without a Rest member, so every element
            // here is a direct ItemN field. The next overload is the first whose layout differs.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r), (TResult3) fieldfunctions[2](r), (TResult4) fieldfunctions[3](r), (TResult5) fieldfunctions[4](r), (TResult6) fieldfunctions[5](r), (TResult7) fieldfunctions[6](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 8 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <typeparam name="TResult3">The type of property 3 of output item</typeparam>
        /// <typeparam name="TResult4">The type of property 4 of output item</typeparam>
        /// <typeparam name="TResult5">The type of property 5 of output item</typeparam>
        /// <typeparam name="TResult6">The type of property 6 of output item</typeparam>
        /// <typeparam name="TResult7">The type of property 7 of output item</typeparam>
        /// <typeparam name="TResult8">The type of property 8 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static (TResult1, TResult2, TResult3, TResult4,
                TResult5, TResult6, TResult7, TResult8)[]
            ToTupleArray<Tin, TResult1, TResult2, TResult3, TResult4, TResult5,
                TResult6, TResult7, TResult8>(this IEnumerable<Tin> inputs)
        {
            // From this arity on, the return type is written in tuple syntax rather than as
            // System.ValueTuple. The compiled type is still ValueTuple, now with a nested Rest.
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            // Eight delegates are needed to match the eight TResult parameters. The Rest nesting
            // changes only where field 8 is stored, not how many values are read.
            if (fieldfunctions.Count != 8)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // Eight elements exceed the seven direct slots of ValueTuple, so this type is
            // ValueTuple<T1..T7, ValueTuple<T8>> and field 8 is stored in Rest.Item1. Code that
            // reads the elements through reflection or generic arguments must follow Rest, because
            // Item8 is only a name the compiler provides.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r), (TResult3) fieldfunctions[2](r), (TResult4) fieldfunctions[3](r), (TResult5) fieldfunctions[4](r), (TResult6) fieldfunctions[5](r), (TResult7) fieldfunctions[6](r), (TResult8) fieldfunctions[7](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 9 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <typeparam name="TResult3">The type of property 3 of output item</typeparam>
        /// <typeparam name="TResult4">The type of property 4 of output item</typeparam>
        /// <typeparam name="TResult5">The type of property 5 of output item</typeparam>
        /// <typeparam name="TResult6">The type of property 6 of output item</typeparam>
        /// <typeparam name="TResult7">The type of property 7 of output item</typeparam>
        /// <typeparam name="TResult8">The type of property 8 of output item</typeparam>
        /// <typeparam name="TResult9">The type of property 9 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static (TResult1, TResult2, TResult3, TResult4,
                TResult5, TResult6, TResult7, TResult8, TResult9)[]
            ToTupleArray<Tin, TResult1, TResult2, TResult3, TResult4, TResult5,
                TResult6, TResult7, TResult8, TResult9>(
                this IEnumerable<Tin> inputs)
        {
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            if (fieldfunctions.Count != 9)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // Nine fields make Rest a ValueTuple<T8, T9>, so field 9 is Rest.Item2.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r), (TResult3) fieldfunctions[2](r), (TResult4) fieldfunctions[3](r), (TResult5) fieldfunctions[4](r), (TResult6) fieldfunctions[5](r), (TResult7) fieldfunctions[6](r), (TResult8) fieldfunctions[7](r), (TResult9) fieldfunctions[8](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 10 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <typeparam name="TResult3">The type of property 3 of output item</typeparam>
        /// <typeparam name="TResult4">The type of property 4 of output item</typeparam>
        /// <typeparam name="TResult5">The type of property 5 of output item</typeparam>
        /// <typeparam name="TResult6">The type of property 6 of output item</typeparam>
        /// <typeparam name="TResult7">The type of property 7 of output item</typeparam>
        /// <typeparam name="TResult8">The type of property 8 of output item</typeparam>
        /// <typeparam name="TResult9">The type of property 9 of output item</typeparam>
        /// <typeparam name="TResult10">The type of property 10 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static (TResult1, TResult2, TResult3, TResult4,
                TResult5, TResult6, TResult7, TResult8, TResult9, TResult10)[]
            ToTupleArray<Tin, TResult1, TResult2, TResult3, TResult4, TResult5,
                TResult6, TResult7, TResult8, TResult9, TResult10>(
                this IEnumerable<Tin> inputs)
        {
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            if (fieldfunctions.Count != 10)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // Ten fields make Rest hold T8 to T10, so field 10 is Rest.Item3.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r), (TResult3) fieldfunctions[2](r), (TResult4) fieldfunctions[3](r), (TResult5) fieldfunctions[4](r), (TResult6) fieldfunctions[5](r), (TResult7) fieldfunctions[6](r), (TResult8) fieldfunctions[7](r), (TResult9) fieldfunctions[8](r), (TResult10) fieldfunctions[9](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 11 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <typeparam name="TResult3">The type of property 3 of output item</typeparam>
        /// <typeparam name="TResult4">The type of property 4 of output item</typeparam>
        /// <typeparam name="TResult5">The type of property 5 of output item</typeparam>
        /// <typeparam name="TResult6">The type of property 6 of output item</typeparam>
        /// <typeparam name="TResult7">The type of property 7 of output item</typeparam>
        /// <typeparam name="TResult8">The type of property 8 of output item</typeparam>
        /// <typeparam name="TResult9">The type of property 9 of output item</typeparam>
        /// <typeparam name="TResult10">The type of property 10 of output item</typeparam>
        /// <typeparam name="TResult11">The type of property 11 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static (TResult1, TResult2, TResult3, TResult4,
                TResult5, TResult6, TResult7, TResult8, TResult9, TResult10,
                TResult11)[]
            ToTupleArray<Tin, TResult1, TResult2, TResult3, TResult4, TResult5,
                TResult6, TResult7, TResult8, TResult9, TResult10, TResult11>(
                this IEnumerable<Tin> inputs)
        {
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            if (fieldfunctions.Count != 11)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // Eleven fields make Rest hold T8 to T11, so field 11 is Rest.Item4.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r), (TResult3) fieldfunctions[2](r), (TResult4) fieldfunctions[3](r), (TResult5) fieldfunctions[4](r), (TResult6) fieldfunctions[5](r), (TResult7) fieldfunctions[6](r), (TResult8) fieldfunctions[7](r), (TResult9) fieldfunctions[8](r), (TResult10) fieldfunctions[9](r), (TResult11) fieldfunctions[10](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 12 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <typeparam name="TResult3">The type of property 3 of output item</typeparam>
        /// <typeparam name="TResult4">The type of property 4 of output item</typeparam>
        /// <typeparam name="TResult5">The type of property 5 of output item</typeparam>
        /// <typeparam name="TResult6">The type of property 6 of output item</typeparam>
        /// <typeparam name="TResult7">The type of property 7 of output item</typeparam>
        /// <typeparam name="TResult8">The type of property 8 of output item</typeparam>
        /// <typeparam name="TResult9">The type of property 9 of output item</typeparam>
        /// <typeparam name="TResult10">The type of property 10 of output item</typeparam>
        /// <typeparam name="TResult11">The type of property 11 of output item</typeparam>
        /// <typeparam name="TResult12">The type of property 12 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static (TResult1, TResult2, TResult3, TResult4,
                TResult5, TResult6, TResult7, TResult8, TResult9, TResult10,
                TResult11, TResult12)[]
            ToTupleArray<Tin, TResult1, TResult2, TResult3, TResult4, TResult5,
                TResult6, TResult7, TResult8, TResult9, TResult10, TResult11,
                TResult12>(this IEnumerable<Tin> inputs)
        {
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            // The count must be exactly 12. Every overload throws the same
            // InvalidOperationException text, so the message alone does not show which arity was
            // requested.
            if (fieldfunctions.Count != 12)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // Twelve fields make Rest hold T8 to T12, so field 12 is Rest.Item5.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r), (TResult3) fieldfunctions[2](r), (TResult4) fieldfunctions[3](r), (TResult5) fieldfunctions[4](r), (TResult6) fieldfunctions[5](r), (TResult7) fieldfunctions[6](r), (TResult8) fieldfunctions[7](r), (TResult9) fieldfunctions[8](r), (TResult10) fieldfunctions[9](r), (TResult11) fieldfunctions[10](r), (TResult12) fieldfunctions[11](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 13 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <typeparam name="TResult3">The type of property 3 of output item</typeparam>
        /// <typeparam name="TResult4">The type of property 4 of output item</typeparam>
        /// <typeparam name="TResult5">The type of property 5 of output item</typeparam>
        /// <typeparam name="TResult6">The type of property 6 of output item</typeparam>
        /// <typeparam name="TResult7">The type of property 7 of output item</typeparam>
        /// <typeparam name="TResult8">The type of property 8 of output item</typeparam>
        /// <typeparam name="TResult9">The type of property 9 of output item</typeparam>
        /// <typeparam name="TResult10">The type of property 10 of output item</typeparam>
        /// <typeparam name="TResult11">The type of property 11 of output item</typeparam>
        /// <typeparam name="TResult12">The type of property 12 of output item</typeparam>
        /// <typeparam name="TResult13">The type of property 13 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static (TResult1, TResult2, TResult3, TResult4,
                TResult5, TResult6, TResult7, TResult8, TResult9, TResult10,
                TResult11, TResult12, TResult13)[]
            ToTupleArray<Tin, TResult1, TResult2, TResult3, TResult4, TResult5,
                TResult6, TResult7, TResult8, TResult9, TResult10, TResult11,
                TResult12, TResult13>(this IEnumerable<Tin> inputs)
        {
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            if (fieldfunctions.Count != 13)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // Thirteen fields make Rest hold T8 to T13, so field 13 is Rest.Item6.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r), (TResult3) fieldfunctions[2](r), (TResult4) fieldfunctions[3](r), (TResult5) fieldfunctions[4](r), (TResult6) fieldfunctions[5](r), (TResult7) fieldfunctions[6](r), (TResult8) fieldfunctions[7](r), (TResult9) fieldfunctions[8](r), (TResult10) fieldfunctions[9](r), (TResult11) fieldfunctions[10](r), (TResult12) fieldfunctions[11](r), (TResult13) fieldfunctions[12](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 14 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <typeparam name="TResult3">The type of property 3 of output item</typeparam>
        /// <typeparam name="TResult4">The type of property 4 of output item</typeparam>
        /// <typeparam name="TResult5">The type of property 5 of output item</typeparam>
        /// <typeparam name="TResult6">The type of property 6 of output item</typeparam>
        /// <typeparam name="TResult7">The type of property 7 of output item</typeparam>
        /// <typeparam name="TResult8">The type of property 8 of output item</typeparam>
        /// <typeparam name="TResult9">The type of property 9 of output item</typeparam>
        /// <typeparam name="TResult10">The type of property 10 of output item</typeparam>
        /// <typeparam name="TResult11">The type of property 11 of output item</typeparam>
        /// <typeparam name="TResult12">The type of property 12 of output item</typeparam>
        /// <typeparam name="TResult13">The type of property 13 of output item</typeparam>
        /// <typeparam name="TResult14">The type of property 14 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static (TResult1, TResult2, TResult3, TResult4,
                TResult5, TResult6, TResult7, TResult8, TResult9, TResult10,
                TResult11, TResult12, TResult13, TResult14)[]
            ToTupleArray<Tin, TResult1, TResult2, TResult3, TResult4, TResult5,
                TResult6, TResult7, TResult8, TResult9, TResult10, TResult11,
                TResult12, TResult13, TResult14>(
                this IEnumerable<Tin> inputs)
        {
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            if (fieldfunctions.Count != 14)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // Fourteen fields fill the seven outer slots and all seven slots of Rest, which is
            // ValueTuple<T8..T14>. This is the largest arity that still nests only once.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r), (TResult3) fieldfunctions[2](r), (TResult4) fieldfunctions[3](r), (TResult5) fieldfunctions[4](r), (TResult6) fieldfunctions[5](r), (TResult7) fieldfunctions[6](r), (TResult8) fieldfunctions[7](r), (TResult9) fieldfunctions[8](r), (TResult10) fieldfunctions[9](r), (TResult11) fieldfunctions[10](r), (TResult12) fieldfunctions[11](r), (TResult13) fieldfunctions[12](r), (TResult14) fieldfunctions[13](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 15 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <typeparam name="TResult3">The type of property 3 of output item</typeparam>
        /// <typeparam name="TResult4">The type of property 4 of output item</typeparam>
        /// <typeparam name="TResult5">The type of property 5 of output item</typeparam>
        /// <typeparam name="TResult6">The type of property 6 of output item</typeparam>
        /// <typeparam name="TResult7">The type of property 7 of output item</typeparam>
        /// <typeparam name="TResult8">The type of property 8 of output item</typeparam>
        /// <typeparam name="TResult9">The type of property 9 of output item</typeparam>
        /// <typeparam name="TResult10">The type of property 10 of output item</typeparam>
        /// <typeparam name="TResult11">The type of property 11 of output item</typeparam>
        /// <typeparam name="TResult12">The type of property 12 of output item</typeparam>
        /// <typeparam name="TResult13">The type of property 13 of output item</typeparam>
        /// <typeparam name="TResult14">The type of property 14 of output item</typeparam>
        /// <typeparam name="TResult15">The type of property 15 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static (TResult1, TResult2, TResult3, TResult4,
                TResult5, TResult6, TResult7, TResult8, TResult9, TResult10,
                TResult11, TResult12, TResult13, TResult14, TResult15)[]
            ToTupleArray<Tin, TResult1, TResult2, TResult3, TResult4, TResult5,
                TResult6, TResult7, TResult8, TResult9, TResult10, TResult11,
                TResult12, TResult13, TResult14, TResult15>(
                this IEnumerable<Tin> inputs)
        {
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            if (fieldfunctions.Count != 15)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // Fifteen fields put field 15 at Rest.Rest.Item1, inside ValueTuple<T8..T14,
            // ValueTuple<T15>>. It is the first arity that needs a second level of Rest.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r), (TResult3) fieldfunctions[2](r), (TResult4) fieldfunctions[3](r), (TResult5) fieldfunctions[4](r), (TResult6) fieldfunctions[5](r), (TResult7) fieldfunctions[6](r), (TResult8) fieldfunctions[7](r), (TResult9) fieldfunctions[8](r), (TResult10) fieldfunctions[9](r), (TResult11) fieldfunctions[10](r), (TResult12) fieldfunctions[11](r), (TResult13) fieldfunctions[12](r), (TResult14) fieldfunctions[13](r), (TResult15) fieldfunctions[14](r))).ToArray();
        }

        /// <summary>
        ///     covert a IEnumerable 16 properties to Tuple array
        /// </summary>
        /// <typeparam name="Tin">type of input item, the property type of input type</typeparam>
        /// <typeparam name="TResult1">The type of property 1 of output item</typeparam>
        /// <typeparam name="TResult2">The type of property 2 of output item</typeparam>
        /// <typeparam name="TResult3">The type of property 3 of output item</typeparam>
        /// <typeparam name="TResult4">The type of property 4 of output item</typeparam>
        /// <typeparam name="TResult5">The type of property 5 of output item</typeparam>
        /// <typeparam name="TResult6">The type of property 6 of output item</typeparam>
        /// <typeparam name="TResult7">The type of property 7 of output item</typeparam>
        /// <typeparam name="TResult8">The type of property 8 of output item</typeparam>
        /// <typeparam name="TResult9">The type of property 9 of output item</typeparam>
        /// <typeparam name="TResult10">The type of property 10 of output item</typeparam>
        /// <typeparam name="TResult11">The type of property 11 of output item</typeparam>
        /// <typeparam name="TResult12">The type of property 12 of output item</typeparam>
        /// <typeparam name="TResult13">The type of property 13 of output item</typeparam>
        /// <typeparam name="TResult14">The type of property 14 of output item</typeparam>
        /// <typeparam name="TResult15">The type of property 15 of output item</typeparam>
        /// <typeparam name="TResult16">The type of property 16 of output item</typeparam>
        /// <param name="inputs">The input collection</param>
        /// <returns>The out put tuple array</returns>
        public static (TResult1, TResult2, TResult3, TResult4,
                TResult5, TResult6, TResult7, TResult8, TResult9, TResult10,
                TResult11, TResult12, TResult13, TResult14, TResult15,
                TResult16)[]
            ToTupleArray<Tin, TResult1, TResult2, TResult3, TResult4, TResult5,
                TResult6, TResult7, TResult8, TResult9, TResult10, TResult11,
                TResult12, TResult13, TResult14, TResult15, TResult16>(
                this IEnumerable<Tin> inputs)
        {
            if (inputs == null)
            {
                throw new System.ArgumentNullException("inputs");
            }
            var fieldfunctions = GetFieldCovertActionList<Tin>();
            // The count must be exactly 16. No overload exists above this arity, so a request with
            // more fields cannot reach this class at all.
            if (fieldfunctions.Count != 16)
            {
                throw new System.InvalidOperationException("materialized item count does not match result type");
            }

            // Sixteen fields nest twice: ValueTuple<T1..T7, ValueTuple<T8..T14, ValueTuple<T15,
            // T16>>>, so field 16 is Rest.Rest.Item2. The list is read at fixed indexes 0 to 15,
            // which is why the count must be exactly 16. Sixteen is also the largest arity any
            // overload here accepts.
            return inputs.Select(r => ((TResult1) fieldfunctions[0](r), (TResult2) fieldfunctions[1](r), (TResult3) fieldfunctions[2](r), (TResult4) fieldfunctions[3](r), (TResult5) fieldfunctions[4](r), (TResult6) fieldfunctions[5](r), (TResult7) fieldfunctions[6](r), (TResult8) fieldfunctions[7](r), (TResult9) fieldfunctions[8](r), (TResult10) fieldfunctions[9](r), (TResult11) fieldfunctions[10](r), (TResult12) fieldfunctions[11](r), (TResult13) fieldfunctions[12](r), (TResult14) fieldfunctions[13](r), (TResult15) fieldfunctions[14](r), (TResult16) fieldfunctions[15](r))).ToArray();
        }

        #endregion
    }
}
