namespace GrapeCity.Enterprise.Analysis.Modeling.Abstractions
{
    /// <summary>
    /// Gives the values of a property of the current user's or organization's context, the
    /// values security filters compare with.
    /// </summary>
    public interface IContextValueProvider
    {
        string[] GetUserContextValues(string userContextPropertyName);

        string[] GetOrganizationContextValues(string organizationContextPropertyName);
    }
}
