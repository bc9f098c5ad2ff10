/*
 * Declares the waiting side of a confirmation: a ConfirmId and a task from WaitingForConfirm.
 */
using System.Threading.Tasks;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Confirms
{
    internal interface IConfirmServer
    {
        string ConfirmId { get; }

        Task WaitingForConfirm();
    }
}
