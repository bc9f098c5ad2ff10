namespace ReportingPayloads.Worker
{
    /// <summary>
    /// The language of a user-function source; payloads key their sources by it.
    /// </summary>
    public enum Language
    {
        C_Sharp,
        VB
    }

    public enum Severity
    {
        Error
    }
}
