/*
 * Query listing configuration names; the list stays null unless it is set.
 */
using System.Collections.Generic;

namespace SharedMessages.Actors.SerializationData;

public sealed class GetConfiguration : BaseMessage
{
    public IList<string> ConfigNames;
}
