/*
 * Argument-free error code 10001 stating that the administrator role is required.
 */
namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class SuperUserRequiredException : StorageException
    {
        public override int ErrorCode => 10001;

        public SuperUserRequiredException() : base("Administrator role required.")
        {
        }
    }

}
