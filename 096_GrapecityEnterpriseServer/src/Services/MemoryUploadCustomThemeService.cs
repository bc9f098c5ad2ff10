/*
 * Keeps theme upload sessions and theme update records in process memory, in two static expiring
 * dictionaries shared by every instance of the service, each entry kept for 30 minutes after it is
 * added. Upload contexts are made by CreateContext, hold their CSS streams and snapshot in memory,
 * and are found again by session id through TryGetContext, which returns the same object that was
 * added. When an upload entry expires, its callback closes the context's streams and drops its
 * data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Services
{
    internal class MemoryUploadCustomThemeService : IUploadCustomThemeService
    {
        public void Add(IUploadThemeContext context)
        {
            // The callback gets the expired value as an object; a context not built by
            // CreateContext casts to null, and ClearContext then does nothing.
            _cache.Add(context.SessionId, context, (id, a, reason) =>
            {
                ClearContext(a as UploadThemeContext);

                return;
            }, TimeSpan.FromMinutes(30));
        }

        public void Add(UpdateThemeContext context)
        {
            // Keyed by the update id, so TryGetUpdateContext must be given that id even though its
            // parameter is named for a session.
            _cache2.Add(context.Id, context, TimeSpan.FromMinutes(30));
        }

        public IUploadThemeContext CreateContext(string className, string version, ThemeVariables themeVariables)
        {
            return new UploadThemeContext { ClassName = className, Version = version, ThemeVariables = themeVariables };
        }

        public void Remove(IUploadThemeContext context)
        {
            // Contents are cleared only when this call actually removed the entry, so a context
            // that was never added, or already expired, is left untouched here.
            if (_cache.Remove(context.SessionId))
            {
                context.ClearContents();
            }
        }

        public void Remove(UpdateThemeContext context)
        {
            _cache2.Remove(context.Id);
        }

        public bool TryGetContext(string sessionId, out IUploadThemeContext context)
        {
            context = null;

            if (_cache.TryGetValue(sessionId, out IUploadThemeContext contextImple))
            {
                context = contextImple;
                return true;
            }

            return false;
        }

        public bool TryGetUpdateContext(string sessionId, out UpdateThemeContext context)
        {
            return _cache2.TryGetValue(sessionId, out context);
        }

        public void Update(UpdateThemeContext context)
        {

        }
        private class UploadThemeContext : IUploadThemeContext
        {
            /// <summary>
            /// Each new context gets a fresh GUID string, which becomes its key in the upload
            /// cache.
            /// </summary>
            public string SessionId { get; set; } = Guid.NewGuid().ToString();

            public string ClassName { get; set; }

            public ThemeVariables ThemeVariables { get; set; }

            public string Version { get; set; }

            internal Dictionary<string, MemoryStream> Archives { get; set; } = new Dictionary<string, MemoryStream>();


            internal MemoryStream Snapshot { get; set; }

            public void AddCssFileStream(string name, MemoryStream stream)
            {
                // Dictionary.Add throws on a duplicate key, so each CSS file name can be added
                // only once per context.
                Archives.Add(name, stream);
            }

            public void ClearContents()
            {
                if (Archives != null)
                {
                    Archives.Clear();
                    Archives = null;
                }

                if (Snapshot != null)
                {
                    Snapshot = null;
                }
            }

            public IEnumerable<(string, MemoryStream)> GetCssFileStreams(Predicate<string> predicate = null)
            {
                // With no predicate every stored name and stream pair is returned; the filter and
                // projection run lazily, when the caller enumerates.
                IEnumerable<KeyValuePair<string, MemoryStream>> enumerable = Archives.AsEnumerable();

                if (predicate != null)
                {
                    enumerable = enumerable.Where((p) =>
                    {
                        return predicate(p.Key);
                    });
                }

                return enumerable.Select((p) => (p.Key, p.Value));
            }

            public MemoryStream GetSnapshot()
            {
                return Snapshot;
            }

            public void SetSnapshot(MemoryStream stream)
            {
                Snapshot = stream;
            }

            public bool TryGetCssFileStream(string name, out MemoryStream stream)
            {
                return Archives.TryGetValue(name, out stream);
            }
        }
        /// <summary>
        /// Static, so contexts added through one service instance are visible through any other in
        /// the same process.
        /// </summary>
        private static ExpirationDictionary <string, IUploadThemeContext> _cache = new ExpirationDictionary<string, IUploadThemeContext>();
        private static ExpirationDictionary<string, UpdateThemeContext> _cache2 = new ExpirationDictionary<string, UpdateThemeContext>();

        private void ClearContext(UploadThemeContext context)
        {
            if (context != null)
            {
                context.ClassName = null;
                context.Version = null;
                context.ThemeVariables = null;

                // Closes every CSS stream before emptying the dictionary, whereas ClearContents
                // only drops the references.
                foreach (MemoryStream stream in context.Archives.Values)
                {
                    stream.Close();
                }

                context.Archives.Clear();

                if (context.Snapshot != null)
                {
                    context.Snapshot.Close();
                    context.Snapshot = null;
                }
            }
        }
    }
}
