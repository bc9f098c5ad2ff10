namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines
{
    /// <summary>
    /// Marks a pipeline stage. A stage takes the next <see cref="StageCallDelegate"/> as its first
    /// constructor parameter and has a ProcessAsync method whose first parameter is a
    /// <see cref="Context.PipelineContext"/> type and which returns a Task; PipelineBuilder finds
    /// that method by this name, since each stage takes its own context type.
    /// </summary>
    internal interface IPipelineStage
    {
        const string ProcessAsync = nameof(ProcessAsync);
    }
}
