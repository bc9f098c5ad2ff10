/*
 * Argument-free error code 10025 stating that Create is a collection-level permission that cannot
 * be set on, or asked of, single entities.
 */
namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class InvalidCreateOperationException: StorageException
    {
        public InvalidCreateOperationException() : base("'Create' permission can not be assigned to or queried from entities." +
                                                        "It is a collection-level permission.")
        {
        }
        public override int ErrorCode => 10025;
    }
}
