/*
 * Extension methods that decide from an entry's Operation whether it may be read or written.
 */
namespace Grapecity.Enterprise.Server.Dataset.COT;

internal static class CotEntryExtensions
{
    private const int _timeOutInMinutes = 10;

    public static bool CanRead(this CotEntry cotEntry)
    {
        return cotEntry.Operation != CotOperation.Create && cotEntry.Operation != CotOperation.Failed
                                                  && cotEntry.Operation != CotOperation.Expired;
    }

    public static bool CanWrite(this CotEntry cotEntry)
    {
        // This is true when Operation is the enum default, Failed or Expired, and false for any
        // other value.
        return !(cotEntry.Operation != default && cotEntry.Operation != CotOperation.Failed)|| cotEntry.Operation == CotOperation.Expired;
    }
}
