using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// Contexts implementing IModelCacheKeyProvider are keyed by their own key plus the design-time
    /// flag; all others fall back to their CLR type plus the design-time flag.
    /// </summary>
    internal class DynamicModelCacheKeyFactory : IModelCacheKeyFactory
    {
        /// <summary>
        ///   Creates a new cache key.
        /// </summary>
        /// <param name="context">The context being used.</param>
        /// <param name="designTime">Indicates whether this is design time model or runtime model.</param>
        /// <returns>The cache key.</returns>
        public object Create(DbContext context, bool designTime)
        {
            // Adding designTime to the tuple keeps design-time and runtime models for the same key
            // apart.
            return context is IModelCacheKeyProvider contextWithCacheKey
                ? (contextWithCacheKey.ModelCacheKey, designTime)
                : (context.GetType(), designTime);
        }

        /// <summary>
        ///   Creates a new cache key.
        /// </summary>
        /// <param name="context">The context being used.</param>
        /// <returns>The cache key.</returns>
        public object Create(DbContext context)
            => Create(context, false);
    }
}
