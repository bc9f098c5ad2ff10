/*
 * Argument-free error code 10005 for an entity id that is null or an empty string.
 */
namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class InvalidIdException : StorageException
    {
        public override int ErrorCode => 10005;

        public InvalidIdException() : base("Null or empty string can not be used as id of an entity.")
        {
        }
    }
}
