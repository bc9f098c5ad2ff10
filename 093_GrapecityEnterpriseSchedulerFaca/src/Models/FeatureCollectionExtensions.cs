/*
 * Returns a FeatureCollection unchanged as the read-only view; any other IFeatureCollection is
 * handed to a new FeatureCollection instead.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Models
{
    internal static class FeatureCollectionExtensions
    {
        public static IReadonlyFeatureCollection AsReadOnly(this IFeatureCollection features)
        {
            if (features is FeatureCollection collection)
            {
                return collection;
            }
            return new FeatureCollection(features);
        }
    }
}
