/*
 * Bundles the four services the model editor uses, a generator factory, an evaluation service and
 * the relations and semantic model data sources, into one object exposed through
 * IModelEditorServiceProvider. The constructor rejects a null for any of them with
 * ArgumentNullException, so every property is non-null once the object exists. The private setters
 * keep the values fixed for callers outside the class.
 */
namespace GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor
{
    using Data;
    using Semantic.Core.Servicing;
    using Servicing;

    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorServiceProvider.cs")]
    internal class ModelEditorServiceProvider : IModelEditorServiceProvider
    {
        public ModelEditorServiceProvider(
            IGeneratorFactory generatorFactory, 
            IRelationsDataSource relationsDataSource, 
            ISemanticModelDataSource semanticModelDataSource,
            IEvaluationService evaluationService)
        {
            // The checks run in parameter order, so when several arguments are null the exception
            // names the first of them, generatorFactory before the others.
            if (generatorFactory == null) throw new System.ArgumentNullException(nameof(generatorFactory));
            if (relationsDataSource == null) throw new System.ArgumentNullException(nameof(relationsDataSource));
            if (semanticModelDataSource == null) throw new System.ArgumentNullException(nameof(semanticModelDataSource));
            if (evaluationService == null) throw new System.ArgumentNullException(nameof(evaluationService));
            
            GeneratorFactory = generatorFactory;
            EvaluationService = evaluationService;
            RelationsDataSource = relationsDataSource;
            SemanticModelDataSource = semanticModelDataSource;
        }
        public IGeneratorFactory GeneratorFactory { get; private set; }
        public IEvaluationService EvaluationService { get; private set; }
        public IRelationsDataSource RelationsDataSource { get; private set; }
        public ISemanticModelDataSource SemanticModelDataSource { get; private set; }
    }
}
