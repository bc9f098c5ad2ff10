/*
 * Holds, with getters only, the result of resolving one resource reference: the id of the resource
 * it points to, the reference itself and the ResolvePriority of that match.
 */
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;

public class ResolvedResourceRef
{
    /// <summary>
    /// The protected constructor leaves all three fields at their default values.
    /// </summary>
    protected ResolvedResourceRef() {}

    public ResolvedResourceRef(string resourceId, GuidedResourceRef resourceRef, ResolvePriority resolvePriority)
    {
        _resourceId = resourceId;
        _resourceRef = resourceRef;
        _resolvePriority = resolvePriority;
    }

    private readonly string _resourceId;

    public string ResourceId => _resourceId;

    private GuidedResourceRef _resourceRef;

    public GuidedResourceRef ResourceRef => _resourceRef;

    private ResolvePriority _resolvePriority;

    public ResolvePriority ResolvePriority => _resolvePriority;
}
