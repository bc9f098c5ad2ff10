/*
 * Flags enum of extra license features, where each feature is one bit and features combine with
 * bitwise OR.
 */
namespace Belrovan.Server.License
{
    [System.Flags]
    public enum ExtendedFeature
    {
        None = 0,
        CustomLanguagepackage = 1 << 0
    }
}
