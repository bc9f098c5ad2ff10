/*
 * Log request: modules, a text pattern, two flags defaulting to false, and node data.
 */
using System.Collections.Generic;

namespace SharedMessages.Actors.SerializationData;

public sealed class GetLogs : BaseMessage
{
    public IList<DownloadableModuleName> Modules;
    public string Pattern;
    public bool IsDownSystemInfo;
    public bool IsDownSystemConf;
    public NodeData NodeData;
}
