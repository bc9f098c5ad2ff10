/*
 * ComplexType and EnumType implement this so TryFindCompleType can match their qualified names.
 */
namespace GrapeCity.Enterprise.Data.DataSource.OData.Internal
{
    public interface INamespaceInfo
    {
        string Namespace { get; }
        string NamespaceAlias { get; }
        string TypeName { get; }
    }
}
