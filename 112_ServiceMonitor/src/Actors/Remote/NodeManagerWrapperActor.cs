/*
 * Acts as a gate in front of the actor at /user/Agent. Each BaseMessage is checked by looking up
 * its Secret through the INodeDao, and only a node record whose role is "client" lets the message
 * through. Accepted messages are forwarded with the original sender kept, so the target replies to
 * the requester directly. Rejected messages get a failed Result whose generic type matches the
 * reply that message type normally receives, carrying the Invalid_Secret_Key error code. Anything
 * that is not a BaseMessage goes to Unhandled.
 */
using System;
using System.Threading.Tasks;
using Akka.Actor;
using ServiceMonitor.Entities;
using ServiceMonitor.Services;
using SharedMessages.Actors.ErrorCode;
using SharedMessages.Actors.SerializationData;

namespace ServiceMonitor.Actors.Remote
{
    public class NodeManagerWrapperActor : UntypedActor
    {
        public const string Path = "AgentManager";

        private INodeDao EntityDao;

        public NodeManagerWrapperActor(INodeDao entityDao)
        {
            EntityDao = entityDao;
        }

        protected override void OnReceive(object message)
        {
            // Sender and Context are passed in while still valid, because Sender refers to
            // whichever message the actor is processing at the time, and the returned task is not
            // awaited.
            if (message is BaseMessage _msg) OnReceiveCore(Sender, Context, _msg);
            else Unhandled(message);
        }

        private async Task OnReceiveCore(IActorRef senderRef, IActorContext context, BaseMessage msg)
        {
            // Makes the lookup and resolution run as a continuation instead of inline within
            // OnReceive.
            await Task.Yield();
            var entity = EntityDao.GetBySecret(msg.Secret);
            // A missing record is rejected, and so is any role other than exactly "client", since
            // the string comparison is case-sensitive.
            if (entity == null || !"client".Equals(entity.Role)) {
                SendDefaultErrorMessage(senderRef, msg, AgentManageMentErrorCode.Invalid_Secret_Key);
                return;
            }
            try {
                // Resolution is repeated for every accepted message. If no actor answers within 20
                // seconds, ResolveOne throws and the failure is only logged.
                var nodeManagerActor = await context.ActorSelection("/user/Agent").ResolveOne(TimeSpan.FromSeconds(20));
                // Passing senderRef as the sender keeps the original requester, so the reply goes
                // to it and not to this wrapper.
                nodeManagerActor.Tell(msg, senderRef);
            }
            catch (Exception ex) {
                Serilog.Log.Error(ex, "Cant resolve NodeManagerActor path over 20 seconds.");
            }
        }

        public static Props CreateProps(INodeDao entityDao)
        {
            // The lambda captures entityDao, so every actor built from these Props gets that same
            // DAO instance.
            return Props.Create(() => new NodeManagerWrapperActor(entityDao));
        }

        /// <summary>
        /// Each case sends a Result of the type the requester waits for with that message, so the
        /// rejection fits the reply it expects. For example, ResetSecret gets a
        /// Result&lt;string&gt; with empty Data, and RemoveAgent gets a Result&lt;bool&gt; with
        /// Data false.
        /// </summary>
        private void SendDefaultErrorMessage(IActorRef sender, BaseMessage msg, string errorCode)
        {
            switch (msg)
            {
                case CreateAgent _msg:
                    sender.Tell(new Result<NodeData>
                    {
                        Success = false,
                        Errors = {new ResultError {ErrorCode = errorCode}}
                    });
                    return;
                case UpdateAgent _msg:
                    sender.Tell(new Result<NodeData>
                    {
                        Success = false,
                        Errors = {new ResultError {ErrorCode = errorCode}}
                    });
                    return;
                case GetAgent _msg:
                    sender.Tell(new Result<NodeData>
                    {
                        Success = false,
                        Errors = {new ResultError {ErrorCode = errorCode}}
                    });
                    return;
                case GetAgents _msg:
                    sender.Tell(new Result<System.Collections.Generic.IList<NodeData>>
                    {
                        Success = false,
                        Errors = {new ResultError {ErrorCode = errorCode}}
                    });
                    return;
                case ResetSecret _msg:
                    sender.Tell(new Result<string>
                    {
                        Success = false,
                        Data = string.Empty,
                        Errors = {new ResultError {ErrorCode = errorCode}}
                    });
                    return;
                case RemoveAgent _msg:
                    sender.Tell(new Result<bool>
                    {
                        Success = false,
                        Data = false,
                        Errors = {new ResultError {ErrorCode = errorCode}}
                    });
                    return;
                // GetBytes and GetLogs share one reply shape, a pushed stream reference of
                // ByteString.
                case GetBytes _:
                case GetLogs _:
                    sender.Tell(new Result<Pushed<Akka.Streams.ISourceRef<Akka.IO.ByteString>>>
                    {
                        Success = false,
                        Errors = {new ResultError {ErrorCode = errorCode}}
                    });
                    return;
                case GlobalConfiguration _msg:
                    sender.Tell(new Result<bool>
                    {
                        Success = false,
                        Errors = {new ResultError {ErrorCode = errorCode}}
                    });
                    return;
                case GetAgentsMetrics _msg:
                    sender.Tell(new Result<System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<SharedMessages.Metrics.ServiceMetricsItem>>>>
                    {
                        Success = false,
                        Data = null,
                        Errors = {new ResultError {ErrorCode = errorCode}}
                    });
                    return;
                default:
                    // Any message type not listed here throws instead of replying.
                    throw new NotSupportedException($"message not support {msg} ");
            }
        }
    }
}
