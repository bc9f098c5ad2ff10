/*
 * Makes a CancellationToken awaitable. Awaiting the token suspends until it is cancelled and then
 * throws OperationCanceledException instead of returning a value. The GetAwaiter extension
 * supplies the awaiter that the await pattern looks for.
 */
using System;
using System.Threading;

namespace Grapecity.Enterprise.Server.Dataset.Tasks
{
    static class AsyncExtensions
    {
        public struct CancellationTokenAwaiter : System.Runtime.CompilerServices.INotifyCompletion, System.Runtime.CompilerServices.ICriticalNotifyCompletion
        {
            internal CancellationToken CancellationToken;

            public CancellationTokenAwaiter(CancellationToken cancellationToken)
            {
                this.CancellationToken = cancellationToken;
            }

            /// <summary>
            /// This always throws: after cancellation it signals the cancelled await, and before
            /// cancellation it reports misuse.
            /// </summary>
            public object GetResult()
            {
                if (IsCompleted)
                    throw new OperationCanceledException();
                else
                    throw new InvalidOperationException("The cancellation token has not yet been cancelled.");
            }
            public bool IsCompleted => this.CancellationToken.IsCancellationRequested;
            /// <summary>
            /// Register runs the continuation immediately if the token is already cancelled; an
            /// uncancellable token such as default never resumes the await.
            /// </summary>
            public void OnCompleted(Action continuation) => this.CancellationToken.Register(continuation);
            public void UnsafeOnCompleted(Action continuation) => this.CancellationToken.Register(continuation);
        }
        public static CancellationTokenAwaiter GetAwaiter(this CancellationToken ct)
        {
            return new CancellationTokenAwaiter { CancellationToken = ct };
        }


    }
}
