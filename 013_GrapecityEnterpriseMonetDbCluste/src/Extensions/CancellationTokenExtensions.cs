using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions
{
    internal static class CancellationTokenExtensions
    {
        /// <summary>
        /// Convert <seealso cref="CancellationToken" /> to Task
        /// </summary>
        /// <param name="token">the using token which requests the cancellation.</param>
        /// <returns>
        /// <para>convert a token to a Task</para>
        /// </returns>
        public static Task AsTask(this CancellationToken token)
        {
            var tcs =
                new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);

            if (token.CanBeCanceled)
            {
                // The registration is never disposed, so it stays for the life of the token's
                // source.
                token.Register(() =>
                {
                    tcs.TrySetCanceled();
                });
            }
            else
            {
                // A token that can never be cancelled gives a task that never completes.
            }

            return tcs.Task;
        }
    }
}
