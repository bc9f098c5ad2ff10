/*
 * Defines the data of an import/export manifest, which holds reference nodes, exported documents
 * and settings and is serialized with Newtonsoft.Json. Reference nodes form a graph through nested
 * References and lists of reverse ids. CircularRefEdges keeps a stack of (start, stop) edges while
 * that graph is walked, and each Append returns a scope whose disposal removes the edges it
 * pushed.
 */
using Grapecity.Enterprise.Server.Storage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    public class Manifest
    {
        public List<Reference> Refs { get; set; } = new List<Reference>();
        public List<ExportDocument2> Docs { get; set; } = new List<ExportDocument2>();
        public List<Setting> Sets { get; set; } = new List<Setting>();
    }

    public class Reference
    {
        public string Id { get; set; }

        /// <summary>
        /// Marked with JsonIgnore, so this flag is left out when the manifest is serialized.
        /// </summary>
        [JsonIgnore]
        public bool BeReferenced { get; set; }

        public List<Reference> References { get; } = new List<Reference>();

        public List<string> ReverseReferenced { get; } = new List<string>();

        public bool? SelfReferenced { get; set; }
    }

    internal class CircularRefEdges
    {
        private readonly Stack<(string, string)> _stack;

        public CircularRefEdges()
        {
            _stack = new Stack<(string, string)>();
        }

        /// <summary>
        /// Pushes one edge per stop. For example, start "a" with stops ["b","c"] pushes (a,b) and
        /// then (a,c), and the returned scope pops 2 entries. Scopes must be disposed in reverse
        /// order of creation, because popping removes whatever is on top.
        /// </summary>
        public IDisposable Append(string start, IEnumerable<string> stops)
        {
            int stepCount = 0;
            foreach (var stop in stops)
            {
                _stack.Push((start, stop));
                stepCount++;
            }

            return new Step(_stack, stepCount);
        }

        private class Step : IDisposable
        {
            private bool disposedValue;
            private readonly Stack<(string, string)> stack;
            private readonly int count;
            public Step(Stack<(string, string)> stack, int count)
            {
                this.stack = stack;
                this.count = count;
            }

            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        // Pops exactly count entries. A second Dispose does nothing because
                        // disposedValue is already set.
                        int c = 0;
                        while (c++ < count)
                        {
                            stack.Pop();
                        }
                    }
                    disposedValue = true;
                }
            }

            public void Dispose()
            {
                // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
                Dispose(disposing: true);
            }
        }

        public IEnumerable<string> GetReverseReferenceIds(string stop)
        {
            // This query is deferred: the stack is read only when the result is enumerated, with
            // the newest edge first. Enumerating it while Append or Dispose changes the stack
            // would fail.
            return _stack.Where(s => s.Item2 == stop).Select(s => s.Item1);
        }
    }

    public class ExportDocument2 : ExportDocument
    {
        [JsonIgnore]
        public string OriginalName { get; set; }

        public string CreatedBy { get; set; }

        public List<Category> Categories { get; set; }

        public List<Permission> Permissions { get; set; }

        public string Thumbnail { get; set; }

        public ExistenceValidationResult ExistenceValidationResult { get; set; }
    }

    public class Category
    {
        public string Name { get; set; }

        /// <summary>
        /// Each category links to the next, so the chain ends where Next is null.
        /// </summary>
        public Category Next { get; set; }
    }

    public class Permission
    {
        public string Role { get; set; }

        public string Operations { get; set; }
    }
}
