using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools;

namespace GrapeCity.DataModel.RelationalProvider
{
    /// <summary>
    /// Represents a facility which provides a sets of methods for operations with semantic models.
    /// </summary>
    public static class SemanticModelManager
    {
        /// <summary>
        /// Built without an injected generator, so each call to CreateSemanticModelGenerator
        /// returns a new generator.
        /// </summary>
        private static readonly IDataSourceViewProvider Factory = new RelationalDataSourceViewProvider();

        /// <summary>
        /// A new array of new tool instances is built on each access, so a caller's action that
        /// changes the tools collection only affects that one generation.
        /// </summary>
        private static IEnumerable<ISemanticModelGeneratorTool> GenerationTools
        {
            get
            {
                // The order matters as tools are added in sequence: the statistics and analysis
                // tools come first, and the name providers come last, after entities, roles and
                // attributes exist.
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
                    new AttributeNameProvider() 
                };
            }
        }

        private static IEnumerable<ISemanticModelGeneratorTool> RegenerationTools
        {
            get
            {
                // Regeneration runs a much smaller set of tools than generation: only variations
                // and attribute names.
                return new ISemanticModelGeneratorTool[]
                {
                    new VariationGenerator(),
                    new AttributeNameProvider()
                };
            }
        }

        #region Generating or Regenerating ISemanticModel

        /// <summary>
        /// Generates a semantic model basing on a data source view with a specified provider.
        /// </summary>
        /// <param name="dataSourceView">An instance of the <see cref="DataSourceView"/> class, which represents a data source view from which the semantic model is created.</param>
        /// <returns>An instance of the <see cref="SemanticModel"/> class, which represents the generated semantic model.</returns>
        /// <seealso cref="SemanticModel">SemanticModel Class</seealso>
        /// <seealso cref="DataSourceView">DataSourceView Class</seealso>
        public static SemanticModel Generate(DataSourceView dataSourceView)
        {
            // Null units are passed to the generator, which is expected to treat them as the whole
            // view.
            return Generate(dataSourceView, null, null);
        }

        /// <summary>
        /// Generates a semantic model basing on a data source view with a specified provider.
        /// </summary>
        /// <param name="dataSourceView">An instance of the <see cref="DataSourceView"/> class, which represents a data source view from which the semantic model is created.</param>
        /// <param name="units">Tables and Columns of the data source view, that should be generated.</param>
        /// <returns>An instance of the <see cref="SemanticModel"/> class, which represents the generated semantic model.</returns>
        /// <seealso cref="SemanticModel">SemanticModel Class</seealso>
        /// <seealso cref="DataSourceView">DataSourceView Class</seealso>
        public static SemanticModel Generate(DataSourceView dataSourceView, params object[] units)
        {
            return Generate(dataSourceView, null, units);
        }

        /// <summary>
        /// Generates a semantic model basing on a data source view with a specified provider.
        /// </summary>
        /// <param name="dataSourceView">An instance of the <see cref="DataSourceView"/> class, which represents a data source view from which the semantic model is created.</param>
        /// <param name="action">A user defined action to be performed with the tools collection</param>
        /// <param name="units">Tables and Columns of the data source view, that should be generated.</param>
        /// <returns>An instance of the <see cref="SemanticModel"/> class, which represents the generated semantic model.</returns>
        /// <seealso cref="SemanticModel">SemanticModel Class</seealso>
        /// <seealso cref="DataSourceView">DataSourceView Class</seealso>
        public static SemanticModel Generate(DataSourceView dataSourceView, Action<ICollection<ISemanticModelGeneratorTool>>? action, params object[]? units)
        {
            if (dataSourceView == null) throw new ArgumentNullException(nameof(dataSourceView));

            ISemanticModelGenerator generator = Factory.CreateSemanticModelGenerator();

            foreach (ISemanticModelGeneratorTool tool in GenerationTools)
            {
                generator.Tools.Add(tool);
            }
            
            // The action runs after the default tools are added, so it can remove, reorder or
            // extend them.
            if (action != null)
                action(generator.Tools);

            return generator.Generate(dataSourceView, units);
        }

        /// <summary>
        /// Regenerates a semantic model basing on a data source view.
        /// </summary>
        /// <param name="semanticModel">An instance of the <see cref="SemanticModel"/> class, which represents semantic model to be regenerated.</param>
        /// <returns>An instance of the <see cref="SemanticModel"/> class, which represents the regenerated semantic model.</returns>
        /// <seealso cref="SemanticModel">SemanticModel Class</seealso>
        /// <seealso cref="DataSourceView">DataSourceView Class</seealso>
        public static SemanticModel Regenerate(SemanticModel semanticModel)
        {
            return Regenerate(semanticModel, null, null);
        }

        /// <summary>
        /// Regenerates a semantic model basing on a data source view.
        /// </summary>
        /// <param name="semanticModel">An instance of the <see cref="SemanticModel"/> class, which represents a semantic model to be regenerated.</param>
        /// <param name="units">Modeling units, which needs to be regenerated.</param>
        /// <returns>An instance of the <see cref="SemanticModel"/> class, which represents the regenerated semantic model.</returns>
        /// <seealso cref="SemanticModel">SemanticModel Class</seealso>
        /// <seealso cref="DataSourceView">DataSourceView Class</seealso>
        public static SemanticModel Regenerate(SemanticModel semanticModel, params object[]? units)
        {
            return Regenerate(semanticModel, null, units);
        }

        /// <summary>
        /// Regenerates a semantic model basing on a data source view.
        /// </summary>
        /// <param name="semanticModel">An instance of the <see cref="SemanticModel"/> class, which represents a semantic model to be regenerated.</param>
        /// <param name="action">A user defined action to be performed with the tools collection</param>
        /// <param name="units">Modeling units, which needs to be regenerated.</param>
        /// <returns>An instance of the <see cref="SemanticModel"/> class, which represents the regenerated semantic model.</returns>
        /// <seealso cref="SemanticModel">SemanticModel Class</seealso>
        /// <seealso cref="DataSourceView">DataSourceView Class</seealso>
        public static SemanticModel Regenerate(SemanticModel semanticModel, Action<ICollection<ISemanticModelGeneratorTool>>? action, params object[]? units)
        {
            // The semantic model is checked here; the units are passed on unchecked and may be
            // null.
            if (semanticModel == null) throw new ArgumentNullException(nameof(semanticModel));

            ISemanticModelGenerator generator = Factory.CreateSemanticModelGenerator();

            foreach (ISemanticModelGeneratorTool tool in RegenerationTools)
            {
                generator.Tools.Add(tool);
            }

            if (action != null)
                action(generator.Tools);

            return generator.Regenerate(semanticModel, units);
        }
        #endregion
    }
}
