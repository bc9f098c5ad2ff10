/*
 * Extension methods that walk an ExpressionItem tree recursively through its Arguments.
 * GetReferencedAttributes uses FindItems to collect distinct Attribute nodes depth-first.
 * CloneExpr and ChangeTableName build new trees bottom-up, copy Alias and IsASC, and rely on the
 * ExpressionItem constructor to set each new child's Parent. GetEntityName and GetColumnName split
 * a dotted value such as "Sales.Amount".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Common
{
    /// <summary>
    /// ExpressionItem 확장 메서드 집합.
    /// </summary>
    public static class ExpressionItemExtension
    {
        /// <summary>
        /// 표언식에서 사용된 속성(Attribute) 목록을 리턴.
        /// </summary>
        /// <param name="expr"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public static List<ExpressionItem> GetReferencedAttributes(this ExpressionItem expr, List<ExpressionItem> items = null)
        {
            // Passing an existing list lets callers gather attributes across several expressions,
            // and the items already in it also block duplicates.
            if (items == null)
                items = new List<ExpressionItem>();

            FindItems(expr, ExpressionType.Attribute, items);

            return items;
        }

        /// <summary>
        /// ExpressionItem을 복제하여 리턴.
        /// </summary>
        /// <param name="expr"></param>
        /// <returns></returns>
        public static ExpressionItem CloneExpr(this ExpressionItem expr)
        {
            // This lazy Select runs inside the constructor, which copies it into the new child
            // list and points each clone's Parent at the new node.
            var newArgs = expr.Arguments.Select(arg => CloneExpr(arg));
            var newExpr = new ExpressionItem(expr.Value, expr.Type, newArgs);

            newExpr.Alias = expr.Alias;
            newExpr.IsASC = expr.IsASC;

            return newExpr;
        }

        /// <summary>
        /// 속성(attribute)의 엔터티(Entity) 이름을 리턴.
        /// </summary>
        /// <param name="expr"></param>
        /// <returns></returns>
        public static string GetEntityName(this ExpressionItem expr)
        {
            var items = expr.Value.ToString().Split(".".ToArray(), StringSplitOptions.RemoveEmptyEntries);
            
            // For "Sales.Amount" this returns "Sales". A bare "Amount" or a three-part name yields
            // an empty string.
            if (items.Length == 2)
                return items[0];

            return string.Empty;
        }

        /// <summary>
        /// 속성(attribute)의 열 이름을 리턴.
        /// </summary>
        /// <param name="expr"></param>
        /// <returns></returns>
        public static string GetColumnName(this ExpressionItem expr)
        {
            if (!string.IsNullOrEmpty(expr.Alias))
                return expr.Alias;

            // With no alias, "Sales.Amount" gives "Amount" and "Amount" stays "Amount".
            var items = expr.Value.ToString().Split(".".ToArray(), StringSplitOptions.RemoveEmptyEntries);
            return items.Last(); 
        }

        /// <summary>
        /// 표현식의 Entity 이름을 변경하여 리턴.
        /// </summary>
        /// <param name="expr"></param>
        /// <param name="newTableName"></param>
        /// <returns></returns>
        public static ExpressionItem ChangeTableName(this ExpressionItem expr, string newTableName)
        {
            var newArgs = expr.Arguments.Select(subExpr => subExpr.ChangeTableName(newTableName));

            object value = expr.Value;
            if(ExpressionType.Attribute == expr.Type)
            {
                var items = expr.Value.ToString().Split(".".ToArray(), StringSplitOptions.RemoveEmptyEntries);
                // Only two-part names are rewritten: with newTableName "T", "Sales.Amount" becomes
                // "T.Amount". Other shapes and non-Attribute nodes keep their value.
                if (items.Length == 2)
                {
                    value = newTableName + "." + items[1];
                }
            }

            var newExpr = new ExpressionItem(value, expr.Type, newArgs);
            newExpr.IsASC = expr.IsASC;
            newExpr.Alias = expr.Alias;

            return newExpr;
        }

        private static void FindItems(ExpressionItem expr, ExpressionType expType, List<ExpressionItem> findExps)
        {
            if (expr.Type == expType)
            {
                // Duplicates are judged by Equals, so the same column with a different Alias or
                // IsASC is added again.
                if (!findExps.Any(subExpr => subExpr.Equals(expr)))
                    findExps.Add(expr);
            }

            // Children are visited after their parent, so matches come out in pre-order.
            expr.Arguments.ForEach(arg => FindItems(arg, expType, findExps));
        }
    }
}
