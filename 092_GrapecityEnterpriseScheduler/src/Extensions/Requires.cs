// Copy of Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions.Requires (013) in the scheduler namespace.
using System.Diagnostics.CodeAnalysis;

namespace Grapecity.Enterprise.Scheduler.Extensions
{
    internal static class Requires
    {
        /// <summary>
        /// Returns its argument, so it can be used inline in an expression.
        /// </summary>
        public static T NotNull<T>([NotNull] T value, string parameterName) where T : class
        {
            if (value is null)
            {
                throw new System.ArgumentNullException(parameterName);
            }

            return value;
        }
    }
}
