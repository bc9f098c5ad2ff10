/*
 * Internal parameterless delegate returning an Akka IActorRef, usable only inside this assembly.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.Server.Actors.Provider
{
    internal delegate IActorRef MetricListenerActorProvider();
}
