/*
 * Represents one node of a DAX expression tree. A node holds a value, a node type, ordered
 * arguments whose Parent points back to it, and the VAR and measure definitions scoped at it.
 * Variable and measure names are resolved by walking the Parent chain upward, so lookups reach
 * enclosing scopes only when parents are set, as the argument constructor does. ToString renders
 * the tree as indented DAX text recursively. Each nesting level adds four spaces, and any VAR
 * definitions of a node are written ahead of its own text. Clone copies the argument subtree
 * deeply, but not aliases, sort direction or definitions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX
{
    public class DaxExpressionItem
    {
        /// <summary>
        /// value
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// value type
        /// </summary>
        public DaxExpressionType Type { get; private set; }

        public List<DaxExpressionItem> Arguments { get; private set; }

        public string Alias { get; set; }

        public DaxExpressionItem Parent { get; set; }
        public DaxDefineStements DefineStatements { get; internal set; } = new DaxDefineStements();

        public bool IsASC { get; set; } = true;

        /// <summary>
        /// A null value is stored as DBNull.Value, so Value is not null after construction and
        /// later ToString calls on it do not fail. The argument list starts empty.
        /// </summary>
        public DaxExpressionItem(object value, DaxExpressionType type, DaxExpressionItem parent = null)
        {
            this.Value = value ?? DBNull.Value;
            this.Type = type;
            this.Arguments = new List<DaxExpressionItem>();
            this.Parent = parent;
        }

        /// <summary>
        /// A literal: NULL for a null or DBNull value, otherwise a constant.
        /// </summary>
        public DaxExpressionItem(object value)
            : this(value, value == null || value is DBNull ? DaxExpressionType.Null : DaxExpressionType.Constant)
        {
        }

        /// <summary>
        /// Copies the argument sequence into a new list and sets each argument's Parent to this
        /// node, replacing any parent it had. A null sequence throws ArgumentNullException.
        /// </summary>
        public DaxExpressionItem(object value, DaxExpressionType type, IEnumerable<DaxExpressionItem> arguments, DaxExpressionItem parent = null)
            : this(value, type, parent)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException(nameof(arguments));
            }
            this.Arguments = new List<DaxExpressionItem>(arguments);
            this.Arguments.ForEach(w =>
            {
                w.Parent = this;
            });
        }

        /// <summary>
        /// Deep copy: every argument is cloned recursively and reparented to the new node by the
        /// argument constructor. A null value or parent falls back to this node's own, so neither
        /// can be cleared through Clone. Alias, IsASC and DefineStatements start at their defaults
        /// in the copy.
        /// </summary>
        public DaxExpressionItem Clone(object value = null, DaxExpressionItem parent = null)
        {
            return new DaxExpressionItem(value ?? this.Value, this.Type, this.Arguments.Select(x => x.Clone()), parent ?? this.Parent);
        }

        /// <summary>
        /// Same deep copy, except the new root takes the given node type; cloned arguments keep
        /// their own types.
        /// </summary>
        public DaxExpressionItem Clone(DaxExpressionType type, object value = null, DaxExpressionItem parent = null)
        {
            return new DaxExpressionItem(value ?? this.Value, type, this.Arguments.Select(x => x.Clone()), parent ?? this.Parent);
        }

        /// <summary>
        /// Qualifies unqualified column references in this subtree. For example, "[Amount]" with
        /// table Sales becomes "'Sales'[Amount]", because GetTableName returns an empty string for
        /// it. References that already have a table prefix are left as they are.
        /// </summary>
        public void AddAttributeTableName(string tableName)
        {
            var thisExpr = this;
            if (thisExpr.Type == DaxExpressionType.Attribute && string.IsNullOrEmpty(thisExpr.GetTableName()))
            {
                thisExpr.Value = "'" + tableName + "'" + thisExpr.Value?.ToString();
            }

            Arguments.ForEach(subExpr =>
            {
                subExpr.AddAttributeTableName(tableName);
            });
        }

        /// <summary>
        /// The nearest definition wins: this node's VAR definitions are checked first, then each
        /// ancestor's. If no scope defines the name, a new TableName node with that name is
        /// returned, parented to this node's parent.
        /// </summary>
        public DaxExpressionItem GetVariableExpression(string variableName)
        {
            DaxExpressionItem parent = this;
            while (parent != null)
            {
                DaxVarDefineStatement varItem;
                if (parent.DefineStatements.VarDefineStatements.TryGetValue(variableName, out varItem))
                {
                    return varItem.Expression;
                }

                parent = parent.Parent;
            }
            return new DaxExpressionItem(variableName, DaxExpressionType.TableName, this.Parent);
        }

        /// <summary>
        /// Looks the measure up from this node outward like variables, and returns null when no
        /// scope defines it. The returned expression is always a calculate function call.
        /// </summary>
        public DaxExpressionItem GetMeasureExpression(string measureName)
        {
            DaxExpressionItem parent = this;
            while (parent != null)
            {
                DaxMeasureDefineStatement measureItem;
                if (parent.DefineStatements.MeasureDefineStatements.TryGetValue(measureName, out measureItem))
                {
                    var expr = measureItem.Expression;
                    // string.Compare here is case-sensitive, so only a body whose function name is
                    // exactly lower-case "calculate" is returned unchanged.
                    if (expr.Type == DaxExpressionType.Function && string.Compare("calculate", expr.Value.ToString()) == 0)
                    {
                        return expr;
                    }

                    // The wrapper takes the body's old parent, and the argument constructor
                    // reparents the body under the wrapper. Storing the wrapper back means later
                    // lookups find it already wrapped and return it as is.
                    expr = new DaxExpressionItem("calculate", DaxExpressionType.Function, new[] { expr }, expr.Parent);
                    measureItem.Expression = expr;
                    return expr;
                }

                parent = parent.Parent;
            }
            return null;
        }

        /// <summary>
        /// TableName "'Sales'" gives "Sales". Attribute "'Sales'[Amount]" gives "Sales", "[Amount]"
        /// gives an empty string, and text without '[' gives null. A VariableName returns its raw
        /// text.
        /// </summary>
        public string GetTableName()
        {
            if (DaxExpressionType.TableName == Type)
            {
                return Value.ToString().Trim('\'');
            }
            else if (DaxExpressionType.Attribute == Type)
            {
                string valueStr = Value.ToString();
                int index = valueStr.IndexOf('[');
                if (index < 0)
                {
                    return null;
                }
                return valueStr.Substring(0, index).Trim('\'');
            }
            else if (DaxExpressionType.VariableName == Type)
            {
                return Value.ToString();
            }
            return null;
        }

        /// <summary>
        /// Takes the text from the first '[' onward and trims brackets, so "'Sales'[Amount]" gives
        /// "Amount". Text without '[' is returned whole.
        /// </summary>
        public string GetAttributeNameWithoutTableName()
        {
            var numericValue = Value.ToString();
            int index = numericValue.IndexOf('[');
            if (index < 0)
            {
                return numericValue;
            }
            return numericValue.Substring(index, numericValue.Length - index).Trim('[', ']');
        }

        /// <summary>
        /// The alias when set, otherwise the full DAX text from ToString.
        /// </summary>
        public string DisplayName()
        {
            if (!string.IsNullOrEmpty(Alias))
            {
                return Alias;
            }
            return ToString();
        }


        public override string ToString()
        {
            return ToDaxString(0);
        }
        #region 兼容网页

        /// <summary>
        /// Writes only this node's own VAR definitions, each indented four spaces past the node
        /// plus one leading space, followed by a RETURN line. With no variables nothing is
        /// appended.
        /// </summary>
        StringBuilder BuildReturnStr(StringBuilder sb, int identLevel)
        {
            if (DefineStatements?.VarDefineStatements?.Any() == true)
            {
                foreach (var varItem in this.DefineStatements.VarDefineStatements.Values)
                {
                    sb.AppendLine(GetSpace(identLevel + 4) + " VAR " + varItem.Name + " = " + varItem.Expression.ToDaxString(identLevel + 4));
                }
                sb.AppendLine(GetSpace(identLevel + 4) + " RETURN ");
            }
            return sb;
        }
        /// <summary>
        /// Used by the simple node types: the VAR block, if any, comes first and the fragment
        /// follows it after the RETURN line.
        /// </summary>
        string ToDaxString(StringBuilder sb, int identLevel, string fragment)
        {
            sb = BuildReturnStr(sb, identLevel);
            sb.Append(fragment);
            return sb.ToString();
        }

        /// <summary>
        /// Renders this node at the given indent, recursing into arguments at four more spaces.
        /// </summary>
        string ToDaxString(int identLevel = 0)
        {
            var sb = new StringBuilder();

            switch (Type)
            {
                case DaxExpressionType.Function:
                    {
                        // A window frame is written as its arguments joined by spaces instead of
                        // as a call. Its arguments are rendered at indent zero, so "UNBOUNDED" and
                        // "PRECEDING" under WINDOWFRAME give "UNBOUNDED PRECEDING".
                        List<string> windowEnums = new List<string>() { "WINDOWFRAME" };
                        if (windowEnums.Any(x => x.Equals(this.Value.ToString().ToUpper())))
                        {
                            return GetSpace(identLevel) + string.Join(" ", this.Arguments?.Select(arg => arg.ToDaxString()));
                        }
                    }

                    // Function call layout: the VAR block, the name with "(", one argument per
                    // line, then ")". SUM over 'T'[A] at indent 0 gives "SUM(", "    'T'[A]" and
                    // ")" on three lines.
                    sb = BuildReturnStr(sb, identLevel);
                    sb.AppendLine(GetSpace(identLevel) + Value.ToString() + "(");
                    if (Arguments?.Count > 0)
                    {
                        // Every argument but the last is followed by a comma: with three
                        // arguments, the first two lines end in ",".
                        var radix = Arguments.Count > 1 ? "," : string.Empty;
                        sb.AppendLine(Arguments[0].ToDaxString(identLevel + 4) + radix);
                        for (int i = 1; i < Arguments.Count; i++)
                        {
                            var tempRadix = i + 1 < Arguments.Count ? "," : string.Empty;
                            var str = Arguments[i].ToDaxString(identLevel + 4);
                            sb.AppendLine(str + tempRadix);
                        }
                    }
                    sb.Append(GetSpace(identLevel) + ")");
                    return sb.ToString();

                case DaxExpressionType.BinaryOperator:
                    // The parenthesis comes before the VAR block, so a binary node's variables are
                    // written inside its brackets. A node that has arguments needs at least two;
                    // only the first two are written, with the operator on its own line between
                    // them.
                    sb.AppendLine(GetSpace(identLevel) + "(");
                    sb = BuildReturnStr(sb, identLevel);
                    if (Arguments?.Count > 0)
                    {
                        sb.AppendLine(Arguments[0].ToDaxString(identLevel + 4) ?? "");

                        sb.AppendLine(GetSpace(identLevel + 4) + Value.ToString());

                        sb.AppendLine(Arguments[1].ToDaxString(identLevel + 4) ?? "");
                    }
                    sb.Append(GetSpace(identLevel) + ")");
                    return sb.ToString();

                case DaxExpressionType.UnaryOperator:
                    // The operand is rendered at indent zero on the same line after the symbol and
                    // one space, e.g. "-" over the constant 5 gives "- 5".
                    return ToDaxString(sb, identLevel, GetSpace(identLevel) + Value.ToString() + " " + Arguments[0].ToDaxString());
                case DaxExpressionType.Attribute:
                    {
                        // IsASC false appends " DESC", used when a column reference expresses a
                        // sort order.
                        string valueWrapper = IsASC ? Value.ToString() ?? "" : Value.ToString() + " DESC";
                        return ToDaxString(sb, identLevel, GetSpace(identLevel) + valueWrapper);
                    }
                case DaxExpressionType.Null:
                    {
                        return ToDaxString(sb, identLevel, GetSpace(identLevel) + "NULL");
                    }

                case DaxExpressionType.Constant:
                    {
                        string strValueWrapper = string.Empty;
                        // Text is tried as a number before anything else: int, then long, then
                        // invariant decimal, float and double. "007" is written as 7, "1,234.5" as
                        // 1234.5 through decimal, and "1e5" as 100000 through float, because
                        // decimal's Number style rejects exponents.
                        if (Value is string str)
                        {
                            List<string> constEnums = new List<string>() { "PRECEDING", "UNBOUNDED", "FOLLOWING" };
                            if (int.TryParse(str, out int intTmp))
                            {
                                strValueWrapper = intTmp.ToString();
                            }
                            else if (long.TryParse(str, out long longTmp))
                            {
                                strValueWrapper = longTmp.ToString();
                            }
                            else if (decimal.TryParse(str, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal decTmp))
                            {
                                strValueWrapper = decTmp.ToString(CultureInfo.InvariantCulture);
                            }
                            else if (float.TryParse(str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float floatTmp))
                            {
                                strValueWrapper = floatTmp.ToString(CultureInfo.InvariantCulture);
                            }
                            else if (double.TryParse(str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double doubleTmp))
                            {
                                strValueWrapper = doubleTmp.ToString(CultureInfo.InvariantCulture);
                            }
                            else if (DateTime.TryParse(str, out DateTime dateTmp))
                            {
                                strValueWrapper = "\"" + dateTmp.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\"";
                            }
                            else if (DateTimeOffset.TryParse(str, out DateTimeOffset dateOffsetTmp))
                            {
                                strValueWrapper = "\"" + dateOffsetTmp.ToString("yyyy-MM-dd HH:mm:ss.fff zzz") + "\"";
                            }
                            else if (constEnums.Any(x => x.Equals(str.ToUpper())) && Parent.Value.ToString().Equals("WINDOWFRAME"))
                            {
                                strValueWrapper = Value.ToString();
                            }
                            else
                            {
                                // Other text becomes a DAX string literal: text already wrapped in
                                // double quotes is kept, otherwise inner quotes are doubled, so
                                // ab"c is written as "ab""c".
                                strValueWrapper = str.StartsWith("\"") && str.EndsWith("\"") ? str : "\"" + str.Replace("\"", "\"\"") + "\"";
                            }
                        }
                        else
                        {
                            if (Value is DateTime)
                            {
                                DateTime dateTmp = (DateTime)Value;
                                strValueWrapper = "\"" + dateTmp.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\"";
                            }
                            else if (Value is DateTimeOffset)
                            {
                                DateTimeOffset dateOffsetTmp = (DateTimeOffset)Value;
                                strValueWrapper = "\"" + dateOffsetTmp.ToString("yyyy-MM-dd HH:mm:ss.fff zzz") + "\"";
                            }
                            else
                            {
                                // Remaining values use invariant formatting, so 1.5 is written as
                                // 1.5 on any machine culture.
                                strValueWrapper = Convert.ToString(Value, CultureInfo.InvariantCulture);
                            }
                        }

                        // Constants are written without a VAR block, even if definitions are
                        // attached to them.
                        return GetSpace(identLevel) + strValueWrapper;
                    }
                // Table, variable, measure and other node types are written as their raw text.
                default:
                    return ToDaxString(sb, identLevel, GetSpace(identLevel) + Value.ToString());
            }
        }

        /// <summary>
        /// Builds a string of i spaces; zero gives an empty string.
        /// </summary>
        string GetSpace(int i)
        {
            return string.Join("", Enumerable.Range(0, i).Select(x => " "));
        }

        #endregion
    }
}
