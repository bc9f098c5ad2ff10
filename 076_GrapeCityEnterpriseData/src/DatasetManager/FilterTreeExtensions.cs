/*
 * Extension helpers over a filter tree whose nodes are either Rule leaves or AND/OR groups holding
 * child nodes in ConditionItems. They test a tree for emptiness, copy its group structure, list
 * its rules in leaf order, render it as a parenthesised expression string, and prune it in place
 * by treating parameter-referencing rules as constant true. FakeContextAsTrue mutates the tree it
 * is given by replacing group child lists. DeepClone gives new group nodes and lists but shares
 * Rule nodes with the source.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using GrapeCity.Enterprise.Data.Abstraction;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public static class FilterTreeExtensions
    {
        /// <summary>
        /// isEmptyTree
        /// </summary>
        public static bool IsEmpty(this DataSetFilterTree tree, Predicate<DataSetFilterTree> predicate = null)
        {
            // The predicate answers whether a rule counts as content: returning true makes the
            // tree non-empty. Example: an And group holding one rule and an empty Or group is
            // non-empty with no predicate, but empty with a predicate that always returns false.
            if (tree.ConditionItems == null || tree.ConditionItems.Count == 0)
            {
                // group tree的直接子节点数量为0，为空
                return true;
            }
            // 遍历group tree的子节点
            foreach (var c in tree.ConditionItems)
            {
                // The first non-empty child ends the scan. The predicate applies to Rule children
                // at every depth, because nested groups recurse with it passed on.
                if (c.ConditionType == ConditionType.Rule)
                {
                    // 对于group tree的子节点为rule类型的情况
                    if (predicate != null)
                    {
                        // 1. 用户提供判空判定添加
                        if (predicate(c))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // 2. 用户不提供判空判定添加，rule节点默认都不为空
                        return false;
                    }
                }
                else
                {
                    // 对于group tree的子节点也为tree类型的情况
                    if (!c.IsEmpty(predicate))
                    {
                        // 迭代处理
                        return false;
                    }
                }
            }
            // 默认为空
            return true;
        }

        /// <summary>
        /// 复制FilterTree
        /// </summary>
        public static DataSetFilterTree DeepClone(this DataSetFilterTree tree)
        {
            // Rule nodes are shared with the source, so changes made to a rule through the clone
            // show up in the source too; group nodes and their child lists are new.
            return cloneTree(tree);
        }

        /// <summary>
        /// 从FilterTree结构树获取Rule列表（以中序遍历的方式）
        /// </summary>
        public static IEnumerable<DataSetFilter> ToRuleList(this DataSetFilterTree tree)
        {
            // The sequence is lazy, so it reflects the tree as it stands when enumerated. For
            // And(r1, Or(r2, r3)) it yields r1, r2, r3; groups with no children add nothing.
            return traverseTree(tree);
        }

        /// <summary>
        /// Fake上下文为true（仅处理包含参数类型条件的场景）
        /// </summary>
        public static void FakeContextAsTrue(this DataSetFilterTree tree, List<DataSetQueryParameter> queryParameters = null)
        {
            // 获取恒等于true的常量节点
            HashSet<DataSetFilterTree> trueConstantsMap = new HashSet<DataSetFilterTree>();
            // Must run before the Contains check: the local function walks the tree
            // children-first, filling trueConstantsMap and removing true children from And groups
            // as it goes.
            renderTrueConstantsMapInternal(tree);

            /*
               传入的参数为true的节点，则将filter tree节点清空
             */

            if (trueConstantsMap.Contains(tree))
            {
                // Reached when the root itself counted as true; with no children left, IsEmpty
                // then reports true and a group root renders as "()".
                tree.ConditionItems = new List<DataSetFilterTree>();
            }

            // 处理bool常量表达式
            #region 内部方法实现

            void renderTrueConstantsMapInternal(DataSetFilterTree filter)
            {
                // Only rules whose left or right operand references a parameter are treated as
                // constant true; other rules never enter the set.
                if (filter.ConditionType == ConditionType.Rule)
                {
                    // for rule, 参数常量表达式为恒等于true
                    if (IsParameterRule(filter, queryParameters))
                    {
                        trueConstantsMap.Add(filter);
                    }
                }
                else if (filter.ConditionType == ConditionType.AndGroup || filter.ConditionType == ConditionType.OrGroup)
                {
                    /*
						Tips: deal with parent condition filter

						1）需求场景：对子条件过滤树 遍历，并对追加的子条件过滤树节点是否为 '恒等于true' 检测
						2）代码功能：对已追加的子条件过滤树节点记录 '节点为恒等于true' 的结果
						3）isAND的时候，如果恒等于true的子节点数量和子元素数量相同，标识为正确常量，保存到trueConstantsMap
						4）isAND的时候，如果数量不相同，则排除这些恒等于true的子节点
						5）！isAND的时候，如果存在恒等于true的子节点，则把该节点保存到trueConstantsMap
					 */

                    // 遍历filter tree的子节点
                    var length = filter.ConditionItems.Count;
                    // Children are processed first so the membership test below sees their final
                    // result, including nested groups that were themselves marked true.
                    for (var i = 0; i < length; i++)
                    {
                        // 迭代查找恒等于True的bool常量节点
                        renderTrueConstantsMapInternal(filter.ConditionItems[i]);
                    }

                    // Indexes are taken against the current child list and materialised into the
                    // HashSet before that list is replaced below, so the removal filter lines up
                    // with them.
                    IEnumerable<int> findResult =
                        (
                            from p in filter.ConditionItems.Select((f, index) => new { filter = f, index = index })
                            where trueConstantsMap.Contains(p.filter)
                            select p.index
                        );

                    // 恒等于true的子节点的索引
                    var map = new HashSet<int>(findResult);
                    // An empty group gives no indexes and is never marked true. Examples with p,
                    // p2 parameter rules and x, y ordinary rules: And(p, x) becomes And(x); And(p,
                    // p2) is marked true and kept intact; Or(p, x) is marked true with children
                    // untouched; And(Or(p, x), y) marks the Or, removes it, and leaves And(y).
                    if (map.Count > 0)
                    {
                        /*
							针对And的情况，应该全包含在item中，比如
							添加条件和应用参数后，为
							groupand((1=0) and (table.column=@param) and (2=0))
							找到可以fake为true的条件但不是全部，应该保留其余条件
						 */
                        if (filter.ConditionType == ConditionType.AndGroup)
                        {
                            // true节点的数量和filter items的数量相同
                            if (map.Count == filter.ConditionItems.Count)
                            {
                                trueConstantsMap.Add(filter);
                            }
                            else
                            {
                                // 排除filter items中恒等于true的bool表达式节点
                                filter.ConditionItems = filter.ConditionItems
                                    .Where((f, index) => map.Contains(index) == false)
                                    .ToList();
                            }
                        }
                        else
                        {
                            // 对于OrGroup
                            trueConstantsMap.Add(filter);
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// convert2Expression
        /// </summary>
        public static string ToExpressionString(this DataSetFilterTree tree)
        {
            // Example: And(t.a = 1, Or(t.b in (2, 3), t.c is null)) renders as "(t.a = 1 AND (t.b
            // in (2, 3) OR t.c is null))".
            return convert2Expression(tree);
        }



        /// <summary>
        /// 判断rule filter的值是否为数组
        /// </summary>
        private static bool IsFilterArrayValue(object modelValue, out IEnumerable<object> valueArray)
        {
            // 初始化赋值
            valueArray = null;

            // Only sequences whose elements are reference types pass the IEnumerable<object> test,
            // such as string[] or List<object>; an int[] does not, because variance does not apply
            // to value types, so it is rendered through its own ToString.
            if (modelValue != null && !(modelValue is string) && modelValue is IEnumerable<object> enumerable)
            {
                valueArray = enumerable;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断是否为参数类型条件：filter中含有参数
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="queryParameters"></param>
        private static bool IsParameterRule(DataSetFilterTree filter, List<DataSetQueryParameter> queryParameters)
        {
            // Delegates both checks to FilterToExpConverter; a hit on either side is enough.
            return FilterToExpConverter.IsFilterLeftOperandReferencingParameter(filter, queryParameters) ||
                   FilterToExpConverter.IsFilterRightOperandReferencingParameter(filter, queryParameters);
        }

        /// <summary>
        /// Every group reached must have non-null ConditionItems, since Select is called on it
        /// directly.
        /// </summary>
        internal static DataSetFilterTree cloneTree(DataSetFilterTree source)
        {
            switch (source.ConditionType)
            {
                case ConditionType.AndGroup:
                    return new DataSetFilterTree()
                    {
                        ConditionType = ConditionType.AndGroup,
                        ConditionItems = source.ConditionItems.Select(s => cloneTree(s)).ToList()
                    };
                case ConditionType.OrGroup:
                    return new DataSetFilterTree()
                    {
                        ConditionType = ConditionType.OrGroup,
                        ConditionItems = source.ConditionItems.Select(s => cloneTree(s)).ToList()
                    };
                case ConditionType.Rule:
                    return source;
                default:
                    // Any condition type besides the two groups and Rule stops the clone with
                    // NotSupportedException.
                    throw new NotSupportedException($"not supported condition type: {source.ConditionType}");
            }
        }

        /// <summary>
        /// Each level of nesting adds one nested iterator; a Rule root yields just itself.
        /// </summary>
        internal static IEnumerable<DataSetFilter> traverseTree(DataSetFilterTree filter)
        {
            // 节点类型为rule
            if (filter.ConditionType == ConditionType.Rule)
            {
                yield return filter;
            }
            else
            {
                // 允许用户建立不存在子节点的group tree
                if (filter.ConditionItems != null && filter.ConditionItems.Count > 0)
                {
                    foreach (var childTree in filter.ConditionItems)
                    {
                        foreach (var ruleFilter in traverseTree(childTree))
                        {
                            yield return ruleFilter;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 转换成表达式
        /// </summary>
        internal static string convert2Expression(DataSetFilterTree filter)
        {
            if (filter.ConditionType == ConditionType.Rule)
            {
                // Operator must be non-null; it is lowercased before the comparisons below, so
                // "Between" and "BETWEEN" both select the between form, and the output shows the
                // lowercased operator.
                var op = filter.Operator.ToLower();

                // 对于是rule类型的filter tree节点
                var left = String.Empty;
                var right = String.Empty;

                // 类型转化后是list
                // in/not in包括，between...and...
                if (IsFilterArrayValue(filter.FilterValue.First, out var leftValueArray))
                {
                    // Example: First holding a List<object> of 1 and 2 gives "(1, 2)", so an in
                    // rule renders as "t.c in (1, 2)".
                    left = $"(" + String.Join(", ", leftValueArray.Select(f => f.ToString())) + ")";
                }
                else
                {
                    // A null FilterValue.First leaves left as an empty string.
                    left = filter.FilterValue.First?.ToString() ?? String.Empty;
                }

                // With no Second value, right stays empty; only between uses it, giving "t.c
                // between 1 and " when Second is null.
                if (filter.FilterValue.Second != null)
                {
                    if (IsFilterArrayValue(filter.FilterValue.Second, out var rightValueArray))
                    {
                        right = $"(" + String.Join(", ", rightValueArray.Select(f => f.ToString())) + ")";
                    }
                    else
                    {
                        right = filter.FilterValue.Second.ToString();
                    }
                }

                // 根据操作符判断格式化形式
                if (op == "between")
                {
                    // between and 有2个条件
                    return $"{filter.Table}.{filter.Column} {op} {left} and {right}";
                }
                else if (op == "is" || op == "notis")
                {
                    // operator 为 "is" 或者 "notis"，没有参数
                    return $"{filter.Table}.{filter.Column} {op} null";
                }
                else
                {
                    // Every other operator uses only the first value, inserted through ToString
                    // without quoting, e.g. "t.c = abc" for a string value abc.
                    return $"{filter.Table}.{filter.Column} {op} {left}";
                }
            }
            else
            {
                // 是group类型的filter tree节点
                // 子节点之间使用AND或者OR运算
                string filterExpress = "(";
                // Children are joined with the group's connector and wrapped in parentheses, so
                // nesting stays explicit; a group with no children renders as "()".
                filterExpress += string.Join(((filter.ConditionType == ConditionType.AndGroup ? " AND " : " OR ") ?? ""), filter.ConditionItems.Select(c => convert2Expression(c)));
                filterExpress += ")";
                return filterExpress;
            }
        }
    }
}
