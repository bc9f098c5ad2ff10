using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.SemanticProvider.Compilation;
using GrapeCity.DataModel.SemanticProvider.Extensibility;
using GrapeCity.DataModel.SemanticProvider.Querying;
using Column = GrapeCity.DataModel.RelationalProvider.Definition.Column;
using DbTableName = GrapeCity.DataModel.RelationalProvider.Definition.DbTableName;
using FunctionalTable = GrapeCity.DataModel.RelationalProvider.Definition.FunctionalTable;
using RelationalDataSourceView = GrapeCity.DataModel.RelationalProvider.Definition.RelationalDataSourceView;
using Table = GrapeCity.DataModel.RelationalProvider.Definition.Table;
using ColumnCollection = GrapeCity.DataModel.RelationalProvider.Definition.ColumnCollection;
using TableCollection = GrapeCity.DataModel.RelationalProvider.Definition.TableCollection;
using UniqueConstraint = GrapeCity.DataModel.RelationalProvider.Definition.UniqueConstraint;
using Relation = GrapeCity.DataModel.RelationalProvider.Definition.Relation;
using LogicalRelation = GrapeCity.DataModel.RelationalProvider.Definition.LogicalRelation;
using ISqlCommandBuilder = GrapeCity.DataModel.RelationalProvider.Querying.ISqlCommandBuilder;
using DataRelation = System.Data.DataRelation;
using Expression = GrapeCity.DataModel.SemanticProvider.Querying.Expression;

namespace GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools
{
    /// <summary>
    /// Analyzes scale statistics for numeric columns within a DataSourceView.
    /// </summary>
    public class ColumnScaleStatisticsProvider : ColumnStatisticsProvider
    {
        /// <inheritdoc />
        protected override bool SkipColumn(Column column)
        {
            // Only Single, Double and Decimal columns are measured. Every other type code,
            // including integers, is skipped before the column-name filter in the base class is
            // applied.
            var tc = Type.GetTypeCode(column.Type);
            return tc != TypeCode.Single && tc != TypeCode.Double && tc != TypeCode.Decimal ||
                   base.SkipColumn(column);
        }

        /// <inheritdoc />
        protected override void BuildColumnExpressions(Node root, Column column)
        {
            var binding = BindingFactory.CreateBinding(column);
            var source = new SemanticProvider.Querying.Attribute(column.DbColumnName, false, false, 0, binding);
            root.Expressions.Add(source);
            // Scale expression: take the fractional part (value minus its truncation), render it
            // as text, strip every '0', the '.' and any '-', and take the length. For example 12.345 gives
            // 0.345, then ".345", then "345", which is 3. Because every zero is stripped, inner
            // zeros are dropped as well, so 1.05 gives a length of 1, not 2.
            var length = source.Apply(FunctionDescriptors.Subtract,
                                      source.Apply(FunctionDescriptors.Trunc, 0.AsLiteral()))
                               .Apply(FunctionDescriptors.Text, 40.AsLiteral())
                               .Apply(FunctionDescriptors.Replace, "0".AsLiteral(), "".AsLiteral())
                               .Apply(FunctionDescriptors.Replace, ".".AsLiteral(), "".AsLiteral())
                               .Apply(FunctionDescriptors.Replace, "-".AsLiteral(), "".AsLiteral())
                               .Apply(FunctionDescriptors.Length);
            // The length is cast to float before averaging so the average is not computed as an
            // integer, and the result is then cast to decimal.
            root.Expressions.Add(length.Apply(FunctionDescriptors.Float, FunctionDescriptors.Average)
                                       .Apply(AvgQName(column), FunctionDescriptors.Decimal));
            root.Expressions.Add(length.Apply(MaxQName(column), FunctionDescriptors.Max));
            root.Expressions.Add(length.Apply(MinQName(column), FunctionDescriptors.Min));
            root.Expressions.Add(length.Apply(FunctionDescriptors.StDev).Apply(StDevQName(column),
                                              FunctionDescriptors.Decimal));
        }

        /// <inheritdoc />
        protected override void GatherStatistics(IDataReader reader, Column column)
        {
            // Each ordinal is looked up by the alias that BuildColumnExpressions gave it, so the
            // two methods must use the same QName helpers for the same column.
            var avgOrd = reader.GetOrdinal(AvgQName(column));
            var maxOrd = reader.GetOrdinal(MaxQName(column));
            var minOrd = reader.GetOrdinal(MinQName(column));
            var stdOrd = reader.GetOrdinal(StDevQName(column));

            // A NULL aggregate, such as one over a sampled set with no non-null values, is stored
            // as 0 rather than left out, so every numeric column always receives all four scale
            // properties.
            var minObj = reader.GetValue(minOrd);
            var min = DBNull.Value.Equals(minObj) ? 0 : Convert.ToInt32(minObj);

            var maxObj = reader.GetValue(maxOrd);
            var max = DBNull.Value.Equals(maxObj) ? 0 : Convert.ToInt32(maxObj);

            var avgObj = reader.GetValue(avgOrd);
            var avg = DBNull.Value.Equals(avgObj) ? 0d : Convert.ToDouble(avgObj);

            var stdObj = reader.GetValue(stdOrd);
            var std = DBNull.Value.Equals(stdObj) ? 0d : Convert.ToDouble(stdObj);

            column.StatisticalProperties["MinScale"] = min;
            column.StatisticalProperties["MaxScale"] = max;
            column.StatisticalProperties["AvgScale"] = avg;
            column.StatisticalProperties["StDevScale"] = std;
        }
    }

    /// <summary>
    /// An abstract class for all column based tools.
    /// </summary>
    public abstract class ColumnStatisticsProvider : StatisticsProvider
    {
        #region Types

        /// <summary>
        /// Suffixes are appended to the column's FriendlyName to form the result aliases, so two
        /// columns whose names plus suffix collide would share an alias.
        /// </summary>
        private static class Suffix
        {
            public const string Min = "Min";
            public const string Max = "Max";
            public const string Avg = "Avg";
            public const string StDev = "StDev";
            public const string Count = "Count";
            public const string CountDistinct = "CountDistinct";
        }
        #endregion

        #region Constants

        /// <summary>
        /// Tables with more rows than this, or with no known row count, are sampled down to this
        /// many rows, so all statistics describe the sample and not the full table.
        /// </summary>
        private const int RowLimit = 100000;

        #endregion

        #region Fields

        private readonly IList<string> _columns;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="ColumnStatisticsProvider"/> class.
        /// </summary>
        protected ColumnStatisticsProvider()
        {
            _columns = new List<string>();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the list of column names whose statistics is collected;
        /// or an empty list if statistics for all columns are to be collected.
        /// </summary>
        public IList<string> Columns
        {
            get { return _columns; }
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        protected override ISemanticCommandBuilder CreateBuilder(DataSourceView dataSourceView, Table table)
        {
            var builder = (ISqlCommandBuilder)base.CreateBuilder(dataSourceView, table);
            if (builder != null)
            {
                // When RowCount is present, the table is sampled only if it is above the limit.
                // When it is absent, the size is unknown and the table is always sampled.
                if (table.StatisticalProperties.ContainsKey("RowCount"))
                {
                    if (table.StatisticalProperties.GetValueOrDefault<int>("RowCount") > RowLimit)
                    {
                        builder.ApplyTableSample(RowLimit);
                    }
                }
                else
                    builder.ApplyTableSample(RowLimit);
            }
            return builder;
        }

        /// <inheritdoc />
        protected override QueryTree BuildQuery(Table table)
        {
            var rootNode = new Node(BindingFactory.CreateBinding(table));

            // SkipColumn must give the same answer here and in GatherStatistics. Otherwise the
            // reader would be asked for aliases that were never selected.
            foreach (Column column in table.Columns)
            {
                if (SkipColumn(column))
                    continue;

                BuildColumnExpressions(rootNode, column);
            }
            // If every column is skipped, null is returned. CreateBuilder then returns null and
            // Run skips the table without issuing a query.
            if (rootNode.Expressions.Count == 0)
                return null;

            return new QueryTree(rootNode, null, new SortExpressionCollection(), true, true);
        }

        /// <inheritdoc />
        protected override void GatherStatistics(Table table, IDataReader reader)
        {
            foreach (Column column in table.Columns)
            {
                if (SkipColumn(column))
                    continue;
                GatherStatistics(reader, column);
            }
        }

        /// <summary>
        /// Determines whether to skip statistics calculation for the specified column.
        /// </summary>
        /// <param name="column">The column instance.</param>
        /// <returns><c>true</c> to skip the column; otherwise, <c>false</c>.</returns>
        protected virtual bool SkipColumn(Column column)
        {
            // An empty Columns list means all columns are kept. Matching is on DbColumnName and
            // uses the list's default string comparison.
            return _columns.Count > 0 && !_columns.Contains(column.DbColumnName);
        }

        /// <summary>
        /// Builds the aggregate expressions using the selected graph node.
        /// </summary>
        /// <param name="root">The selected graph node.</param>
        /// <param name="column">The current column.</param>
        protected abstract void BuildColumnExpressions(Node root, Column column);

        /// <summary>
        /// Gathers the statistics for a column.
        /// </summary>
        /// <param name="reader">The <see cref="IDataReader"/> instance.</param>
        /// <param name="column">The input column.</param>
        protected abstract void GatherStatistics(IDataReader reader, Column column);
        private static string QName(Column column, string suffix)
        {
            // The alias uses FriendlyName, while the query binds the column by DbColumnName.
            return column.FriendlyName + suffix;
        }
        /// <summary>
        /// Returns the alias name  for an average result.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>The alias name for an average result.</returns>
        protected static string AvgQName(Column column)
        {
            return QName(column, Suffix.Avg);
        }

        /// <summary>
        /// Gets the alias name for a count aggregation result.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>The alias name for a count aggregation result.</returns>
        protected static string CountQName(Column column)
        {
            return QName(column, Suffix.Count);
        }

        /// <summary>
        /// Gets the alias name for a distinct count aggregation result.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>The alias name for a distinct count aggregation result.</returns>
        protected static string CountDistinctQName(Column column)
        {
            return QName(column, Suffix.CountDistinct);
        }

        /// <summary>
        /// Gets the alias name for a maximum aggregation result.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>The alias name for a maximum aggregation result.</returns>
        protected static string MaxQName(Column column)
        {
            return QName(column, Suffix.Max);
        }

        /// <summary>
        /// Gets the alias name for a minimum aggregation result.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>The alias name for a minimum aggregation result.</returns>
        protected static string MinQName(Column column)
        {
            return QName(column, Suffix.Min);
        }

        /// <summary>
        /// Gets the alias name for a standard deviation aggregation result.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>The alias name for a standard deviation aggregation result.</returns>
        protected static string StDevQName(Column column)
        {
            return QName(column, Suffix.StDev);
        }
        #endregion
    }

    /// <summary>
    /// Analyzes uniqueness statistics for columns within a DataSourceView.
    /// </summary>
    public class ColumnUniquenessStatisticsProvider : ColumnStatisticsProvider
    {
        #region Methods

        /// <inheritdoc />
        protected override bool SkipColumn(Column column)
        {
            return column.IsBlob || base.SkipColumn(column);
        }

        /// <inheritdoc/>
        protected override void BuildColumnExpressions(Node root, Column column)
        {
            var binding = BindingFactory.CreateBinding(column);

            var source = new SemanticProvider.Querying.Attribute(column.DbColumnName, false, false, 0, binding);
            root.Expressions.Add(source);

            // Guid values are converted through Binary16 before counting, so Count and
            // CountDistinct run on a binary form and not on the Guid type.
            Expression expr = column.Type == typeof(Guid) ? 
                                    source.Apply(FunctionDescriptors.Binary16)
                               : source;

            root.Expressions.Add(expr.Apply(CountQName(column), FunctionDescriptors.Count));
            root.Expressions.Add(expr.Apply(CountDistinctQName(column), FunctionDescriptors.CountDistinct));
        }

        /// <inheritdoc />
        protected override void GatherStatistics(IDataReader reader, Column column)
        {
            var countOrd = reader.GetOrdinal(CountQName(column));
            var countDistinctOrd = reader.GetOrdinal(CountDistinctQName(column));

            var countDistinctObj = reader.GetValue(countDistinctOrd);
            // A NULL count is read as 0. Convert.ToUInt64 throws on a negative value.
            var countDistinct = DBNull.Value.Equals(countDistinctObj) ? 0 : Convert.ToUInt64(countDistinctObj);

            var countObj = reader.GetValue(countOrd);
            var count = DBNull.Value.Equals(countObj) ? 0 : Convert.ToUInt64(countObj);

            column.StatisticalProperties["UniqueValueCount"] = countDistinct;
            // UniqueValuePercent is set only when the count is non-zero, which avoids a division
            // by zero. It is integer division that truncates, so 3 distinct values out of 7 give
            // 300 / 7 = 42.
            if (count != 0)
            {
                // Multiplying by 100 first keeps the precision that integer division would
                // otherwise lose. It could overflow only with counts near ulong.MaxValue / 100.
                column.StatisticalProperties["UniqueValuePercent"] = (100 * countDistinct) / count;
            }
        }
        #endregion
    }

    /// <summary>
    /// Automatically detects relationships based on naming conventions.
    /// </summary>
    public class RelationFinder : IDataSourceViewGeneratorTool
    {
        #region Constants

        /// <summary>
        /// Relation names are built as "targetTable-sourceTable". CreateRelation adds a numeric
        /// suffix when the name is already taken.
        /// </summary>
        private const string NamePattern = "{0}-{1}";

        #endregion

        #region Static Fields

        /// <summary>
        /// Contains columns which should be excluded from keys search.
        /// </summary>
        static readonly StringCollection KeysToExclude = new StringCollection();

        /// <summary>
        /// Contains possible key name patterns.
        /// </summary>
        static readonly string[] GuessPatterns = new string[]
                                                     {
                                                         "{0}{1}",
                                                         "{0}_{1}",
                                                         "{0} {1}"
                                                     };

        #endregion

        #region Fields

        private bool _guessKeyNames;

        #endregion

        #region Constructors

        static RelationFinder()
        {
            // Primary keys named exactly "id" or "name", compared in lowercase, are not matched by
            // their bare name, because too many unrelated columns share those names. They can
            // still match through the guessed table-prefixed forms.
            KeysToExclude.AddRange(new string[2]
                                       {
                                           "id",
                                           "name"
                                       });
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelationFinder"/> class.
        /// </summary>
        /// <param name="guessKeyNames">Specifies whether to use naming conventions for the table key
        /// renames, such as id replaced by tablename_id.</param>
        public RelationFinder(bool guessKeyNames)
        {
            _guessKeyNames = guessKeyNames;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether to use naming conventions for the table key renames,
        /// such as id replaced by tablename_id.
        /// </summary>
        public bool GuessKeyNames
        {
            get { return _guessKeyNames; }
            set { _guessKeyNames = value; }
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        public void Run(DataSourceView dataSourceView)
        {
            DiagContext.DataSourceView.TraceVerbose("Started running RelationFinder tool.");

            RelationalDataSourceView dsv = (RelationalDataSourceView)dataSourceView;

            var newRelations = GetNewRelationsColumns(dsv.Tables, _guessKeyNames);

            // Only single-column relations are compared. Candidates already covered by an existing
            // relation are removed in either direction, so no duplicate is created whichever way
            // round the existing relation points.
            foreach (Relation availableRelation in dsv.Relations)
            {
                if (availableRelation.SourceColumns.Count == 1 && availableRelation.DestinationColumns.Count == 1)
                {
                    if (RelationExists(newRelations, availableRelation.SourceColumns[0],
                                       availableRelation.DestinationColumns[0]))
                    {
                        newRelations[availableRelation.SourceColumns[0]].Remove(
                            availableRelation.DestinationColumns[0]);
                    }

                    if (RelationExists(newRelations, availableRelation.DestinationColumns[0],
                                       availableRelation.SourceColumns[0]))
                    {
                        newRelations[availableRelation.DestinationColumns[0]].Remove(
                            availableRelation.SourceColumns[0]);
                    }
                }
            }

            // The existing names are seeded first so that newly generated names never collide with
            // relations already in the view.
            var relationsNames = new HashSet<string>();
            foreach (Relation relation in dsv.Relations)
            {
                relationsNames.Add(relation.Name);
            }

            foreach (var column in newRelations)
            {
                var sourceColumn = column.Key;
                foreach (var targetColumn in column.Value)
                {
                    CreateRelation(dsv, relationsNames, sourceColumn, targetColumn);
                }
            }

            DiagContext.DataSourceView.TraceVerbose("Ended running RelationFinder tool.");
        }

        /// <summary>
        /// The result maps each primary-key column to the columns that match it by lowercase name,
        /// type and size. An A to B pair is added only if neither A to B nor B to A is already
        /// present, so each pair is kept once.
        /// </summary>
        private static Dictionary<Column, HashSet<Column>> GetNewRelationsColumns(TableCollection tables,
                                                                                  bool guessKeyNames)
        {
            var keys = ExtractKeys(tables, guessKeyNames);

            var newRelations = new Dictionary<Column, HashSet<Column>>();
            foreach (Table table in tables)
            {
                foreach (Column currentColumn in table.Columns)
                {
                    List<Column> keyColumns;
                    if (keys.TryGetValue(currentColumn.DbColumnName.ToLower(), out keyColumns))
                    {
                        foreach (Column keyColumn in keyColumns)
                        {
                            // The key column itself is excluded, so a primary key is never related
                            // to itself.
                            if (keyColumn != currentColumn
                                && DataTypesMatch(keyColumn, currentColumn)
                                && !RelationExists(newRelations, keyColumn, currentColumn)
                                && !RelationExists(newRelations, currentColumn, keyColumn))
                            {
                                HashSet<Column> relatedColumns;
                                if (!newRelations.TryGetValue(keyColumn, out relatedColumns))
                                {
                                    relatedColumns = new HashSet<Column>();
                                    newRelations.Add(keyColumn, relatedColumns);
                                }
                                relatedColumns.Add(currentColumn);
                            }
                        }
                    }
                }
            }
            return newRelations;
        }

        private static bool RelationExists(Dictionary<Column, HashSet<Column>> relations, Column col1, Column col2)
        {
            HashSet<Column> related;
            return relations.TryGetValue(col1, out related) && related.Contains(col2);
        }

        /// <summary>
        /// The result maps lowercase candidate names to primary-key columns. Only single-column
        /// primary keys count. Several tables can add the same name, for example when two tables
        /// both have "code" as their key.
        /// </summary>
        private static IDictionary<string, List<Column>> ExtractKeys(IEnumerable tables, bool guessKeyNames)
        {
            var keys = new Dictionary<string, List<Column>>();
            foreach (Table table in tables)
            {
                UniqueConstraint pKey = table.PrimaryKey;
                if (pKey != null && pKey.Columns.Count == 1)
                {
                    Column key = pKey.Columns[0];
                    string keyhName = key.DbColumnName.ToLower();

                    List<string> names = new List<string>();
                    if (!KeysToExclude.Contains(keyhName))
                    {
                        names.Add(keyhName);
                    }

                    // With guessing on, a key "id" in table "Customer" adds "customerid",
                    // "customer_id" and "customer id". These are added even when the bare name is
                    // excluded.
                    if (guessKeyNames)
                    {
                        string keyTableName = table.DbTableName.ToLower();
                        foreach (string pattern in GuessPatterns)
                        {
                            names.Add(string.Format(pattern, keyTableName, keyhName));
                        }
                    }

                    foreach (string name in names)
                    {
                        List<Column> keyColumns;
                        if (!keys.TryGetValue(name, out keyColumns))
                        {
                            keyColumns = new List<Column>();
                            keys.Add(name, keyColumns);
                        }
                        keyColumns.Add(key);
                    }
                }
            }
            return keys;
        }

        private static void CreateRelation(RelationalDataSourceView dsv, HashSet<string> relationsNames,
                                           Column sourceColumn, Column targetColumn)
        {
            string relationNamePrefix = string.Format(RelationFinder.NamePattern, targetColumn.Table.DbTableName,
                                                      sourceColumn.Table.DbTableName);

            string relationname = relationNamePrefix;
            int nameSuffix = 0;
            // Suffixes start at 0, so the names "A-B", "A-B0", "A-B1" and so on are tried in that
            // order.
            while (relationsNames.Contains(relationname))
            {
                relationname = relationNamePrefix + nameSuffix.ToString();
                nameSuffix++;
            }
            // The name is reserved before creation is attempted, so it stays taken even if
            // creating the relation fails.
            relationsNames.Add(relationname);

            try
            {
                // The last argument, false, creates the DataRelation without constraints, so
                // existing data that does not match does not make the call fail. Any exception is
                // logged, and the remaining relations are still processed.
                var relation = new DataRelation(relationname, sourceColumn.DataColumn, targetColumn.DataColumn, false);
                dsv.Relations.Add(new LogicalRelation(dsv, relation) { RelationBuilder = "RelationFinder" });
            }
            catch (Exception ex)
            {
                DiagContext.DataSourceView.TraceError("{0} failed. The relation '{1}' cannot be created. {2}",
                                                      typeof(RelationFinder), relationname, ex);
            }
        }

        private static bool DataTypesMatch(Column column1, Column column2)
        {
            // Two columns match only when both their type and their size are equal.
            return column1.Type == column2.Type && column1.Size == column2.Size;
        }

        #endregion
    }

    /// <summary>
    /// An abstract class for all aggregate statistics based tools.
    /// </summary>
    /// <seealso cref="IDataSourceViewGeneratorTool" />
    public abstract class StatisticsProvider : IDataSourceViewGeneratorTool
    {
        #region Fields

        private readonly IList<DbTableName> _tables;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Database provider factory.
        /// </summary>
        protected internal IDbProviderFactory DbProviderFactory { get; internal set; }

        /// <summary>
        /// Gets the binding factory.
        /// </summary>
        protected internal IBindingFactory BindingFactory { get; internal set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StatisticsProvider"/> class.
        /// </summary>
        protected StatisticsProvider()
        {
            _tables = new List<DbTableName>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the list of table names whose statistics is collected;
        /// or an empty list if statistics for all tables are to be collected.
        /// </summary>
        /// <value>Default is an empty list.</value>
        public IList<DbTableName> Tables
        {
            get { return _tables; }
        }

        /// <summary>
        /// Runs the tool.
        /// </summary>
        /// <param name="dataSourceView">The data source view.</param>
        public void Run(DataSourceView dataSourceView)
        {
            DiagContext.DataSourceView.TraceVerbose("Started running {0} tool.", GetType().Name);
            // Both factories are set internally and must be assigned before Run is called. If
            // either is missing, Run throws before any connection is opened.
            if (BindingFactory is null)
                throw new InvalidOperationException("Binding factory should be provided before run.");
            if (DbProviderFactory is null)
                throw new InvalidOperationException("Database provider factory should be provided before run.");
            RelationalDataSourceView dsv = (RelationalDataSourceView)dataSourceView;
            // Only the first data source is used, and one connection is shared by every table
            // query.
            using (IDbConnection connection = dsv.DataSources[0].CreateConnection())
            {
                connection.Open();
                foreach (Table table in dsv.Tables)
                {
                    // Functional tables are always skipped. A non-empty Tables list limits the run
                    // to the tables whose FullTableName it contains.
                    if (table is FunctionalTable || _tables.Count > 0 && !_tables.Contains(table.FullTableName))
                        continue;

                    // A failure on one table is logged and the loop moves on, so the other tables
                    // are still processed.
                    try
                    {
                        var builder = CreateBuilder(dsv, table);
                        if (builder is null)
                            continue;

                        using (var command = builder.BuildCommand())
                        {
                            command.Connection = connection;
                            // An empty command text means the builder produced no query, so the
                            // table is skipped.
                            if (string.IsNullOrEmpty(command.CommandText))
                                continue;
                            using (var reader = command.ExecuteReader())
                            {
                                // Only the first row is read, because the aggregate query returns
                                // a single row. If there are no rows, no statistics are recorded.
                                if (!reader.Read())
                                    continue;

                                GatherStatistics(table, reader);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // swallow
                        DiagContext.DataSourceView.TraceError("{0} failed. {1}", GetType(), ex);
                    }
                }
            }
            DiagContext.DataSourceView.TraceVerbose("Ended running {0} tool.", GetType().Name);
        }

        /// <summary>
        /// Builds the query.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns>The query tree instance.</returns>
        protected abstract QueryTree BuildQuery(Table table);

        /// <summary>
        /// Gathers the table statistics.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="reader">The input data reader.</param>
        protected abstract void GatherStatistics(Table table, IDataReader reader);

        /// <summary>
        /// Creates a command builder based on the specified data source view and table.
        /// </summary>
        /// <param name="dataSourceView">The data source view.</param>
        /// <param name="table">The table.</param>
        /// <returns>An <see cref="ISemanticCommandBuilder" />, or <c>null</c> to skip the table;</returns>
        protected virtual ISemanticCommandBuilder CreateBuilder(DataSourceView dataSourceView, Table table)
        {
            if (dataSourceView is null)
                throw new ArgumentNullException(nameof(dataSourceView));
            if (table is null)
                throw new ArgumentNullException(nameof(table));
            var query = BuildQuery(table);
            if (query is null)
                return null;
            // The builder is created with a null first argument and is cast to
            // ISemanticCommandBuilder. Derived classes cast it further to ISqlCommandBuilder.
            var builder = (ISemanticCommandBuilder)DbProviderFactory.CreateCommandBuilder(null, dataSourceView);
            builder.Add(query);
            return builder;
        }

        #endregion
    }
}
