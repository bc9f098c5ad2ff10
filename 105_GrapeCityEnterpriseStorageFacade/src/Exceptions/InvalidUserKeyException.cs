/*
 * Argument-free error code 10006 for a user key that is null or an empty string.
 */
namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class InvalidUserKeyException : StorageException
    {
        public override int ErrorCode => 10006;

        public InvalidUserKeyException() : base("Null or empty string can not be used as a user key.")
        {
        }
    }
}
