/*
 * Converts join-query and table-query structures both ways between the view models of this
 * namespace and the classes of GrapeCity.Enterprise.Data.Abstraction. Each ToDataModel has a
 * matching ToViewModel. The TableJoinQuery conversion descends through join relations, their
 * conditions and column identities, and each TableQuery conversion recurses through its nested
 * Tables. The join and condition lists turn null or empty input into an empty list, while the
 * table lists iterate their input directly. Union type and table type are strings on the view side
 * and enums on the data side.
 */
using Grapecity.Enterprise.Server.Dataset;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal static class DataSetQueryModelConverterExtension
    {
        /// <summary>
        /// Converts the first table with the TableViewModel overload and the join relations with
        /// the list overload, which yields an empty list when the relations are null or empty.
        /// </summary>
        public static GrapeCity.Enterprise.Data.Abstraction.TableJoinQuery ToDataModel(this TableJoinQueryViewModel viewModel)
        {
            return new GrapeCity.Enterprise.Data.Abstraction.TableJoinQuery
            {
                FirstTable = ToDataModel(viewModel.FirstTable),
                JoinRelations = ToDataModel(viewModel.JoinRelations)
            };
        }

        /// <summary>
        /// Reverse of the method above; JoinRelations in the result is never null, because the list
        /// overload always returns a list.
        /// </summary>
        public static TableJoinQueryViewModel ToViewModel(this GrapeCity.Enterprise.Data.Abstraction.TableJoinQuery dataModel)
        {
            return new TableJoinQueryViewModel
            {
                FirstTable = ToViewModel(dataModel.FirstTable),
                JoinRelations = ToViewModel(dataModel.JoinRelations)
            };
        }
        /// <summary>
        /// Each relation becomes a JoinQuery whose RightTable is its Table converted by the
        /// TableViewModel overload, and whose JoinType is copied unchanged; null or empty input
        /// gives an empty list, never null.
        /// </summary>
        public static List<GrapeCity.Enterprise.Data.Abstraction.JoinQuery> ToDataModel(this List<JoinRelationViewModel> viewModel)
        {
            var result = new List<GrapeCity.Enterprise.Data.Abstraction.JoinQuery>();
            if (viewModel != null && viewModel.Any())
            {
                foreach (var item in viewModel)
                {
                    result.Add(new GrapeCity.Enterprise.Data.Abstraction.JoinQuery
                    {
                        Conditions = ToDataModel(item.Conditions),
                        JoinType = item.JoinType,
                        RightTable = ToDataModel(item.Table)
                    });
                }
            }
            return result;
        }
        /// <summary>
        /// Mirror of the overload above, mapping RightTable back to Table; null input also gives an
        /// empty list.
        /// </summary>
        public static List<JoinRelationViewModel> ToViewModel(this List<GrapeCity.Enterprise.Data.Abstraction.JoinQuery> dataModel)
        {
            var result = new List<JoinRelationViewModel>();
            if (dataModel != null && dataModel.Any())
            {
                foreach (var item in dataModel)
                {
                    result.Add(new JoinRelationViewModel
                    {
                        Conditions = ToViewModel(item.Conditions),
                        JoinType = item.JoinType,
                        Table = ToViewModel(item.RightTable)
                    });
                }
            }
            return result;
        }
        /// <summary>
        /// Each condition's left and right columns become ColumnIdentity values and Operator is
        /// copied as is; null or empty input gives an empty list.
        /// </summary>
        public static List<GrapeCity.Enterprise.Data.Abstraction.JoinCondition> ToDataModel(this List<JoinConditionViewModel> viewModel)
        {
            var result = new List<GrapeCity.Enterprise.Data.Abstraction.JoinCondition>();
            if (viewModel != null && viewModel.Any())
            {
                foreach (var item in viewModel)
                {
                    result.Add(new GrapeCity.Enterprise.Data.Abstraction.JoinCondition
                    {
                        LeftColumn = ToDataModel(item.LeftColumn),
                        RightColumn = ToDataModel(item.RightColumn),
                        Operator = item.Operator
                    });
                }
            }
            return result;
        }
        /// <summary>
        /// Reverse of the condition mapping, with the same empty-list result for null or empty
        /// input.
        /// </summary>
        public static List<JoinConditionViewModel> ToViewModel(this List<GrapeCity.Enterprise.Data.Abstraction.JoinCondition> viewModel)
        {
            var result = new List<JoinConditionViewModel>();
            if (viewModel != null && viewModel.Any())
            {
                foreach (var item in viewModel)
                {
                    result.Add(new JoinConditionViewModel
                    {
                        LeftColumn = ToViewModel(item.LeftColumn),
                        RightColumn = ToViewModel(item.RightColumn),
                        Operator = item.Operator
                    });
                }
            }
            return result;
        }
        /// <summary>
        /// Only the table name and column name are carried over; these two fields identify a column
        /// on either side of a join.
        /// </summary>
        public static GrapeCity.Enterprise.Data.Abstraction.ColumnIdentity ToDataModel(this JoinColumnViewModel viewModel)
        {
            return new GrapeCity.Enterprise.Data.Abstraction.ColumnIdentity { ColumnName = viewModel.ColumnName, TableName = viewModel.TableName };
        }
        public static JoinColumnViewModel ToViewModel(this GrapeCity.Enterprise.Data.Abstraction.ColumnIdentity dataModel)
        {
            return new JoinColumnViewModel { ColumnName = dataModel.ColumnName, TableName = dataModel.TableName };
        }

        /// <summary>
        /// TableType is read with Enum.Parse without ignoreCase, so the string must match a
        /// TableType member name exactly, or Enum.Parse throws. Nested Tables go through the list
        /// overload, which calls back into this method, so tables are converted at every depth.
        /// </summary>
        public static GrapeCity.Enterprise.Data.Abstraction.TableQuery ToDataModel(this TableViewModel viewModel)
        {
            var dataModel = new GrapeCity.Enterprise.Data.Abstraction.TableQuery
            {
                Id = viewModel.Id,
                TableType = (GrapeCity.Enterprise.Data.Abstraction.TableType)Enum.Parse(typeof(GrapeCity.Enterprise.Data.Abstraction.TableType), viewModel.TableType),
                TableName = viewModel.TableName,
                Sql = viewModel.Sql,
                DataSourceId = viewModel.DataSourceId,
                UnionType = ConvertViewUnionType(viewModel.UnionType),
                UnionMap = viewModel.UnionMap,
                Filters = viewModel.Filters.ToDataModel(),
                SQlExpressions = viewModel.SQlExpressions.ToDataModel(),
                Tables = viewModel.Tables.ToDataModel()
            };
            return dataModel;
        }
        /// <summary>
        /// Matches "unionAll" and "union" exactly and case-sensitively; "none", null and any other
        /// text, for example "UnionAll", all become None.
        /// </summary>
        private static GrapeCity.Enterprise.Data.Abstraction.UnionType ConvertViewUnionType(string unionType)
        {
            switch (unionType)
            {
                case "unionAll":
                    return GrapeCity.Enterprise.Data.Abstraction.UnionType.UnionAll;
                case "union":
                    return GrapeCity.Enterprise.Data.Abstraction.UnionType.Union;
                case "none":
                default:
                    return GrapeCity.Enterprise.Data.Abstraction.UnionType.None;
            }
        }

        /// <summary>
        /// Unlike the join-list overloads this has no null check, so a null list makes the foreach
        /// throw; the order of the input is kept.
        /// </summary>
        public static List<GrapeCity.Enterprise.Data.Abstraction.TableQuery> ToDataModel(this List<TableViewModel> dataModel)
        {
            var viewModel = new List<GrapeCity.Enterprise.Data.Abstraction.TableQuery>();
            foreach (var table in dataModel)
            {
                viewModel.Add(table.ToDataModel());
            }
            return viewModel;
        }
        /// <summary>
        /// TableType becomes its member name through ToString, which is the form the reverse
        /// conversion parses back with Enum.Parse.
        /// </summary>
        public static TableViewModel ToViewModel(this GrapeCity.Enterprise.Data.Abstraction.TableQuery dataModel)
        {
            var viewModel = new TableViewModel
            {
                Id = dataModel.Id,
                TableType = dataModel.TableType.ToString(),
                TableName = dataModel.TableName,
                Sql = dataModel.Sql,
                DataSourceId = dataModel.DataSourceId,
                UnionType = ConvertDataUnionType(dataModel.UnionType),
                UnionMap = dataModel.UnionMap,
                Filters = dataModel.Filters.ToViewModel(),
                SQlExpressions = dataModel.SQlExpressions.ToViewModel(),
                Tables = dataModel.Tables.ToViewModel()
            };

            return viewModel;
        }

        /// <summary>
        /// Produces the same three strings that ConvertViewUnionType accepts, so a round trip keeps
        /// the union type; any value outside the three members becomes "none".
        /// </summary>
        private static string ConvertDataUnionType(GrapeCity.Enterprise.Data.Abstraction.UnionType unionType)
        {
            switch (unionType)
            {
                case GrapeCity.Enterprise.Data.Abstraction.UnionType.None:
                    return "none";
                case GrapeCity.Enterprise.Data.Abstraction.UnionType.UnionAll:
                    return "unionAll";
                case GrapeCity.Enterprise.Data.Abstraction.UnionType.Union:
                    return "union";
                default:
                    return "none";
            }
        }

        /// <summary>
        /// Same shape as the data-side list overload: no null check, input order kept.
        /// </summary>
        public static List<TableViewModel> ToViewModel(this List<GrapeCity.Enterprise.Data.Abstraction.TableQuery> dataModel)
        {
            var viewModel = new List<TableViewModel>();
            foreach (var table in dataModel)
            {
                viewModel.Add(table.ToViewModel());
            }
            return viewModel;
        }
    }
}
