/*
 * Extension methods that carry DAX expression trees over to the common expression model and back,
 * compare two DAX trees by structure, and find repeated names. ToExpression walks the tree
 * recursively and uses the DaxExpressionType-to-ExpressionType mapping at each node.
 * ExpressionEquals resolves variable nodes before comparing. The DaxExpressionItem overload of
 * GetDuplicatedNames picks names from an expression's arguments and hands them to the string
 * overload for counting.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using Common = GrapeCity.Enterprise.Analysis.Modeling.Query.Common;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
    static class DaxExpressionExtension
    {
        /// <summary>
        /// Builds a new common tree node by node, so the DAX input is not modified, and converts
        /// every argument recursively in its original order.
        /// </summary>
        internal static Common.ExpressionItem ToExpression(this DaxExpressionItem daxExpr)
        {
            // Throws InvalidCastException for any DAX type without a case in the mapping, such as
            // Variable, before any value is read.
            var exprType = daxExpr.Type.ToExpressionType();
            var value = daxExpr.Value;
            if (Common.ExpressionType.String == exprType)
            {
                if (value is string text)
                {
                    // Trim removes every leading and trailing double quote, so a literal written
                    // as "Sales" becomes Sales.
                    value = text.Trim('"');
                }
            }
            else if (Common.ExpressionType.Attribute == exprType)
            {
                // Rebuilds the name as table plus dot plus attribute, for example table Sales and
                // attribute Amount give Sales.Amount, and an empty table name gives just Amount.
                var tableName = String.Empty;
                var daxTableName = daxExpr.GetTableName();
                if (!string.IsNullOrEmpty(daxTableName))
                {
                    tableName = daxTableName + '.';
                }

                tableName += daxExpr.GetAttributeNameWithoutTableName();
                value = tableName;
            }

            // IsASC and Alias are copied so that sort direction and output naming survive the
            // conversion.
            return new Common.ExpressionItem(value, exprType, daxExpr.Arguments.Select(arg => ToExpression(arg)))
            {
                IsASC = daxExpr.IsASC,
                Alias = daxExpr.Alias
            };
        }

        internal static Common.ExpressionType ToExpressionType(this DaxExpressionType exprType)
        {
            switch (exprType)
            {
                case DaxExpressionType.Attribute:
                    return Common.ExpressionType.Attribute;
                case DaxExpressionType.Function:
                    return Common.ExpressionType.Function;
                case DaxExpressionType.String:
                    return Common.ExpressionType.String;
                case DaxExpressionType.Boolean:
                    return Common.ExpressionType.Boolean;
                case DaxExpressionType.Date:
                    return Common.ExpressionType.DateTime;
                case DaxExpressionType.Operator:
                    return Common.ExpressionType.Operator;
                case DaxExpressionType.Integer:
                    return Common.ExpressionType.Integer;
                case DaxExpressionType.Null:
                    return Common.ExpressionType.Null;
                default:
                    throw new InvalidCastException(string.Format("DaxExpressionType {0} can not convert to ExpressionType", exprType));
            }
        }

        /// <summary>
        /// Common.ExpressionType.Null has no case here, so it falls to the default branch and
        /// throws even though the opposite mapping accepts DAX Null.
        /// </summary>
        internal static DaxExpressionType ToExpressionType(this Common.ExpressionType exprType)
        {
            switch (exprType)
            {
                case Common.ExpressionType.Attribute:
                    return DaxExpressionType.Attribute;
                case Common.ExpressionType.Function:
                    return DaxExpressionType.Function;
                case Common.ExpressionType.String:
                    return DaxExpressionType.String;
                case Common.ExpressionType.Boolean:
                    return DaxExpressionType.Boolean;
                case Common.ExpressionType.DateTime:
                    return DaxExpressionType.Date;
                case Common.ExpressionType.Operator:
                    return DaxExpressionType.Operator;
                case Common.ExpressionType.Integer:
                    return DaxExpressionType.Integer;
                default:
                    throw new InvalidCastException(string.Format("ExpressionType '{0}' can not convert to DaxExpressionType", exprType));
            }
        }

        /// <summary>
        /// Two null inputs count as equal and one null as unequal; after that, type, value and
        /// argument lists must all match, and arguments are compared pairwise by position.
        /// </summary>
        internal static bool ExpressionEquals(this DaxExpressionItem thisExpr, DaxExpressionItem otherExpr)
        {
            if (thisExpr == null && otherExpr == null)
            {
                return true;
            }
            else if(thisExpr==null || otherExpr==null)
            {
                return false;
            }
            else if(object.ReferenceEquals(thisExpr, otherExpr))
            {
                return true;
            }

            // A variable node is replaced by the expression its name refers to and the comparison
            // restarts, so a variable and an expression it stands for can compare equal.
            if(thisExpr.Type == DaxExpressionType.Variable)
            {
                thisExpr = thisExpr.GetVariableExpression(thisExpr.Value.ToString());
                return ExpressionEquals(thisExpr, otherExpr);
            }
            if (otherExpr.Type == DaxExpressionType.Variable)
            {
                otherExpr = otherExpr.GetVariableExpression(otherExpr.Value.ToString());
                return ExpressionEquals(thisExpr, otherExpr);
            }

            if (thisExpr.Type != otherExpr.Type)
            {
                return false;
            }
            else if(!thisExpr.Value.Equals(otherExpr.Value))
            {
                return false;
            }
            else if (thisExpr.Arguments.Count != otherExpr.Arguments.Count)
            {
                return false;
            }

            for (int i = 0; i < thisExpr.Arguments.Count; i++)
            {
                if (!thisExpr.Arguments[i].ExpressionEquals(otherExpr.Arguments[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Counts names without regard to case, so Sales, sales and Date return only Sales; each
        /// repeated name is returned once, spelled as it first appeared.
        /// </summary>
        internal static IReadOnlyList<string> GetDuplicatedNames(this IEnumerable<string> names)
        {
            Dictionary<string, int> nameCountDict = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (var tableName in names)
            {
                if (nameCountDict.TryGetValue(tableName, out int count))
                {
                    nameCountDict[tableName] = count + 1;
                }
                else
                {
                    nameCountDict.Add(tableName, 1);
                }
            }

            return nameCountDict.Where(nameCount => nameCount.Value > 1).Select(nameCount => nameCount.Key).ToList();
        }

        /// <summary>
        /// Only direct arguments are checked, not nested ones, and quotes are trimmed before
        /// counting so that "Sales" and Sales clash.
        /// </summary>
        internal static IReadOnlyList<string> GetDuplicatedNames(this DaxExpressionItem daxExpr)
        {
            Func<DaxExpressionItem, bool> predicate = arg =>
            {
                if (arg.Type == DaxExpressionType.Attribute)
                {
                    return true;
                }
                else if (arg.Type == DaxExpressionType.String)
                {
                    string text = arg.Value.ToString();
                    // Requires at least two characters with a double quote at each end; a lone
                    // quote character or an unquoted string is skipped.
                    return text.Length > 1 && text.First() == '\"' && text.Last() == '\"';
                }
                return false;
            };
            return daxExpr.Arguments
                .Where(predicate)
                .Select(arg => arg.Value.ToString().Trim('"'))
                .GetDuplicatedNames();
        }

        /// <summary>
        /// Returns true only for function nodes whose name matches RemoveFilters, All or Values
        /// through IEquals; every other node type returns false without its value being read.
        /// </summary>
        internal static bool IsCalculateModifierFunction(this DaxExpressionItem daxExpr)
        {
            string[] modifierArray = new string[] { "RemoveFilters", "All", "Values" };
            if (daxExpr.Type != DaxExpressionType.Function)
            {
                return false;
            }
            var functionName = daxExpr.Value.ToString();
            return modifierArray.Any(name => name.IEquals(functionName));
        }
    }
}
