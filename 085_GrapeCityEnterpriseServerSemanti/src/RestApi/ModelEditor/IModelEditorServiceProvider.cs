using GrapeCity.Enterprise.Server.Semantic.Core.Servicing;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Data;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor
{
    /// <summary>
    /// Defines methods and properties to get services related to semantic model editor.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "RestApi",
        fileName: "ModelEditorServiceProvider.cs")]
    internal interface IModelEditorServiceProvider
    {
        /// <summary>
        /// Gets the generator factory.
        /// </summary>
        IGeneratorFactory GeneratorFactory { get; }

        /// <summary>
        /// Gets the evaluation service.
        /// </summary>
        IEvaluationService EvaluationService { get; }

        /// <summary>
        /// Gets the relations data source.
        /// </summary>
        IRelationsDataSource RelationsDataSource { get; }

        /// <summary>
        /// Gets the semantic model data source.
        /// </summary>
        ISemanticModelDataSource SemanticModelDataSource { get; }
    }
}
