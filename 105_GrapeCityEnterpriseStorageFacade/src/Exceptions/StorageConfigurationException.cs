/*
 * Error code 10014 whose message is whatever configuration problem text the caller passes.
 */
namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class StorageConfigurationException : StorageException
    {
        public StorageConfigurationException(string errorMessage) : base(errorMessage)
        {
        }

        public override int ErrorCode => 10014;
    }
}
