namespace Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Caching
{
    public enum CachingInterval
    {
        Hour,
        Day,
        Week,
        Month
    }

    public enum CachingType
    {
        All,
        Full
    }
}
