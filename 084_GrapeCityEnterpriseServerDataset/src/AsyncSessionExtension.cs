/*
 * Lets an IQueryable be turned into an async queryable by passing the storage session that does
 * the conversion explicitly.
 */
using System.Linq;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Dataset
{
    internal static class AsyncSessionExtension
    {
        //增加session参数这个方法即可
        public static IAsyncQueryable<T> AsAsync<T>(this IQueryable<T> sessionQueryable, IStorageSession session)
        {
            return session.AsAsync(sessionQueryable);
        }
    }
}
