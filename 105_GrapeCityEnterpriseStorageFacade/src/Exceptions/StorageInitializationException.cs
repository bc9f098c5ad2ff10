/*
 * Error code 10015 carrying a caller-supplied message about an initialization failure.
 */
namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class StorageInitializationException : StorageException
    {
        public StorageInitializationException(string errorMessage) : base(errorMessage)
        {
        }

        public override int ErrorCode => 10015;
    }
}
