namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    /// <summary>
    /// The least permission a referencing document needs on a referenced one, as the GraphQL
    /// "minimalPermission" enum gives it.
    /// </summary>
    public enum DocumentRefEnums
    {
        NONE,
        EXECUTE,
        READ
    }
}
