using System.Threading;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context
{
    /// <summary>
    /// Holds the current GetDataContext for each async flow.
    /// </summary>
    internal class GetDataContextAccessor
    {
        private static AsyncLocal<GetDataContextHolder> _getDataContextCurrent = new AsyncLocal<GetDataContextHolder>();

        public static GetDataContext GetDataContext
        {
            get
            {
                // Null when no context was set or when it has been cleared.
                return _getDataContextCurrent.Value?.Context;
            }
            set
            {
                // Clearing through the shared holder also clears the context in flows that copied
                // this AsyncLocal earlier.
                var holder = _getDataContextCurrent.Value;
                if (holder != null)
                {
                    // Clear current GetDataContext trapped in the AsyncLocals, as its done.
                    holder.Context = null;
                }

                if (value != null)
                {
                    // Use an object indirection to hold the GetDataContext in the AsyncLocal,
                    // so it can be cleared in all ExecutionContexts when its cleared.
                    _getDataContextCurrent.Value = new GetDataContextHolder { Context = value };
                }
            }
        }

        private class GetDataContextHolder
        {
            public GetDataContext Context;
        }
    }
}
