/*
 * Holds the registered progress logger providers in an array that is replaced, never changed in
 * place, so readers can enumerate it while providers are being added.
 */
using System;
using System.Linq;
using System.Threading;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing
{
    internal class ProgressLoggerProviderCollection : IDisposable
    {
        private volatile IProgressLoggerProvider[] _providers = new IProgressLoggerProvider[0];

        /// <summary>
        /// Enumerating yields whichever array was current when enumeration began.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IProgressLoggerProvider> Providers => _providers;

        public void AddProvider(IProgressLoggerProvider provider)
        {
            if (provider == null)
                throw new ArgumentNullException(nameof(provider));

            var tc = _providers;

            // Builds a copy with the provider appended and swaps it in only if the field still
            // holds current; otherwise tc receives the newer array and the loop retries.
            // Duplicates are not rejected.
            while (true)
            {
                var current = tc;
                tc = Interlocked.CompareExchange(ref _providers, current.Concat(new[] { provider }).ToArray(), current);
                if (tc == current)
                    break;
            }
        }

        public void Dispose()
        {
            foreach (var provider in _providers)
            {
                provider.Dispose();
            }
        }
    }
}
