/*
 * Adds a strongly typed Clone to the non-generic System.ICloneable.
 */
namespace GrapeCity.DataModel.SemanticModeling;

public interface ICloneable<T> : ICloneable
{
	T Clone();
}
