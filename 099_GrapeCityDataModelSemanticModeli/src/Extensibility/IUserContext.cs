/*
 * Looks up user context values by key, as one string or many, with a provider returning the
 * context.
 */
namespace GrapeCity.DataModel.SemanticModeling.Extensibility;

public interface IUserContext
{
	#region Methods
	string? GetValue(string key);
	string[]? GetValues(string key);
	#endregion
}

public interface IUserContextProvider
{
	#region Methods
	IUserContext GetUserContext();
	#endregion
}
