/*
 * Error code 10016 carrying a caller-supplied message about session factory problems.
 */
namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class StorageSessionFactoryException : StorageException
    {
        public StorageSessionFactoryException(string errorMessage) : base(errorMessage)
        {
        }

        public override int ErrorCode => 10016;
    }
}
