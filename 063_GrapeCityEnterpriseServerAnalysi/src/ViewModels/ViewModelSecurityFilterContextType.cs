/*
 * Context a security filter takes its value from: user properties or organization properties.
 */
namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    public enum ViewModelSecurityFilterContextType
    {
        UserContextProperty,
        OrganizationContextProperty,
    }
}
