namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal static class QueryablePipe
    {
        /// <summary>
        /// Passes the value through a function, so a query step can be chained.
        /// </summary>
        public static TResult Pipe<T, TResult>(this T source, Func<T, TResult> func) => func(source);
    }
}
