/*
 * Keeps string key and value pairs describing an external user; lookup, removal and update all
 * match keys ignoring case. A value can hold several entries joined by semicolons, which
 * GetValuesAsync splits apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalIdentityProvider
{
    public class DefaultExternalUserContext : IExternalUserContext
    {
        private const char DefaultDelimiter = ';';

        private readonly IDictionary<string, string> _context;

        public DefaultExternalUserContext(Dictionary<string, string> context)
        {
            // Without a dictionary, a new case-insensitive one is made; a passed dictionary is
            // kept itself, with its own comparer, so it and this context share later changes.
            _context = context == null ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) : context;
        }

        private void CheckContextKey(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("Argument can not be empty.", nameof(key));
        }

        public void AddContext(string key, string value)
        {
            CheckContextKey(key);
            _context.Add(key, value);
        }

        public void RemoveContext(string key)
        {
            CheckContextKey(key);
            // A copied list is walked so entries can be removed inside the loop; with a
            // case-sensitive dictionary, every key differing only in case is removed.
            foreach (var item in _context.ToList())
            {
                if (item.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
                    _context.Remove(item);
            }
        }

        public void UpdateContext(string key, string value)
        {
            CheckContextKey(key);
            foreach (var item in _context)
            {
                if (item.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    _context.Remove(item);
                    _context.Add(key, value);
                    // Stopping right after the change avoids enumerating a modified dictionary
                    // further; when no key matches, nothing is added.
                    break;
                }
            }
        }

        public IEnumerable<string> Keys => _context.Keys;

        public Task<string> GetValueAsync(string key)
        {
            CheckContextKey(key);
            return Task.Run(() =>
            {
                // The match is found ignoring case and the stored key is used for the indexer,
                // so a case-sensitive dictionary still returns the value when only the case
                // differs.
                var storedKey = _context.Keys.FirstOrDefault(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
                return storedKey != null ? _context[storedKey] : string.Empty;
            });
        }

        public async Task<IEnumerable<string>> GetValuesAsync(string key)
        {
            CheckContextKey(key);
            // "a;b" yields "a" and "b"; a missing key gives an empty string and so one empty
            // entry.
            return (await GetValueAsync(key)).Split(DefaultDelimiter);
        }
    }
}
