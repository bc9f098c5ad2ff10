/*
 * Argument-free error with code 10020 for an attachment id that is empty.
 */
namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class EmptyAttachmentIdException : StorageException
    {
        public override int ErrorCode => 10020;
        public EmptyAttachmentIdException() : base("Attachment id is empty.")
        {
        }
    }
}
