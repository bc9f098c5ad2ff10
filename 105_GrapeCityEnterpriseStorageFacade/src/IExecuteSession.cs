namespace GrapeCity.Enterprise.Storage.Facade
{
    /// <summary>
    /// A storage session opened for executing documents; its read-permission mode comes from the execute-session configuration.
    /// </summary>
    public interface IExecuteSession : IStorageSession
    {
    }
}
