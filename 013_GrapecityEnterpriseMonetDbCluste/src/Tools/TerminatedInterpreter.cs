/*
 * Turns a Terminated message into a readable cause for error texts: null gives "unknown reason",
 * AddressTerminated means the remote association failed, and otherwise the actor itself stopped.
 */
#nullable enable
using Akka.Actor;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Tools;

internal static class TerminatedInterpreter
{
    public static string Explanation(Terminated? terminated)
    {
        if (terminated is null)
        {
            return "unknown reason";
        }

        return terminated.AddressTerminated
            ? $"the association between our current ActorSystem and the remote ActorSystem that {terminated.ActorRef} lived on failed."
            : $"the actor {terminated.ActorRef} has stopped.";
    }
}
