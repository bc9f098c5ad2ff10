/*
 * Common shape of command messages: a query ID that is copied into results, plus a Caller actor
 * reference.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    internal interface IMonetDbCommandMessage
    {
        string QueryId { get; set; }

        IActorRef Caller { get; set; }
    }
}
