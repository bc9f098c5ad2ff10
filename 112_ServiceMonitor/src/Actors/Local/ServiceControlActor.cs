using Akka.Actor;
using Serilog;
using ServiceMonitor.Utils;
using SharedMessages.Actors.ErrorCode;
using SharedMessages.Actors.SerializationData;

namespace ServiceMonitor.Actors.Local
{
    /// <summary>
    /// Starts, stops, enables and disables this node's services, and reports what is installed.
    /// Settings requests are handed to the ConfigurationManager actor.
    /// </summary>
    public class ServiceControlActor : ReceiveActor
    {
        public const string Path = "ModuleLife";

        public ServiceControlActor()
        {
            Receive<Start>(msg => Sender.Tell(StartModule(msg.Module)));
            Receive<Restart>(msg => Sender.Tell(StartModule(msg.Module)));
            Receive<Stop>(msg => Sender.Tell(StopModule(msg.Module)));
            Receive<Enable>(msg => Sender.Tell(SetDisabled(msg.Module, false)));
            Receive<Disable>(msg => Sender.Tell(SetDisabled(msg.Module, true)));
            Receive<GetLogs>(msg => LogPackage.Reply(msg, Sender, Context));
            Receive<GetInstalledServiceInfo>(_ => Sender.Tell(new Result<List<ServiceInfo>> { Data = GetInstalledServices() }));
            Receive<GetConfiguration>(msg => Context.ActorSelection("/user/ConfigurationManager").Tell(msg, Sender));
            Receive<SetConfiguration>(msg => Context.ActorSelection("/user/ConfigurationManager").Tell(msg, Sender));
            // Installing and upgrading modules needs their packages pushed to this node first,
            // which this monitor does not take; the request is refused.
            Receive<Install>(msg => Sender.Tell(Refuse(msg.Module)));
            Receive<Uninstall>(msg => Sender.Tell(Refuse(msg.Module)));
            Receive<Upgrade>(msg => Sender.Tell(Refuse(msg.Module)));
        }

        private static Result<bool> Error(string code, string message = null)
        {
            return new Result<bool> { Success = false, Data = false, Errors = { new ResultError { ErrorCode = code, ErrorMessage = message } } };
        }

        private static Result<bool> Refuse(DownloadableModuleName module)
        {
            return Error(AgentManageMentErrorCode.Operation_Is_Not_Supported, $"Module '{module}' can not be installed, upgraded or removed on this node.");
        }

        public static Result<bool> StartModule(DownloadableModuleName module)
        {
            var name = ServiceUtils.GetServiceNameByModule(module);
            if (string.IsNullOrEmpty(name) || ServiceUtils.CannotOperateModules.Contains(module)) return Error(ErrorCode.ServiceNotExist, $"Module '{module}' has no service on this node.");
            Log.Information($"Start service '{name}' on request.");
            return Monitor.StartService(name, out var error) ? new Result<bool> { Data = true } : Error(ErrorCode.FailedRestartService, error);
        }

        public static Result<bool> StopModule(DownloadableModuleName module)
        {
            var name = ServiceUtils.GetServiceNameByModule(module);
            if (string.IsNullOrEmpty(name) || ServiceUtils.CannotOperateModules.Contains(module)) return Error(ErrorCode.ServiceNotExist, $"Module '{module}' has no service on this node.");
            Log.Information($"Stop service '{name}' on request.");
            Monitor.StopService(name, CancellationToken.None);
            return new Result<bool> { Data = Monitor.GetService(name) == null };
        }

        public static Result<bool> SetDisabled(DownloadableModuleName module, bool disabled)
        {
            if (!ServiceUtils.SupportDisableOrEnableModules.Contains(module)) return Error(AgentManageMentErrorCode.Operation_Is_Not_Supported);
            var service = ServiceUtils.GetServiceByModule(module);
            if (service == null) return Error(ErrorCode.ServiceNotExist);
            service.Disabled = disabled;
            ConfigManager.SaveConfig();
            return disabled ? StopModule(module) : StartModule(module);
        }

        public static List<ServiceInfo> GetInstalledServices()
        {
            return ConfigManager.ServicesConfig.Services.GetServiceList().Select(s => new ServiceInfo
            {
                Name = s.Name,
                Disabled = s.Disabled == true,
                Status = (Monitor.GetService(s.Name)?.State ?? ControledServiceStatus.Stopped).ToString()
            }).ToList();
        }

        public static Props CreateProps() => Props.Create(() => new ServiceControlActor());
    }
}
