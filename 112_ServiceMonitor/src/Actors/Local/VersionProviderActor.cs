using Akka.Actor;
using ServiceMonitor.Utils;
using SharedMessages.Actors.SerializationData;

namespace ServiceMonitor.Actors.Local
{
    /// <summary>
    /// Tells the versions of this node's modules; without a module list, of the monitor itself.
    /// </summary>
    public class VersionProviderActor : ReceiveActor
    {
        public VersionProviderActor()
        {
            Receive<GetAssembliesVersion>(msg => Sender.Tell(new Result<List<AssemblyInfo>>
            {
                Data = AssemblyUtils.GetAssemblyInfos(msg.Modules ?? new List<DownloadableModuleName> { DownloadableModuleName.ServiceMonitor })
            }));
        }

        public static Props CreateProps() => Props.Create(() => new VersionProviderActor());
    }

    /// <summary>
    /// On the primary: tells the versions of the product's modules installed here.
    /// </summary>
    public class ProductVersionInfoActor : ReceiveActor
    {
        public ProductVersionInfoActor()
        {
            Receive<GetAssembliesVersion>(msg => Sender.Tell(new Result<List<AssemblyInfo>>
            {
                Data = AssemblyUtils.GetAssemblyInfos(msg.Modules ?? ServiceUtils.GetLocalInstalledModules()
                    .Select(m => m == DownloadableModuleName.Monitor ? DownloadableModuleName.ServiceMonitor : m).Distinct().ToList())
            }));
        }

        public static Props CreateProps() => Props.Create(() => new ProductVersionInfoActor());
    }

    /// <summary>
    /// On a secondary: asks the primary for its monitor version once joined and warns when it
    /// differs from this node's.
    /// </summary>
    public class VersionComparerActor : ReceiveActor
    {
        public VersionComparerActor()
        {
            Receive<Result<List<AssemblyInfo>>>(result =>
            {
                var local = AssemblyUtils.GetAssemblyInfos(new List<DownloadableModuleName> { DownloadableModuleName.ServiceMonitor }).FirstOrDefault()?.AssemblyVersion;
                var primary = result.Data?.FirstOrDefault()?.AssemblyVersion;
                if (!string.Equals(local, primary))
                    Serilog.Log.Warning($"The monitor version of this node ({local}) differs from the primary node's ({primary}).");
                else
                    Serilog.Log.Information($"The monitor version matches the primary node's ({local}).");
            });
            Receive<Status.Failure>(f => Serilog.Log.Warning(f.Cause, "Can not read the primary node's version."));
        }

        protected override void PreStart()
        {
            var primary = ConfigManager.ServicesConfig.Cluster.PrimaryNode;
            if (primary == null) return;
            var path = $"akka.tcp://GrapecityCyravex@{primary.Host}:{primary.Port}/user/VersionProvider";
            Context.ActorSelection(path)
                .Ask<Result<List<AssemblyInfo>>>(new GetAssembliesVersion { Modules = new List<DownloadableModuleName> { DownloadableModuleName.ServiceMonitor } }, TimeSpan.FromSeconds(60))
                .PipeTo(Self);
        }

        public static Props CreateProps() => Props.Create(() => new VersionComparerActor());
    }
}
