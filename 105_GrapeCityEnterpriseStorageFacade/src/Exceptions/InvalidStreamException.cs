/*
 * Argument-free error code 10004 for a stream argument that is null.
 */
namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class InvalidStreamException : StorageException
    {
        public override int ErrorCode => 10004;
        public InvalidStreamException() : base("Stream is null.")
        {
        }
    }
}
