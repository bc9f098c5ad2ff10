/*
 * Version query over a list of modules; Modules is null unless set.
 */
using System.Collections.Generic;

namespace SharedMessages.Actors.SerializationData;

public sealed class GetAssembliesVersion : BaseMessage
{
    public IList<DownloadableModuleName> Modules;
}
