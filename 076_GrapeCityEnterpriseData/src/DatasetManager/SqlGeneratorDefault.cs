/*
 * Turns a query description of selected fields, a first table, joins and group fields into SQL
 * text in two stages. A model generator first builds a result-set model, then a text generator
 * renders that model into a string and an out list of parameters. Settings held as properties here
 * are copied onto each stage before it runs, and lookup dictionaries from the model stage are
 * passed to the text stage, so the model must be built first. Subclasses change either stage by
 * overriding the two factory methods.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using static GrapeCity.Enterprise.Data.DataSource.Common.Provider.ProviderInfoDelegates;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// A RMDB generator.
    /// </summary>
    internal class SqlGeneratorDefault
    {
        /// <summary>
        /// SqlGeneratorDefault
        /// </summary>
        /// <param name="loggerFactory">ILoggerFactory</param>
        public SqlGeneratorDefault(ILoggerFactory loggerFactory)
        {
            LoggerFactory = loggerFactory;
            // Logger stays null when no factory is supplied; the factory itself is kept and passed
            // to each generator created later.
            Logger = loggerFactory?.CreateLogger<SqlGeneratorDefault>();
        }

        protected ILoggerFactory LoggerFactory { get; }
        protected ILogger Logger { get; }
        /// <summary>
        /// 当Table匹配到模型上的Parameter，所写的参数{0}而无序号，此时默认是按照Parameter本身的顺序赋值给{0}.
        /// 如果设置此值为true，则按照{}的顺序赋值.
        /// </summary>
        public bool ParameteresMatchByIndex { get; set; } = false;
        public Func<string, string> QuoteFunc { get; set; }
        public Func<string[], string> StrConcatFunc { get; set; }
        public GetQuoteParameter GetQuoteParameter { get; set; }
        public Dictionary<string, IEnumerable<(string dataField, string bizName, string bizType)>> DataSourceInfo { get; set; }
        public bool IgnoreColumnAlias { get; set; }
        public bool IgnoreAggregateFunction { get; set; }
        public bool KeepNullKeywordAliasWhenIgnoreColumnAlias { get; set; }
        public DataSetDocument ViewModel { get; set; }
        /// <summary>
        /// A new generator is created on every BuildResultSet call, so settings are copied onto it
        /// each time.
        /// </summary>
        protected virtual ModelGeneratorDefault GetModelGenerator()
        {
            return new ModelGeneratorDefault(LoggerFactory);
        }

        protected virtual TextGeneratorDefault GetTextGenerator()
        {
            return new TextGeneratorDefault(LoggerFactory);
        }
        /// <summary>
        /// Builds the SQL string for the given fields, tables, joins and groups.
        /// </summary>
        public string BuildResultSet(
                IEnumerable<DataSetField> selectedFields,
                TableQuery firstTable,
                List<JoinQuery> joinRelations,
                List<DataSetField> groupFields,
                out List<DataSetQueryValue> sqlParameters)
        {
            var modelGenerator = GetModelGenerator();
            modelGenerator.IgnoreColumnAlias = this.IgnoreColumnAlias;
            modelGenerator.KeepNullKeywordAliasWhenIgnoreColumnAlias = this.KeepNullKeywordAliasWhenIgnoreColumnAlias;
            modelGenerator.IgnoreAggregateFunction = this.IgnoreAggregateFunction;
            modelGenerator.DataSourceInfo = this.DataSourceInfo;
            modelGenerator.ViewModel = this.ViewModel;

            // A null field list is replaced with an empty list, while table, joins and groups are
            // passed through unchanged.
            var resultSet = modelGenerator.BuildResultSet(selectedFields?.ToList() ?? new List<DataSetField>(), firstTable, joinRelations, groupFields);

            var textGenerator = GetTextGenerator();
            textGenerator.QuoteFunc = this.QuoteFunc;
            textGenerator.StrConcatFunc = this.StrConcatFunc;
            textGenerator.GetQuoteParameter = this.GetQuoteParameter;
            textGenerator.ParameteresMatchByIndex = this.ParameteresMatchByIndex;
            // These dictionaries are read from the model generator only after its BuildResultSet
            // call has run, so the text stage receives whatever state that build left in them.
            textGenerator.ImplictReferenceColumnsAliasDict = modelGenerator.ImplictReferenceColumnsAliasDict;
            textGenerator.TableFullNameInfoDict = modelGenerator.TableFullNameInfoDict;
            textGenerator.ColumnOfTablesRegexDict = modelGenerator.ColumnOfTablesRegexDict;
            textGenerator.ViewModel = this.ViewModel;
            // The parameter list comes only from the text generator.
            return textGenerator.Generate(resultSet, out sqlParameters);
        }
    }
}
