/*
 * A generic delegate that returns a resolved T from a sender and ResolveEventArgs.
 */
namespace GrapeCity.DataModel.SemanticModeling.Serialization;
internal delegate T ResolveEventHandler<T>(object sender, ResolveEventArgs args);
