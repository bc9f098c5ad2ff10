namespace GrapeCity.Enterprise.Identity
{
    /// <summary>
    /// Region values numbered explicitly: CN is 0 and US is 1.
    /// </summary>
    public enum IdentityRegion
    {
        CN = 0,
        US =1
    }
}
