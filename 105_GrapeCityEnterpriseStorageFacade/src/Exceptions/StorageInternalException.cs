/*
 * Error code 10023 with a caller-supplied message for internal failures.
 */
namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class StorageInternalException : StorageException
    {
        public override int ErrorCode => 10023;
        public StorageInternalException(string msg) : base(msg)
        {
        }
    }
}
