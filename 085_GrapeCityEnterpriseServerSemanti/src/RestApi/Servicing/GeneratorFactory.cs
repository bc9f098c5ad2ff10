/*
 * Builds data source view generators and semantic model generators for relational sources, each
 * preloaded with a fixed set of tools chosen by the request. Every public path first resolves a
 * provider through a type check that accepts only the relational data source or data source view
 * types. It then asks that provider for a bare generator and fills the generator's Tools
 * collection. Data source view generators get a command timeout and one of three tool sets: table
 * statistics only, the full set including relation finding, or a regeneration set narrowed to the
 * tables named by the given units. Semantic model generators get tools by scope, all drawn from
 * one entity-scope list.
 */
using GrapeCity.Enterprise.Server.Semantic.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

using GrapeCity.Enterprise.Server.Semantic.Core.Servicing;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.RelationalProvider;
using GrapeCity.DataModel.RelationalProvider.Data;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.RelationalProvider.Generation;
using GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools;
using GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "GeneratorFactory.cs")]
    internal class GeneratorFactory : IGeneratorFactory
    {
        /// <summary>
        /// Only RelationalDataSource passes; any other subtype throws NotSupportedException, and a
        /// new provider is created on each call rather than reused.
        /// </summary>
        static IDataSourceViewProvider ResolveProvider(DataSource dataSource)
        {
            if (dataSource == null)
                throw new ArgumentNullException(nameof(dataSource));

            if (!(dataSource is RelationalDataSource))
            {
                throw new NotSupportedException(
                    $"The specified data source of type {dataSource.GetType()} is not supported.");
            }

            return new RelationalDataSourceViewProvider();
        }

        /// <summary>
        /// Shared start of every data source view factory method: the provider builds the generator
        /// from the data source's own Provider value, and the timeout is copied on as given,
        /// including null.
        /// </summary>
        private static IDataSourceViewGenerator CreateGenerator(DataSource dataSource, int? timeout)
        {
            var provider = ResolveProvider(dataSource);
            var generator = provider.CreateDataSourceViewGenerator(dataSource.Provider);
            generator.CommandTimeout = timeout;
            return generator;
        }

        /// <summary>
        /// Estimation gets a lighter tool set than full generation: table statistics only, with no
        /// relation finding or column statistics.
        /// </summary>
        public static IDataSourceViewGenerator CreateDataSourceViewEstimationGenerator(DataSource dataSource, int? timeout)
        {
            var generator = CreateGenerator(dataSource, timeout);
            foreach (var tool in GetDsvEstimationTools())
            {
                generator.Tools.Add(tool);
            }
            return generator;
        }

        /// <summary>
        /// Full generation: tools are added in the listed order, with relation finding first and
        /// then the table and column statistics tools.
        /// </summary>
        public IDataSourceViewGenerator CreateDataSourceViewGenerator(DataSource dataSource, int? timeout)
        {
            var generator = CreateGenerator(dataSource, timeout);
            foreach (var tool in GetDsvGenerationTools())
            {
                generator.Tools.Add(tool);
            }
            return generator;
        }

        /// <summary>
        /// Regeneration for a known set of units; units is checked before anything else, so a null
        /// list fails before any provider is resolved.
        /// </summary>
        public IDataSourceViewGenerator CreateDataSourceViewGenerator(DataSource dataSource, int? timeout, IEnumerable<IDataSourceViewUnitDescription> units)
        {
            if (units == null)
                throw new ArgumentNullException(nameof(units));

            var generator = CreateGenerator(dataSource, timeout);

            // Table names are gathered once and then added to each statistics tool; tools that are
            // not StatisticsProvider instances are still added, only without a table list.
            var tableNames = StripTableNames(units);
            foreach (var tool in GetDsvRegenerationTools())
            {
                var generatorTool = tool as StatisticsProvider;
                if (generatorTool != null)
                {
                    tableNames.ForEach(x => generatorTool.Tables.Add(x));
                }

                generator.Tools.Add(tool);
            }

            return generator;
        }

        private static IEnumerable<IDataSourceViewGeneratorTool> GetDsvEstimationTools()
        {
            return new IDataSourceViewGeneratorTool[]
            {
                new TableStatisticsProvider(),
            };
        }

        private static IEnumerable<IDataSourceViewGeneratorTool> GetDsvGenerationTools()
        {
            return new IDataSourceViewGeneratorTool[]
            {
                new RelationFinder(true),
                new TableStatisticsProvider(),
                new ColumnUniquenessStatisticsProvider(),
                new ColumnWidthStatisticsProvider(),
                new ColumnScaleStatisticsProvider(),
            };
        }

        /// <summary>
        /// Same as the generation set minus RelationFinder, so regeneration refreshes statistics
        /// but leaves out relation finding.
        /// </summary>
        private static IEnumerable<IDataSourceViewGeneratorTool> GetDsvRegenerationTools()
        {
            return new IDataSourceViewGeneratorTool[]
            {
                new TableStatisticsProvider(),
                new ColumnUniquenessStatisticsProvider(),
                new ColumnWidthStatisticsProvider(),
                new ColumnScaleStatisticsProvider(),
            };
        }

        /// <summary>
        /// Reduces mixed unit descriptions to the tables they touch. Example: a relation whose
        /// source column lies in Orders and target column in Customers adds both tables, and a
        /// later column unit on Orders adds nothing new if DbTableName compares equal. Units of any
        /// other type are skipped, so empty or unmatched input yields an empty set.
        /// </summary>
        private static IEnumerable<DbTableName> StripTableNames(IEnumerable<IDataSourceViewUnitDescription> units)
        {
            var dbTableNames = new HashSet<DbTableName>();

            foreach (var unit in units)
            {
                if (unit is TableDescription)
                {
                    // Table units use the single-argument DbTableName constructor built from
                    // TableName, while the other branches pass schema and table separately.
                    dbTableNames.Add(new DbTableName(((TableDescription)unit).TableName));
                }
                else if (unit is RelationDescription)
                {
                    Func<Column, DbTableName> selector = x => new DbTableName(x.Table.DbSchemaName, x.Table.DbTableName);
                    var relation = ((RelationDescription)unit);
                    relation.SourceColumns.ForEach(x => dbTableNames.Add(selector(x)));
                    relation.TargetColumns.ForEach(x => dbTableNames.Add(selector(x)));
                }
                else if (unit is ColumnDescription)
                {
                    var column = ((ColumnDescription)unit);
                    dbTableNames.Add(new DbTableName(column.Table.DbSchemaName, column.Table.DbTableName));
                }
                else if (unit is ProcedureDescription)
                {
                    var procedure = ((ProcedureDescription)unit);
                    dbTableNames.Add(new DbTableName(procedure.SchemaName, procedure.TableName));
                }
            }

            return dbTableNames;
        }

        /// <summary>
        /// The resolved provider is returned directly as the binding factory. Only the first data
        /// source of the view is considered; a view with no data sources gives null, which
        /// ResolveProvider rejects with ArgumentNullException.
        /// </summary>
        public IBindingFactory CreateBindingFactory(DataSourceView dsv)
        {
            if (dsv == null)
                throw new ArgumentNullException(nameof(dsv));

            var dataSource = dsv.DataSources.FirstOrDefault();
            return ResolveProvider(dataSource);
        }

        /// <summary>
        /// Semantic counterpart of the data source check: only RelationalDataSourceView is
        /// accepted, and the provider's generator is returned with whatever tools it starts with.
        /// </summary>
        private static ISemanticModelGenerator CreateGenerator(DataSourceView dataSourceView)
        {
            if (dataSourceView == null)
                throw new ArgumentNullException(nameof(dataSourceView));

            IDataSourceViewProvider provider;
            if (dataSourceView is RelationalDataSourceView)
            {
                provider = new RelationalDataSourceViewProvider();
            }
            else
            {
                throw new NotSupportedException(
                    $"The specified data source view of type {dataSourceView.GetType()} is not supported.");
            }

            return provider.CreateSemanticModelGenerator();
        }

        /// <summary>
        /// Unlike CreateSemanticModelGenerator, this does not clear Tools first, so the two
        /// regeneration tools are appended after any tools the provider already added.
        /// </summary>
        public ISemanticModelGenerator CreateSemanticModelRegenerator(DataSourceView dataSourceView)
        {
            var generator = CreateGenerator(dataSourceView);
            foreach (var tool in GetSemanticRegenerationTools())
            {
                generator.Tools.Add(tool);
            }
            return generator;
        }

        public IDbConnectionFactory CreateDbConnectionFactory()
        {
            return new DbConnectionFactory();
        }

        public ISemanticModelGenerator CreateSemanticModelGenerator(DataSourceView dataSourceView, GeneratorScope scope)
        {
            var generator = CreateGenerator(dataSourceView);
            var generatorTools = new List<ISemanticModelGeneratorTool>();
            switch (scope)
            {
                case GeneratorScope.Attribute:
                    generatorTools.AddRange(AttributeScopeTools);
                    break;
                case GeneratorScope.Role:
                    generatorTools.AddRange(RoleScopeTools);
                    break;
                case GeneratorScope.Entity:
                    generatorTools.AddRange(EntityScopeTools);
                    break;
                default:
                    // Any scope value outside the three handled ones throws here, after the base
                    // generator is created but before its tools change.
                    throw new ArgumentOutOfRangeException(nameof(scope));
            }

            // Clearing leaves the generator holding only the scope's tools, with none of the
            // provider's defaults.
            generator.Tools.Clear();
            foreach (var tool in generatorTools)
            {
                generator.Tools.Add(tool);
            }

            return generator;
        }

        private static IEnumerable<ISemanticModelGeneratorTool> GetSemanticRegenerationTools()
        {
            return new ISemanticModelGeneratorTool[]
            {
                new VariationGenerator(),
                new AttributeNameProvider(),
            };
        }

        /// <summary>
        /// Filters a freshly built entity-scope list by type and keeps its order; the Cast gives
        /// the sequence the interface element type that AddRange expects.
        /// </summary>
        private static IEnumerable<ISemanticModelGeneratorTool> AttributeScopeTools
        {
            get { return EntityScopeTools.OfType<AttributeTool>().Cast<ISemanticModelGeneratorTool>(); }
        }

        /// <summary>
        /// Same filtering as AttributeScopeTools, keeping only RoleTool instances.
        /// </summary>
        private static IEnumerable<ISemanticModelGeneratorTool> RoleScopeTools
        {
            get { return EntityScopeTools.OfType<RoleTool>().Cast<ISemanticModelGeneratorTool>(); }
        }

        /// <summary>
        /// Rebuilt on every access, so each generator and each scope filter gets its own tool
        /// instances. The array order is the order in which tools are added to the generator.
        /// </summary>
        private static IEnumerable<ISemanticModelGeneratorTool> EntityScopeTools
        {
            get
            {
                return new ISemanticModelGeneratorTool[]
                {
                    new EntityStatisticsAnalyzer(),
                    new AttributeGenerator(),
                    new HiddenAttributeGenerator(),
                    new AttributeUniquenessAnalyzer(),
                    new VariationGenerator(),
                    new ExtendedFormatProvider(),
                    new RoleGenerator(),
                    new EntityAggregateGenerator(),
                    new LookupFinder(),
                    new IdentifyingAttributeBuilder(),
                    new DefaultDetailAttributeBuilder(),
                    new EntityNameProvider(),
                    new RoleNameProvider(),
                    new AttributeNameProvider(),
                };
            }
        }
    }
}
