/*
 * Parameterless internal delegate that returns an Akka IActorRef when invoked.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.Server.Actors.Provider
{
    internal delegate IActorRef ClusterListenerActorProvider();
}
