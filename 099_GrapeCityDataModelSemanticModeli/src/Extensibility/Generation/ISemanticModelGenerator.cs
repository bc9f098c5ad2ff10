/*
 * Contracts for building a semantic model from a data source view, rebuilding one under
 * restrictions, or adding units described by their bindings. Generator tools receive the semantic
 * model through Run.
 */
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
namespace GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
public interface ISemanticModelGenerator
{
	ICollection<ISemanticModelGeneratorTool> Tools { get; }

	SemanticModel Generate(DataSourceView dataSourceView);
	SemanticModel Generate(DataSourceView dataSourceView, params object[] restrictions);
	SemanticModel Regenerate(SemanticModel semanticModel, params object[] restrictions);
	SemanticModel GenerateUnits(SemanticModel semanticModel, IEnumerable<ISemanticModelUnitDescription> unitDescriptions);
}
public interface ISemanticModelUnitDescription
{
	Binding[] Bindings { get; }
}
public interface ISemanticModelGeneratorTool
{
	void Run(SemanticModel semanticModel);
}
