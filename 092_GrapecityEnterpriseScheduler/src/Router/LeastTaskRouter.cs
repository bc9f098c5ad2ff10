/*
 * Subclasses the Akka router without adding behaviour. Both constructors only forward to the base
 * and are private, so only this class can call them.
 */
using Akka.Actor;
using Akka.Routing;

namespace Grapecity.Enterprise.Scheduler.Router
{
    public class LeastTaskRouter : Akka.Routing.Router
    {
        private LeastTaskRouter(RoutingLogic logic, IActorRef routee, params IActorRef[] routees) : base(logic, routee,
            routees)
        {
        }

        private LeastTaskRouter(RoutingLogic logic, params Routee[] routees) : base(logic, routees)
        {
        }
    }
}
