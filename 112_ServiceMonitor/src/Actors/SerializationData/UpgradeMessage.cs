/*
 * Carries one upgrade request: a new Guid string Id per instance, the module, an execute flag and
 * a command.
 */
using System;
using SharedMessages.Actors.SerializationData;

namespace ServiceMonitor.Actors.SerializationData
{
    internal sealed class UpgradeMessage
    {
        public string Id = Guid.NewGuid().ToString();
        public DownloadableModuleName Module;

        public bool ShouldExecute;
        public SupportServiceCommand Command;
    }
}
