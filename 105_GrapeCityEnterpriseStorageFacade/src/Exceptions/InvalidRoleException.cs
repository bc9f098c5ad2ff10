/*
 * Argument-free error code 10012 for a role that is null or an empty string.
 */
namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class InvalidRoleException : StorageException
    {
        public override int ErrorCode => 10012;

        public InvalidRoleException() : base("Role is null or empty string.")
        {
        }
    }
}
