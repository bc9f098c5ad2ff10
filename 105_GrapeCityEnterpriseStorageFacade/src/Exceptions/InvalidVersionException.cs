/*
 * Error code 10007 holding a rejected version; the message treats -1 as the lowest allowed value,
 * so -2 would qualify.
 */
namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class InvalidVersionException : StorageException
    {
        public int Version { get; }

        public override int ErrorCode => 10007;

        public InvalidVersionException(int version) : base("Version number can not be less than -1.")
        {
            Version = version;
        }
    }
}
