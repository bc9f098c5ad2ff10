/*
 * A library-specific service lookup by type, separate from System.IServiceProvider.
 */
namespace GrapeCity.DataModel.SemanticModeling.Extensibility;

public interface IServiceProvider
{
	T Get<T>() where T : class;
}
