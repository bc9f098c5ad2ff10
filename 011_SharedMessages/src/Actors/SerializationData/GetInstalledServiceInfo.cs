/*
 * Query with no fields beyond those inherited from BaseMessage.
 */
namespace SharedMessages.Actors.SerializationData;

public sealed class GetInstalledServiceInfo : BaseMessage
{
    
}
