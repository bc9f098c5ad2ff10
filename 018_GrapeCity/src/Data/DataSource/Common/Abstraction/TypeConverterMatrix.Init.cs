/*
 * Builds, once, in the static constructor, a nested dictionary keyed by first and second operand
 * type that holds one TypeOperationInfo per pair. The Init methods call the Register helpers,
 * which fetch or create the pair's entry through GetInfoEntry and fill in its converter or one
 * operator's result type and function. GetConverter, GetOperationResult and
 * GetCompatibleTypeConverter then only read the matrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Data.DataSource.Common.Abstraction
{
    public partial class DataTypeConverterMatrix
    {
        #region Private Variable
        /// <summary>
        /// Twenty supported types. A type's index here is the priority that
        /// GetCompatibleTypeConverter compares, so reordering the list changes which side gets
        /// converted: double at 14 outranks int at 8.
        /// </summary>
        private static Type[] _fennetixDataTypes = new[]
        {
            typeof(object),
            typeof(string), typeof(bool), typeof(sbyte), typeof(byte), typeof(char),
            typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(decimal),
            typeof(float), typeof(double),
            typeof(TimeSpan), typeof(DateTime), typeof(DateTimeOffset), typeof(Guid), typeof(byte[])
        };

        /// <summary>
        /// This is declared after _fennetixDataTypes because static initializers run in text order.
        /// Moved above it, this initializer would see a null array.
        /// </summary>
        private static Dictionary<Type, int> _fennetixDataTypePriority
            = _fennetixDataTypes.Select((t, i) => (t, i)).ToDictionary(tup => tup.t, tup => tup.i);

        /// <summary>
        /// The outer key is the first operand or origin type; the inner key is the second operand
        /// or target type.
        /// </summary>
        private static Dictionary<Type, Dictionary<Type, TypeOperationInfo>> _matrix
            = new Dictionary<Type, Dictionary<Type, TypeOperationInfo>>();

        /// <summary>
        /// Field initializers run before this body, so _matrix and the priority table exist when
        /// the Init methods start. The Init methods touch different fields, so their order is free;
        /// within one method, a later call on the same pair overwrites earlier values.
        /// </summary>
        static DataTypeConverterMatrix()
        {
            InitConverters();
            InitAddResults();
            InitSubResults();
            InitMulResults();
            InitDivResults();
            InitModResults();
        }

        /// <summary>
        /// 初始化时调用，仅在初始化函数中调用。
        /// </summary>
        /// <typeparam name="T1">The type of the 1.</typeparam>
        /// <typeparam name="T2">The type of the 2.</typeparam>
        /// <returns></returns>
        private static TypeOperationInfo GetInfoEntry<T1, T2>()
        {
            // Rejects types outside the twenty, so a wrong type in an Init list fails type
            // initialization instead of adding a stray row.
            if (!_fennetixDataTypePriority.ContainsKey(typeof(T1)) || !_fennetixDataTypePriority.ContainsKey(typeof(T2)))
            {
                throw new Exception("Static initialization error.");
            }

            Dictionary<Type, TypeOperationInfo> info;
            // Rows and cells are created on first use. The first Init method to touch a pair
            // creates its entry, and later ones fill other fields of that same object.
            if (!_matrix.ContainsKey(typeof(T1)))
            {
                info = new Dictionary<Type, TypeOperationInfo>();
                _matrix.Add(typeof(T1), info);
            }
            else
            {
                info = _matrix[typeof(T1)];
            }

            TypeOperationInfo result;
            if (!info.ContainsKey(typeof(T2)))
            {
                result = new TypeOperationInfo();
                info.Add(typeof(T2), result);
            }
            else
            {
                result = info[typeof(T2)];
            }

            return result;
        }
        #endregion

        #region Register
        #region Add
        private static void RegisterAdd<T1, T2>(Type resultType)
        {
            var info = GetInfoEntry<T1, T2>();
            // This sets the result type only. Add_Operation keeps whatever it holds, which is null
            // unless the three-type overload set it.
            info.Add_ResultType = resultType;
        }

        private static void RegisterAdd<T1, T2, TResult>(Func<T1, T2, TResult> operation)
        {
            var info = GetInfoEntry<T1, T2>();
            info.Add_ResultType = typeof(TResult);
            // The casts unbox, so the operands must already be boxed as exactly T1 and T2. A boxed
            // int passed where decimal is expected throws InvalidCastException.
            info.Add_Operation = (l, r) => operation((T1) l, (T2) r);
        }
        #endregion

        #region Subtraction
        private static void RegisterSub<T1, T2>(Type resultType)
        {
            var info = GetInfoEntry<T1, T2>();
            info.Sub_ResultType = resultType;
        }

        private static void RegisterSub<T1, T2, TResult>(Func<T1, T2, TResult> operation)
        {
            var info = GetInfoEntry<T1, T2>();
            info.Sub_ResultType = typeof(TResult);
            info.Sub_Operation = (l, r) => operation((T1) l, (T2) r);
        }
        #endregion

        #region Multiplication
        private static void RegisterMul<T1, T2>(Type resultType)
        {
            var info = GetInfoEntry<T1, T2>();
            info.Mul_ResultType = resultType;
        }

        private static void RegisterMul<T1, T2, TResult>(Func<T1, T2, TResult> operation)
        {
            var info = GetInfoEntry<T1, T2>();
            info.Mul_ResultType = typeof(TResult);
            info.Mul_Operation = (l, r) => operation((T1) l, (T2) r);
        }
        #endregion

        #region Division
        private static void RegisterDiv<T1, T2>(Type resultType)
        {
            var info = GetInfoEntry<T1, T2>();
            info.Div_ResultType = resultType;
        }

        private static void RegisterDiv<T1, T2, TResult>(Func<T1, T2, TResult> operation)
        {
            var info = GetInfoEntry<T1, T2>();
            info.Div_ResultType = typeof(TResult);
            info.Div_Operation = (l, r) => operation((T1) l, (T2) r);
        }
        #endregion

        #region Mod
        private static void RegisterMod<T1, T2>(Type resultType)
        {
            var info = GetInfoEntry<T1, T2>();
            info.Mod_ResultType = resultType;
        }

        private static void RegisterMod<T1, T2, TResult>(Func<T1, T2, TResult> operation)
        {
            var info = GetInfoEntry<T1, T2>();
            info.Mod_ResultType = typeof(TResult);
            info.Mod_Operation = (l, r) => operation((T1) l, (T2) r);
        }
        #endregion

        #region Convert
        private static void Register<T1, T2>(Func<T1, T2> converter)
        {
            var info = GetInfoEntry<T1, T2>();
            // Null or DBNull input becomes _null, which is DBNull.Value, without calling the
            // converter. Other values are cast to T1, which for value types needs an exactly
            // matching boxed type.
            info.Convert = o => (o == null || o == DBNull.Value) ? _null : converter((T1) o);
        }
        #endregion
        #endregion
    }
}
