/*
 * Turns an Akka Terminated notice into a readable reason: null gives a fixed unknown text, and a
 * failed remote association is told apart from an ordinary actor stop.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.Scheduler.Common.Tools
{
    internal static class TerminatedInterpreter
    {
        public static string Explanation(Terminated terminated)
        {
            if (terminated is null)
                return "unknown reason";

            if (terminated.AddressTerminated)
                return $"the association between our current ActorSystem and the remote ActorSystem that {terminated.ActorRef} lived on failed.";
            return $"the actor {terminated.ActorRef} has stopped.";
        }
    }
}
