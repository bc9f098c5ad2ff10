using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Common
{
    /// <summary>
    /// 표현식 항목을 정의.
    /// </summary>
    public sealed class ExpressionItem
    {
        /// <summary>
        /// 표현식의 원그값을 리턴.
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// 표현식의 종류를 리턴.
        /// </summary>
        public ExpressionType Type { get; private set; }

        /// <summary>
        /// 표현식의 인수(parameter) 목록을 리턴.
        /// </summary>
        public List<ExpressionItem> Arguments { get; private set; }

        /// <summary>
        /// 표현식의 부모 항목을 리턴.
        /// </summary>
        public ExpressionItem Parent { get; set; }

        /// <summary>
        /// ASC 정렬 여부를 가져오거나 설정.
        /// </summary>
        public bool IsASC { get; set; } = true;

        /// <summary>
        /// 표현식의 별칭(alias)을 가져오거나 설정.
        /// </summary>
        public string Alias { get; set; } = string.Empty;

        /// <summary>
        /// 지정된 값과 표현식 타입을 가지는 표현식 항목의 새 인스턴스를 초기화.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <summary>
        /// Shared constant items: null, zero, and the true/false markers callers compare by reference.
        /// </summary>
        public static readonly ExpressionItem Null = new ExpressionItem(System.DBNull.Value, ExpressionType.Null);
        public static readonly ExpressionItem Zero = new ExpressionItem(0, ExpressionType.Constant);
        public static readonly ExpressionItem True = new ExpressionItem(true, ExpressionType.Boolean);
        public static readonly ExpressionItem False = new ExpressionItem(false, ExpressionType.Boolean);

        public ExpressionItem(object value, ExpressionType type = ExpressionType.Function)
        {
            // A null value is stored as DBNull so Equals, GetHashCode and ToString can call into
            // Value without a null check.
            Value = value ?? System.DBNull.Value;
            Type = type;
            // This constructor never sets Parent on anything; the list starts empty.
            Arguments = new List<ExpressionItem>();
        }

        /// <summary>
        /// 지정된 값과 표현식 타입을 가지는 표현식 항목의 새 인스턴스를 초기화.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <param name="arguments"></param>
        public ExpressionItem(object value, ExpressionType type, IEnumerable<ExpressionItem> arguments)
        {
            // Only the list itself is checked; a null element would fail at once when its Parent
            // is set.
            if (arguments == null)
                throw new ArgumentNullException("arguments");

            Value = value ?? System.DBNull.Value;
            Type = type;
            // The arguments are copied into a new list, so later changes to the caller's sequence
            // do not reach this item.
            Arguments = new List<ExpressionItem>(arguments);
            // Each argument's Parent is overwritten, so passing an item already owned by another
            // tree moves its Parent link here.
            Arguments.ForEach(w => w.Parent = this);
        }

        public ExpressionItem(object value, ExpressionType type, params ExpressionItem[] arguments)
            : this(value, type, (IEnumerable<ExpressionItem>)arguments)
        {
        }

        /// <summary>
        /// 이항 연사자를 생성.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="firstArgument"></param>
        /// <param name="secondArgument"></param>
        /// <returns></returns>
        public static ExpressionItem CreateBinaryOperator(object value, ExpressionItem firstArgument, ExpressionItem secondArgument)
        {
            // Passing either argument as null throws when its Parent is set in the constructor.
            return new ExpressionItem(value, ExpressionType.BinaryOperator, new ExpressionItem[] { firstArgument, secondArgument });
        }

        /// <summary>
        /// 표현식의 이름을 리턴.
        /// Alias가 지정되지 않은 경우 value를 리턴.
        /// </summary>
        /// <returns></returns>
        public string DisplayName()
        {
            return string.IsNullOrEmpty(Alias) ? ToString() : Alias;
        }

        #region comparer methods

        /// <summary>
        /// 컬렉션에서 중복 여부를 검사하기 위하여 해시 코드를 생성하여 리턴.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The alias is hashed without case so that items equal under Equals, whose alias
            // comparison ignores case, get the same hash.
            int aliasCode = string.IsNullOrEmpty(Alias) ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Alias);

            // Only the argument count is hashed, not the arguments, so trees that differ below the
            // top level collide but stay consistent with Equals.
            return this.Value.GetHashCode() 
                ^ Type.GetHashCode() 
                ^ Arguments.Count
                ^ IsASC.GetHashCode()
                ^ aliasCode;
        }

        /// <summary>
        /// expression 부분 구문만 비교.
        /// </summary>
        /// <param name="otherExpr"></param>
        /// <returns></returns>
        public bool ExprEquals(ExpressionItem otherExpr)
        {
            // Alias and sort direction are ignored here, so "Sales.Amount" with alias "A" still
            // matches "Sales.Amount" with no alias.
            if (Type != otherExpr.Type)
                return false;

            if (!Value.Equals(otherExpr.Value))
                return false;

            if (Arguments.Count != otherExpr.Arguments.Count)
                return false;

            for (int i = 0; i < Arguments.Count; i++)
            {
                if(!Arguments[i].ExprEquals(otherExpr.Arguments[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// 지정된 객체가 현재 객체와 같은지 여부를 리턴.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Parent is not compared, so equal subtrees in different trees count as equal.
            var otherExpr = obj as ExpressionItem;
            if (otherExpr == null)
                return false;

            if (Type != otherExpr.Type)
                return false;

            if (!Value.Equals(otherExpr.Value))
                return false;

            if (Arguments.Count != otherExpr.Arguments.Count)
                return false;

            // Unlike ExprEquals, sort direction and alias take part, and the comparison recurses
            // with Equals so they are checked at every level.
            if (IsASC != otherExpr.IsASC)
                return false;

            if (!string.Equals(Alias, otherExpr.Alias, StringComparison.OrdinalIgnoreCase))
                return false;

            for (int i = 0; i < Arguments.Count; i++)
            {
                if (!Arguments[i].Equals(otherExpr.Arguments[i]))
                    return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// 현재 개체를 나타내는 문자열을 리턴.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            switch (Type)
            {
                case ExpressionType.BinaryOperator:
                    // At least two arguments are required, or indexing throws; any beyond the
                    // second are not shown.
                    return "(" + Arguments[0].ToString() + " " + Value.ToString() + " " + Arguments[1].ToString() + ")";
                case ExpressionType.Function:
                    return Value.ToString() + "(" + string.Join(",", Arguments.Select(arg => arg.ToString())) + ")";
                case ExpressionType.UnaryOperator:
                    // At least one argument is required; any beyond the first are not shown.
                    return Value.ToString() + " " + Arguments[0].ToString();
                case ExpressionType.Attribute:
                    return Value.ToString() ?? "";
                case ExpressionType.Parameter:
                    return Value.ToString() ?? "";
                default:
                    return Value.ToString();
            }
        }
    }
}
