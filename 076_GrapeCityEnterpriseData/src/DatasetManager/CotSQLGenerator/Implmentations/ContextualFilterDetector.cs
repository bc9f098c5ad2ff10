/*
 * Decides whether a dataset document's filters depend on user or organization context parameters,
 * and lists the values those parameters carry. Two filter shapes are read: the flat 3.6 Filters
 * list, which is checked first, and the 4.0 FilterConditions tree, where Rule nodes are leaves and
 * other nodes are walked recursively through ConditionItems. Each parameter a filter refers to is
 * looked up by name in Query.QueryParameters, and a missing definition throws
 * InvalidOperationException. Detection for 3.6 looks only at FilterValueDataType, while parsing
 * also checks ParameterType, so a true from HasContextualFilters can pair with null arrays from
 * ParseContextualFilters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Abstraction;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations;

public class ContextualFilterDetector
{
    /// <summary>
    /// A non-empty Filters list that has no Parameter items does not stop the check here: the 4.0
    /// tree is still examined.
    /// </summary>
    public bool HasContextualFilters(DataSetDocument datasetModel)
    {
        if (datasetModel == null)
        {
            return false;
        }

        if (datasetModel.Filters.Any()
            && (Is36Contextual(datasetModel, datasetModel.Filters)))
        {
            return true;
        }

        if (datasetModel.FilterConditions != null
            && Is40Contextual(datasetModel, datasetModel.FilterConditions))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 解析3.6或者4.0格式的上下文过滤器，提取出 UserProperty 的 OrgProperty 列的列表
    /// 返回的两个列表都保证去重和排序
    /// 如果根本没有上下文过滤器，两个列表将是（null, null）；否则，没有对应列的列表为 null。
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public (string[] UserProperties, string[] OrgProperties) ParseContextualFilters(DataSetDocument datasetModel)
    {
        if (datasetModel == null)
        {
            return (null, null);
        }

        // 注意3.6格式是与4.0格式下互斥的，条件是 filters 和 filter_conditions 只有一个可以有内容
        if (datasetModel.Filters.Any())
        {
            return Parse36Contextual(datasetModel, datasetModel.Filters);
        }

        if (datasetModel.FilterConditions != null)
        {
            return Parse40Contextual(datasetModel, datasetModel.FilterConditions);
        }

        return (null, null);
    }

    // 查看 filters 中的每一项，如果存在一项 FilterValueDataType == "Parameter" 的项，并且引用的数据集参数的
    // ParameterType ==   "User Context" 的话, 认为是需要上下文的
    // 這個判斷邏輯不準確，但是為了向後兼容無法改為準確的判斷
    private bool Is36Contextual(DataSetDocument datasetModel, List<DataSetFilter> filters)
    {
        // No parameter lookup happens here, so this check never throws for a missing definition,
        // unlike the parser.
        return filters.Any(f => f.FilterValueDataType == "Parameter");
    }
    
    /// <summary>
    /// 这里的解析逻辑是 Is36Contextual 引发的，为了完全兼容历史行为，3.6的检查逻辑
    /// 保持现在的不严谨的 "Parameter" 检查条件不变。保证在非 "User Context" 的情况
    /// 下，依然返回null数组。
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    private (string[] UserProperties, string[] OrgProperties) Parse36Contextual(
        DataSetDocument datasetModel,
        List<DataSetFilter> filters)
    {
        // Each Parameter item names its parameter through FilterValue.First. Example: items
        // referring to A (User Context, value "dept"), B (User Context, value "dept") and C
        // (another type) give ["dept"], because C maps to null and is dropped.
        string[] orderedValueArray = filters.Where(f => f.FilterValueDataType == "Parameter")
            .Select(f =>
            {
                var p1Name = f.FilterValue.First.ToString();
                var pSetting = (datasetModel.Query.QueryParameters.FirstOrDefault(p => p.Name == p1Name)
                                ?? throw new InvalidOperationException("Can not find dataset parameter definition."));
                if (pSetting.ParameterType == "User Context")
                {
                    return pSetting.ParameterValue;
                }

                return null;
            })
            .Where(v => v != null)
            .OrderBy(v => v)
            .Distinct()
            .ToArray();
        // An empty result becomes null, so the caller gets (null, null) rather than an empty
        // array.
        if (!orderedValueArray.Any())
        {
            orderedValueArray = null;
        }

        // The 3.6 shape never yields organization properties.
        return (orderedValueArray, null);
    }
    
    /// <summary>
    /// 递归查看树形结构的过滤器。如果存在以下的过滤器项，则认为该过滤器含有上下文过滤
    /// 1. Column 使用这样的格式 '@参数名'，并且这样引用的数据集参数的 ParameterType ==
    /// "User Context" 或者 "Organization Context"
    /// 2. FilterValueDataType == "Parameter" 的项，并且引用的数据集参数的
    /// ParameterType ==   "User Context" 或者 "Organization Context"
    /// </summary>
    /// <param name="filter">
    /// 这个参数与过滤器根节点的类型有关。如果是直接传入过滤器的根节点的话，应该传入的是这个过滤器的根节点Group；
    /// 如果在递归调用的时候 ConditionType == Rule，则过滤器根节点已经是一个叶子节点了，应该传入 Rule node；如果
    /// 过滤器根节点是一个组的话，则过滤器可以递归下去，这时候在多层递归调用的时候可能第二三….n 层的递归节点是一个叶子节点，
    /// 也应该继续传入这个叶子节点
    /// </param>
    private bool Is40Contextual(
        DataSetDocument datasetModel,
        DataSetFilterTree filter)
    {
        // A Rule leaf counts as contextual if either its column or its value refers to a User
        // Context or Organization Context parameter.
        if (filter.ConditionType == ConditionType.Rule)
        {
            bool isValueUsingParameter()
            {
                if (filter.FilterValueDataType == "Parameter")
                {
                    var p1Name = filter.FilterValue.First.ToString();
                    var pSetting = (datasetModel.Query.QueryParameters.FirstOrDefault(p => p.Name == p1Name)
                                    ?? throw new InvalidOperationException(
                                        "Can not find dataset parameter definition."));
                    if (pSetting.ParameterType == "User Context" || pSetting.ParameterType == "Organization Context")
                    {
                        return true;
                    }
                }

                return false;
            }

            bool isColumnUsingParameter()
            {
                // A column written as "@region" refers to the parameter named "region".
                if (filter.Column.StartsWith("@"))
                {
                    var pName = filter.Column.Substring(1);

                    var pSetting = (datasetModel.Query.QueryParameters.FirstOrDefault(p => p.Name == pName)
                                    ?? throw new InvalidOperationException(
                                        "Can not find dataset parameter definition."));

                    if (pSetting.ParameterType == "User Context" || pSetting.ParameterType == "Organization Context")
                    {
                        return true;
                    }
                }

                return false;
            }

            // The column check runs first, and if it matches, || skips the value check along with
            // any exception its lookup could throw.
            return isColumnUsingParameter() || isValueUsingParameter();
        }
        else
        {
            // Any stops at the first contextual child, and a group with no ConditionItems gives
            // false.
            return filter.ConditionItems.Any(f => Is40Contextual(datasetModel, f));
        }
    }

    /// <summary>
    /// 递归查看树形结构的过滤器。如果存在以下的过滤器项，则认为该过滤器含有上下文过滤
    /// 1. Column 使用这样的格式 '@参数名'，并且这样引用的数据集参数的 ParameterType ==
    /// "User Context" 或者 "Organization Context"
    /// 2. FilterValueDataType == "Parameter" 的项，并且引用的数据集参数的
    /// ParameterType ==   "User Context" 或者 "Organization Context"
    /// </summary>
    /// <param name="filter">
    /// 这个参数与过滤器根节点的类型有关。如果是直接传入过滤器的根节点的话，应该传入的是这个过滤器的根节点Group；
    /// 如果在递归调用的时候 ConditionType == Rule，则过滤器根节点已经是一个叶子节点了，应该传入 Rule node；如果
    /// 过滤器根节点是一个组的话，则过滤器可以递归下去，这时候在多层递归调用的时候可能第二三….n 层的递归节点是一个叶子节点，
    /// 也应该继续传入这个叶子节点
    /// </param>
    private (string[] UserProperties, string[] OrgProperties) Parse40Contextual(
        DataSetDocument datasetModel,
        DataSetFilterTree filter)
    {
        if (datasetModel == null || filter == null)
        {
            return (null, null);
        }

        // Both lists are shared accumulators that the recursive walk appends to, so they may hold
        // duplicates and arrive unsorted.
        List<string> userProps = new List<string>();
        List<string> orgProps = new List<string>();
        Parse40ContextualImpl(datasetModel, filter, userProps, orgProps);
        // Example: userProps ["b", "a", "b"] becomes ["a", "b"], while an empty list becomes null
        // instead of an empty array.
        string[] userPropArray = userProps.Any()
            ? userProps.OrderBy(v => v).Distinct().ToArray()
            : null;

        string[] orgPropArray = orgProps.Any()
            ? orgProps.OrderBy(v => v).Distinct().ToArray()
            : null;

        return (userPropArray, orgPropArray);
    }

    /// <summary>
    /// Adds the ParameterValue of each referenced User Context parameter to userProps and each
    /// Organization Context parameter to orgProps, and ignores other parameter types. Unlike
    /// Is40Contextual it does not short-circuit, so every node is visited and any missing
    /// definition throws.
    /// </summary>
    private void Parse40ContextualImpl(
        DataSetDocument datasetModel,
        DataSetFilterTree filter,
        List<string> userProps,
        List<string> orgProps)
    {
        if (filter.ConditionType == ConditionType.Rule)
        {
            void isColumnUsingParameter()
            {
                if (filter.Column.StartsWith("@"))
                {
                    var pName = filter.Column.Substring(1);

                    var pSetting = (datasetModel.Query.QueryParameters.FirstOrDefault(p => p.Name == pName)
                                    ?? throw new InvalidOperationException(
                                        "Can not find dataset parameter definition."));

                    if (pSetting.ParameterType == "User Context")
                    {
                        userProps.Add(pSetting.ParameterValue);
                    }
                    else if (pSetting.ParameterType == "Organization Context")
                    {
                        orgProps.Add(pSetting.ParameterValue);
                    }
                }
            }

            void isValueUsingParameter()
            {
                if (filter.FilterValueDataType == "Parameter")
                {
                    var p1Name = filter.FilterValue.First.ToString();
                    var pSetting = (datasetModel.Query.QueryParameters.FirstOrDefault(p => p.Name == p1Name)
                                    ?? throw new InvalidOperationException(
                                        "Can not find dataset parameter definition."));
                    if (pSetting.ParameterType == "User Context")
                    {
                        userProps.Add(pSetting.ParameterValue);
                    }
                    else if (pSetting.ParameterType == "Organization Context")
                    {
                        orgProps.Add(pSetting.ParameterValue);
                    }
                }
            }

            // Both checks always run, so a rule whose column and value both refer to context
            // parameters adds two entries, which are deduplicated later.
            isColumnUsingParameter();
            isValueUsingParameter();
        }
        else
        {
            // Children are visited in list order, all appending to the same two lists.
            filter.ConditionItems.ForEach(f => Parse40ContextualImpl(datasetModel, f, userProps, orgProps));
        }
    }
}
