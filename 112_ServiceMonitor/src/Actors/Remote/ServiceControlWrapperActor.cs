using Akka.Actor;
using Microsoft.Extensions.DependencyInjection;
using ServiceMonitor.Actors.Local;
using ServiceMonitor.Services;
using SharedMessages.Actors.ErrorCode;
using SharedMessages.Actors.SerializationData;

namespace ServiceMonitor.Actors.Remote
{
    /// <summary>
    /// Gateway for module requests from the server ("ModuleLifeManager"): checks the sender's
    /// secret, then hands the request to the ModuleLife actor of the node it names (this node when
    /// it names none).
    /// </summary>
    public class ServiceControlWrapperActor : ReceiveActor
    {
        public const string Path = "ModuleLifeManager";

        private readonly INodeDao _nodeDao;

        public ServiceControlWrapperActor(IServiceProvider serviceProvider)
        {
            _nodeDao = serviceProvider.GetRequiredService<INodeDao>();
            Receive<BaseMessage>(msg =>
            {
                var client = _nodeDao.GetBySecret(msg.Secret);
                if (client == null || !"client".Equals(client.Role))
                {
                    Sender.Tell(Error(msg, AgentManageMentErrorCode.Invalid_Secret_Key));
                    return;
                }
                var node = string.IsNullOrEmpty(msg.AgentId) ? null : _nodeDao.GetById(msg.AgentId);
                if (!string.IsNullOrEmpty(msg.AgentId) && node == null)
                {
                    Sender.Tell(Error(msg, AgentManageMentErrorCode.Entity_Is_Not_Found));
                    return;
                }
                var target = node == null || NodeManagerActor.IsLocal(node)
                    ? "/user/" + ServiceControlActor.Path
                    : NodeManagerActor.RemotePath(node, ServiceControlActor.Path);
                Context.ActorSelection(target).Tell(msg, Sender);
            });
        }

        /// <summary>
        /// A failed reply of the type the asker waits for.
        /// </summary>
        private static object Error(BaseMessage msg, string code)
        {
            var errors = new List<ResultError> { new ResultError { ErrorCode = code } };
            return msg switch
            {
                GetConfiguration => new Result<string> { Success = false, Errors = errors },
                GetInstalledServiceInfo => new Result<List<ServiceInfo>> { Success = false, Errors = errors },
                _ => new Result<bool> { Success = false, Data = false, Errors = errors }
            };
        }

        public static Props CreateProps(IServiceProvider serviceProvider) => Props.Create(() => new ServiceControlWrapperActor(serviceProvider));
    }
}
