namespace ConfigMigration.Configuration
{
    /// <summary>
    /// Where the report viewer puts its parameters panel; the number is what the reporting
    /// settings receive.
    /// </summary>
    public enum ReportParametersPanelPositions
    {
        Auto = 0,
        Default = Auto,
        Top = 1,
        Bottom = 2
    }

    /// <summary>
    /// Which program hosts the identity service.
    /// </summary>
    public enum IdentityServerProvider
    {
        Server,
        Portal,
        Internal,
        External
    }
}
