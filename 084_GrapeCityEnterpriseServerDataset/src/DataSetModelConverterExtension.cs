/*
 * Converts dataset definitions in both directions between the editor's view models and the stored
 * DataSetDocument model. The ToDataModel overloads walk a DatasetViewModel from the top down and
 * hand each child collection to a matching list overload. ToViewMoel and the ToViewModel overloads
 * do the same in reverse. On the way in, filter values go through ConvertToFilterDataValue, which
 * can parse constant strings into DateTime or Guid. On the way out, ConvertToFilterViewValue
 * flattens them back into a List<object>. Filter trees are converted recursively by the two Trans
 * overloads, but a non-empty flat Filters list on the document takes precedence over the tree when
 * the view is built.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal static class DataSetModelConverterExtension
    {
        #region ====ViewModel To DataModel ====

        /// <summary>
        /// 转换 视图模型 到 数据模型
        /// </summary>
        /// <param name="viewModel">视图模型</param>
        /// <returns>持久化数据模型</returns>
        public static DataSetDocument ToDataModel(this DatasetViewModel viewModel)
        {
            // Query, Fields and the other collections are passed straight to their converters, and
            // Query must be non-null because its overload reads its members directly. A missing
            // IncrementalUpdateSetting just leaves IncrementalUpdateSettings null on the document.
            DataSetDocument dataModel = new DataSetDocument
            {
                Name = viewModel.Name,
                Query = viewModel.Query.ToDataModel(),
                Fields = viewModel.Fields.ToDataModel(),
                GroupFields = viewModel.GroupFields.ToDataModel(),
                CustomSqlTables = viewModel.CustomSqlTables.ToDataModel(),
                FilterConditions = viewModel.FilterConditions.ToDataModel(),
                Indexed = viewModel.Indexed,
                IncrementalUpdateSettings = viewModel.IncrementalUpdateSetting?.ToDataModel()
            };
            return dataModel;
        }

        /// <summary>
        /// Builds a setting with one filter and one order entry: the filter has Operator "&gt;" and
        /// FilterType Table on the chosen column, and the order is ascending. The filter Name takes
        /// Alias even when it is empty, while the order key falls back to Field, so Field
        /// "UpdatedAt" with Alias "" gives OrderInfo Name "UpdatedAt".
        /// </summary>
        internal static IncrementalUpdateSettings ToDataModel(this IncrementalUpdateFilterViewModel viewModel)
        {
            return new IncrementalUpdateSettings
            {
                Filters = new List<IncrementalUpdateFilter>()
                {
                    new IncrementalUpdateFilter(){Field = viewModel.Field,Name=viewModel.Alias,FilterType=GrapeCity.Enterprise.Data.Abstraction.FilterType.Table,Operator=">"
                    ,Table=viewModel.Table}
                },
                OrderList = new List<OrderInfo>()
                {
                    new OrderInfo(){Name=string.IsNullOrEmpty(viewModel.Alias)?viewModel.Field:viewModel.Alias,Order="ASC" }
                }
            };
        }


        internal static DataSetQuery ToDataModel(this QueryViewModel viewModel)
        {
            // The CommandType string must exactly name a member of the CommandType enum, because
            // Enum.Parse here is case-sensitive and throws on unknown or null text. DataSources is
            // projected inline into Id/Name pairs, so it must be non-null on this path.
            return new DataSetQuery
            {
                CommandType = (GrapeCity.Enterprise.Data.Abstraction.CommandType)Enum.Parse(typeof(GrapeCity.Enterprise.Data.Abstraction.CommandType), viewModel.CommandType),
                CommandModel = viewModel.CommandModel.ToDataModel(),
                CommandText = viewModel.CommandText,
                DataSources = (viewModel.DataSources.Select(d => new DataSetQuerySource
                {
                    Id = d.Id,
                    Name = d.Name
                })).ToList(),
                QueryParameters = viewModel.Parameters.ToDataModel()
            };
        }



        internal static List<DataSetQuerySource> ToDataModel(this List<DataSourceInfo> viewModel)
        {
            List<DataSetQuerySource> result = new List<DataSetQuerySource>();
            // A null or empty input gives an empty list, never null. Every list overload in this
            // direction follows the same rule.
            if (viewModel != null && viewModel.Any())
            {
                foreach (DataSourceInfo item in viewModel)
                {
                    result.Add(new DataSetQuerySource
                    {
                        Name = item.Name,
                        Id = item.Id
                    });
                }
            }

            return result;
        }

        internal static List<DataSetQueryParameter> ToDataModel(this List<QueryParameterViewModel> viewModel)
        {
            List<DataSetQueryParameter> result = new List<DataSetQueryParameter>();
            if (viewModel != null && viewModel.Any())
            {
                foreach (QueryParameterViewModel item in viewModel)
                {
                    // Multivalue on the view maps to IsMultivalue. Every other property is copied
                    // by name.
                    result.Add(new DataSetQueryParameter
                    {
                        Name = item.Name,
                        ParameterType = item.ParameterType,
                        ParameterValue = item.ParameterValue,
                        ParameterDefaultValue = item.ParameterDefaultValue,
                        DataType = item.DataType,
                        IsMultivalue = item.Multivalue
                    });
                }
            }
            return result;
        }

        internal static List<DataSetCustomTable> ToDataModel(this List<CustomSqlTableViewModel> viewModel)
        {
            List<DataSetCustomTable> result = new List<DataSetCustomTable>();
            if (viewModel != null && viewModel.Any())
            {
                foreach (CustomSqlTableViewModel item in viewModel)
                {
                    // Each table gets its own parameter list. The list starts empty, so
                    // ProcedureParameters on the result is never null, even for text queries with
                    // no parameters.
                    var paramList = new List<CustomTableProcedureParameter>();
                    if (item.ProcedureParameters != null && item.ProcedureParameters.Any())
                    {
                        foreach (var param in item.ProcedureParameters)
                        {
                            paramList.Add(new CustomTableProcedureParameter()
                            {
                                ParameterName = param.ParameterName,
                                ParameterType = param.ParameterType,
                                ParameterMode = param.ParameterMode,
                                ParameterPosition = param.ParameterPosition,
                                ParameterValueType = param.ParameterValueType,
                                ParameterDefaultValue = param.ParameterDefaultValue,
                                IsOutResultSet = param.IsOutResultSet
                            });
                        }
                    }
                    result.Add(new DataSetCustomTable
                    {
                        CustomName = item.Name,
                        DataSourceId = item.Datasource,
                        SqlCommand = item.QueryType == QueryType.Text ? SQLDecryption(item.SqlCommand) : item.SqlCommand,
                        ProcedureSchema = item.ProcedureSchema,
                        ProcedureName = item.ProcedureName,
                        QueryType = item.QueryType,
                        ProcedureParameters = new CustomTableProcedureParameterCollection
                        {
                            Parameters = paramList.ToArray()
                        }
                    });
                }
            }
            return result;
        }

        internal static List<DataSetFilter> ToDataModel(this List<FilterExpression> viewModel)
        {
            List<DataSetFilter> result = new List<DataSetFilter>();
            if (viewModel != null && viewModel.Any())
            {
                foreach (FilterExpression item in viewModel)
                {
                    result.Add(new DataSetFilter
                    {
                        Operator = item.Operator,
                        FilterValueDataType = item.ValueType,
                        FilterValue = ConvertToFilterDataValue(item.Operator, item.ValueType, item.Value, item.TargetType),
                        FilterExpression = item.Expression,
                        Table = item.Table,
                        Column = item.Column,
                        FilterType = (GrapeCity.Enterprise.Data.Abstraction.FilterType)Enum.Parse(typeof(GrapeCity.Enterprise.Data.Abstraction.FilterType), item.Type),
                        Multivalue = item.Multivalue
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Only the Date/DateTime and Guid targets do any work, and only when the value is a
        /// string. A failed parse returns the original object instead of throwing, so a Date target
        /// with "abc" stays the string "abc". Numbers, booleans, strings and unknown target names
        /// are returned untouched.
        /// </summary>
        private static object TryConvertToTarget(object sourceObj, string targetType)
        {
            switch (targetType)
            {
                case "Date":
                case "DateTime":
                    if (sourceObj is string times)
                    {
                        // DateTime.TryParse without a format provider uses the current culture, so
                        // the accepted text depends on the server's culture settings.
                        return DateTime.TryParse(times, out DateTime result) ? result : sourceObj;
                    }
                    else
                    {
                        return sourceObj;
                    }
                case "Guid":
                    if (sourceObj is string guidStr)
                    {
                        return Guid.TryParse(guidStr, out Guid result) ? result : sourceObj;
                    }
                    else
                    {
                        return sourceObj;
                    }
                case "Number":
                case "Integer":
                case "Float":
                case "String":
                case "Boolean":
                default:
                    return sourceObj;
            }
        }
        /// <summary>
        /// A string that starts with "DP" is passed to DataProtector.TextDecode. Any other string
        /// comes back unchanged. The argument must be non-null, because StartsWith is called on it.
        /// </summary>
        private static string SQLDecryption(string encryptedSql) => !encryptedSql.StartsWith("DP")
            ? encryptedSql
            : Grapecity.Enterprise.Server.Utils.DataProtector.TextDecode(encryptedSql);
        /// <summary>
        /// Packs the raw value list into First and Second. A single value becomes a scalar in
        /// First, a two-element between becomes First and Second, and everything else becomes a
        /// list in First. ConvertToFilterViewValue reverses this shape.
        /// </summary>
        private static FilterValue ConvertToFilterDataValue(string filterOperator, string valueType, List<object> value, string targetType)
        {
            // The operator is lower-cased, so "IN", "NotIn" and "BETWEEN" match the same way as
            // their lower-case forms.
            var sign = filterOperator?.ToLower();
            var result = new FilterValue();
            result.TargetType = targetType;
            var convert = valueType == "Constant";
            // A single constant for in or notin skips this branch and stays a list. For example,
            // operator "IN" with ValueType Constant and ["a"] ends in the last branch with First =
            // ["a"]. A single non-constant value for in still becomes a scalar.
            if (value?.Count == 1 && !((sign == "in" || sign == "notin") && convert))
            {
                if (convert)
                {
                    result.First = TryConvertToTarget(value[0], targetType);
                }
                else
                {
                    result.First = value[0];
                }
            }
            else if (sign == "between" && value?.Count == 2)
            {
                if (convert)
                {
                    result.First = TryConvertToTarget(value[0], targetType);
                    result.Second = TryConvertToTarget(value[1], targetType);
                }
                else
                {
                    result.First = value[0];
                    result.Second = value[1];
                }
            }
            else
            {
                // Also covers empty lists and a null value. With null, First stays null. With an
                // empty list, First is an empty list.
                if (convert)
                {
                    // ToList over the projection produces a List<object>, which
                    // ConvertToFilterViewValue recognises as a list on the way back.
                    result.First = value?.Select(s => TryConvertToTarget(s, targetType)).ToList();
                }
                else
                {
                    result.First = value;
                }
            }
            return result;
        }

        internal static List<DataSetField> ToDataModel(this List<FieldViewModel> viewModel)
        {
            List<DataSetField> result = new List<DataSetField>();
            if (viewModel != null && viewModel.Any())
            {
                foreach (FieldViewModel item in viewModel)
                {
                    result.Add(new DataSetField
                    {
                        DataField = item.Column,
                        Name = string.IsNullOrEmpty(item.Alias) ? item.Column : item.Alias,
                        TableName = item.Table,
                        TypeName = item.DataType,
                        Description = item.Description,
                        FieldType = item.FieldType,
                        DataVizAIHint = Enum.TryParse<DataVizAIHint>(item.DataVizAIHint, out var hint) ? hint : DataVizAIHint.None,
                        Aggregation = item.Aggregation,
                        Format = item.Format,
                        RawType=item.RawType, 
                        MSDescription= item.MSDescription,
                        IsContainTimeZone= item.IsContainTimeZone
                    });
                }
            }
            return result;
        }

        #endregion

        #region ====DataModel To ViewModel =====

        /// <summary>
        /// 转换 对应的数据模型到视图模型
        /// </summary>
        /// <param name="dataModel">物理数据模型</param>
        /// <returns>视图模型</returns>
        public static DatasetViewModel ToViewMoel(this DataSetDocument dataModel)
        {
            // FilterConditions is built from the document's flat Filters list when that list is
            // non-empty, and from the filter tree otherwise, through the two-argument ToViewModel
            // below.
            DatasetViewModel viewModel = new DatasetViewModel
            {
                Name = dataModel.Name,
                Query = dataModel.Query.ToViewModel(),
                Fields = dataModel.Fields.ToViewModel(),
                GroupFields = dataModel.GroupFields.ToViewModel(),
                CustomSqlTables = dataModel.CustomSqlTables.ToViewModel(),
                FilterConditions = dataModel.FilterConditions.ToViewModel(dataModel.Filters),
                Indexed = dataModel.Indexed,
                IncrementalUpdateSetting = dataModel.IncrementalUpdateSettings?.ToViewModel()
            };
            return viewModel;
        }

        internal static IncrementalUpdateFilterViewModel ToViewModel(this IncrementalUpdateSettings dataModel)
        {
            // Needs at least one filter and one order entry, otherwise it throws
            // InvalidOperationException. Only Filters[0] is read. Alias gets the filter Name,
            // which the forward conversion set straight from Alias, so an empty alias round-trips
            // as empty.
            if (dataModel.Filters != null && dataModel.Filters.Any() && dataModel.OrderList != null && dataModel.OrderList.Any())
            {
                return new IncrementalUpdateFilterViewModel()
                {
                    Table = dataModel.Filters[0].Table,
                    Field = dataModel.Filters[0].Field,
                    Alias = dataModel.Filters[0].Name
                };
            }
            throw new InvalidOperationException("Invalid IncrementalUpdateSettings data model.");
        }

        internal static QueryViewModel ToViewModel(this DataSetQuery dataModel)
        {
            // ToString on a defined CommandType gives its member name, which the forward
            // Enum.Parse accepts again. DataSources must be non-null here.
            QueryViewModel result = new QueryViewModel
            {
                CommandType = dataModel.CommandType.ToString(),
                CommandModel = dataModel.CommandModel.ToViewModel(),
                CommandText = dataModel.CommandText,
                DataSources = (dataModel.DataSources.Select(d => new DataSourceViewModel
                {
                    Id = d.Id,
                    Name = d.Name
                })).ToList(),
                Parameters = dataModel.QueryParameters.ToViewModel()
            };
            return result;
        }

        internal static List<CustomSqlTableViewModel> ToViewModel(this List<DataSetCustomTable> dataModel)
        {
            List<CustomSqlTableViewModel> result = new List<CustomSqlTableViewModel>();
            if (dataModel != null && dataModel.Any())
            {
                foreach (DataSetCustomTable item in dataModel)
                {
                    var paramList = new List<CustomTableProcedureParameterViewModel>();
                    // When ProcedureParameters is set, its Parameters array must be non-null,
                    // because Any() is called on it directly.
                    if (item.ProcedureParameters != null && item.ProcedureParameters.Parameters.Any())
                    {
                        foreach (var param in item.ProcedureParameters.Parameters)
                        {
                            paramList.Add(new CustomTableProcedureParameterViewModel()
                            {
                                ParameterName = param.ParameterName,
                                ParameterType = param.ParameterType,
                                ParameterMode = param.ParameterMode,
                                ParameterPosition = param.ParameterPosition,
                                ParameterValueType = param.ParameterValueType,
                                ParameterDefaultValue = param.ParameterDefaultValue,
                                IsOutResultSet = param.IsOutResultSet
                            });
                        }
                    }
                    // ProcedureParameters on the view is always a list, possibly empty. SqlCommand
                    // is copied exactly as stored.
                    result.Add(new CustomSqlTableViewModel
                    {
                        Datasource = item.DataSourceId,
                        Name = item.CustomName,
                        SqlCommand = item.SqlCommand,
                        ProcedureSchema = item.ProcedureSchema,
                        ProcedureName = item.ProcedureName,
                        QueryType = item.QueryType,
                        ProcedureParameters = paramList
                    });
                }
            }

            return result;
        }


        internal static List<QueryParameterViewModel> ToViewModel(this List<DataSetQueryParameter> dataModel)
        {
            List<QueryParameterViewModel> result = new List<QueryParameterViewModel>();
            if (dataModel != null && dataModel.Any())
            {
                foreach (DataSetQueryParameter item in dataModel)
                {
                    result.Add(new QueryParameterViewModel
                    {
                        Name = item.Name,
                        ParameterType = item.ParameterType,
                        ParameterValue = item.ParameterValue,
                        ParameterDefaultValue = item.ParameterDefaultValue,
                        DataType = item.DataType,
                        Multivalue = item.IsMultivalue,
                    });
                }
            }
            return result;
        }

        internal static List<FieldViewModel> ToViewModel(this List<DataSetField> dataModel)
        {
            List<FieldViewModel> result = new List<FieldViewModel>();
            if (dataModel != null && dataModel.Any())
            {
                foreach (DataSetField item in dataModel)
                {
                    result.Add(new FieldViewModel
                    {
                        Column = item.DataField,
                        Alias = item.Name != item.DataField ? item.Name : "",
                        Table = item.TableName,
                        Description = item.Description,
                        Aggregation = item.Aggregation,
                        FieldType = item.FieldType,
                        DataVizAIHint = item.DataVizAIHint.ToString(),
                        DataType = item.TypeName,
                        Format = item.Format ?? "",
                        RawType = (string.IsNullOrEmpty(item.RawType) && (item.FieldType == "Sqlexpression" || item.FieldType == "GroupBySqlexpression" || item.FieldType == "AggregationSqlExpression")) ? item.TypeName : item.RawType,
                        MSDescription = item.MSDescription,
                        IsContainTimeZone= item.IsContainTimeZone
                    });
                }
            }
            return result;
        }

        internal static List<FilterExpression> ToViewModel(this List<DataSetFilter> dataModel)
        {
            List<FilterExpression> result = new List<FilterExpression>();
            // dataModel must be non-null, because it is enumerated directly. TargetType is null
            // when FilterValue is null.
            foreach (DataSetFilter item in dataModel)
            {
                result.Add(new FilterExpression
                {
                    Table = item.Table,
                    Column = item.Column,
                    Type = item.FilterType.ToString(),
                    Operator = item.Operator,
                    ValueType = item.FilterValueDataType,
                    Value = ConvertToFilterViewValue(item.FilterValue),
                    TargetType = item.FilterValue?.TargetType,
                    Expression = item.FilterExpression,
                    Multivalue = item.Multivalue
                });

            }
            return result;
        }
        /// <summary>
        /// Inverse of ConvertToFilterDataValue. A List&lt;object&gt; in First is returned as that
        /// same list instance. A scalar First with a non-null Second gives two elements, and a lone
        /// scalar gives one. A null FilterValue or null First gives an empty list.
        /// </summary>
        private static List<object> ConvertToFilterViewValue(FilterValue value)
        {
            var values = new List<object>();
            if (value != null)
            {
                var first = value.First;
                var second = value.Second;
                if (first != null)
                {
                    // Only a List<object> is recognised as a list. Any other collection type in
                    // First is added as a single element.
                    if (first is List<object> list)
                    {
                        values = first as List<object>;
                    }
                    else
                    {
                        if (second != null)
                        {
                            values.Add(first);
                            values.Add(second);
                        }
                        else
                        {
                            values.Add(first);
                        }
                    }

                }
            }
            return values;
        }

        /// <summary>
        /// Makes a deep copy through a Json.NET serialize and deserialize round trip, and returns
        /// default(T) for null. Only what Json.NET serializes survives. The copy is built as the
        /// declared T, so a derived runtime type of source is not kept with these settings.
        /// </summary>
        public static T Clone<T>(T source)
        {
            if (source == null)
            {
                return default(T);
            }

            // ObjectCreationHandling.Replace 删除目标对象内容，重新创建和赋值
            var settings = new Newtonsoft.Json.JsonSerializerSettings()
            {
                ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace
            };

            // 如果obj类型不可序列化，将会在序列化时异常
            return Newtonsoft.Json.JsonConvert
              .DeserializeObject<T>(Newtonsoft.Json.JsonConvert.SerializeObject(source), settings);
        
        }

        internal static DataSetFilterTree ToDataModel(this FilterCondition viewModel)
        {
            // Hands the whole tree to the recursive Trans overload.
            return Trans(viewModel);
        }
        internal static FilterCondition ToViewModel(this DataSetFilterTree dataModel, List<DataSetFilter> oldFilters)
        {
            // When the document carries a non-empty flat filter list, the view is built from that
            // list, and dataModel is never read, so it may be null. Otherwise the tree is
            // converted recursively.
            if (oldFilters != null && oldFilters.Count > 0)
            {
                var filters = ToViewModel(oldFilters);

                var fc = new FilterCondition
                {
                    ConditionType = ConditionType.AndGroup
                };
                // Each flat filter becomes one Rule under a single AndGroup root. The rules copy
                // Type, Table, Column, Expression, Operator, Value and ValueType, so TargetType
                // and Multivalue keep their defaults.
                fc.ConditionItems.AddRange(filters.Select((FilterExpression f) =>
                  {
                      return new FilterCondition
                      {
                          ConditionType = ConditionType.Rule,
                          Type = f.Type,
                          Table = f.Table,
                          Column = f.Column,
                          Expression = f.Expression,
                          Operator = f.Operator,
                          Value = f.Value,
                          ValueType = f.ValueType
                      };
                  }));
                return fc;
            }
            else
            {
                return Trans(dataModel);
            }
        }

        internal static DataSetFilterTree Trans(FilterCondition filterCondition)
        {
            // Rule nodes become leaves that hold the filter fields. Every other ConditionType is
            // treated as a group, and its children are converted recursively in the same order.
            if (filterCondition.ConditionType == ConditionType.Rule)
            {
                var tree = new DataSetFilterTree
                {
                    ConditionType = filterCondition.ConditionType
                };
                DataSetFilter filter = tree;
                filter.Operator = filterCondition.Operator;
                filter.FilterValueDataType = filterCondition.ValueType;
                // Leaf values go through the same ConvertToFilterDataValue as flat filters, so
                // constants are parsed according to TargetType.
                filter.FilterValue = ConvertToFilterDataValue(filterCondition.Operator, filterCondition.ValueType, filterCondition.Value, filterCondition.TargetType);
                filter.FilterExpression = filterCondition.Expression;
                filter.Table = filterCondition.Table;
                filter.Column = filterCondition.Column;
                // Type must be the exact name of a FilterType member, or Enum.Parse throws.
                filter.FilterType = (GrapeCity.Enterprise.Data.Abstraction.FilterType)Enum.Parse(typeof(GrapeCity.Enterprise.Data.Abstraction.FilterType), filterCondition.Type);
                return tree;
            }
            else
            {
                // A group needs a non-null ConditionItems list. An empty group produces a node
                // with an empty list.
                return new DataSetFilterTree
                {
                    ConditionType = filterCondition.ConditionType,
                    ConditionItems = (filterCondition.ConditionItems.Select(p => Trans(p))).ToList()
                };
            }
        }

        internal static FilterCondition Trans(DataSetFilterTree dataSetFilterTree)
        {
            // Mirrors the forward Trans: leaves copy the filter fields back, and their values are
            // flattened by ConvertToFilterViewValue.
            if (dataSetFilterTree.ConditionType == ConditionType.Rule)
            {
                DataSetFilter filter = dataSetFilterTree;
                // TargetType is not copied back into the view on this path.
                return new FilterCondition
                {
                    ConditionType = dataSetFilterTree.ConditionType,
                    Table = filter.Table,
                    Column = filter.Column,
                    Type = filter.FilterType.ToString(),
                    Operator = filter.Operator,
                    ValueType = filter.FilterValueDataType,
                    Value = ConvertToFilterViewValue(filter.FilterValue),
                    Expression = filter.FilterExpression
                };
            }
            else
            {
                // Groups keep their ConditionType and convert their children recursively in the
                // same order.
                return new FilterCondition
                {
                    ConditionType = dataSetFilterTree.ConditionType,
                    ConditionItems = (dataSetFilterTree.ConditionItems.Select(p => Trans(p))).ToList()
                };
            }
        }
        #endregion
    }
}
