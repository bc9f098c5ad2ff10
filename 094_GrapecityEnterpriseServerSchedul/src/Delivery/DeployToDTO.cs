namespace Grapecity.Enterprise.Server.Scheduler.Delivery
{
    /// <summary>
    /// Where the result of a scheduled task goes.
    /// </summary>
    public class DeployToDTO
    {
        public EmailLinkDTO EmailLink { get; set; }

        public LocalStoreDTO LocalStore { get; set; }
    }

    /// <summary>
    /// E-mail carrying a link to the result kept in the local store.
    /// </summary>
    public class EmailLinkDTO
    {
        public LocalStoreDTO LocalStore { get; set; }
    }

    public class LocalStoreDTO
    {
        public LocalStorePolicyDTO StorePolicy { get; set; }
    }

    /// <summary>
    /// How long a stored result is kept: DeleteAfter counts of Unit (stored in seconds when Unit is missing).
    /// </summary>
    public class LocalStorePolicyDTO
    {
        public long? DeleteAfter { get; set; }

        public DeleteAfterUnit? Unit { get; set; }
    }
}
