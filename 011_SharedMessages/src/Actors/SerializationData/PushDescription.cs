/*
 * Push metadata: name, id, version, hash, size and error code; the shared static None instance
 * holds "None" in both Name and Id.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class PushDescription
{
    public static readonly PushDescription None = new PushDescription();

    public string Name = nameof(None);
    public string Id = nameof(None);
    public string Version;
    public string Sha256;
    public long FileSize;
    public string ErrorCode;
}
