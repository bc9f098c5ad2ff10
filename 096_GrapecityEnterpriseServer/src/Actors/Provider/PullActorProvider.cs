/*
 * Public parameterless delegate returning an Akka IActorRef each time it is invoked.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.Server.Actors.Provider
{
    public delegate IActorRef PullActorProvider();
}
