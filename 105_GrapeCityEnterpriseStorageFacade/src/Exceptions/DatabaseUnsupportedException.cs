/*
 * Error code 10026 for an unsupported database type; the message text is the same for every type
 * passed.
 */
namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class DatabaseUnsupportedException : StorageException
    {
        public DatabaseUnsupportedException(string databaseType) : base("Unsupported storage engine database type.")
        {
        }

        public override int ErrorCode => 10026;
    }
}
