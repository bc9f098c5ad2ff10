/*
 * Parameterless public delegate that returns an Akka IActorRef when invoked.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.Server.Actors.Provider
{
    public delegate IActorRef GlobalConfigrationPublisherActorProvider();
}
