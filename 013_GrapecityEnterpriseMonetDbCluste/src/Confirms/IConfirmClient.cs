/*
 * Declares a confirmation handle with an ID and an asynchronous, cancellable Confirm. It is
 * carried in lock-request results.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Confirms
{
    internal interface IConfirmClient
    {
        string ConfirmId { get; }

        Task Confirm(CancellationToken cancellationToken);
    }
}
