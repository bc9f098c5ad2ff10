/*
 * Provides helpers for documents and processes: file names and name validation, a tree of document
 * references with descendant counts, relabelling of DateTime values as local time, and a blocking
 * run of the dotnet CLI. GetReferenceTree loads the references from storage once, then builds
 * every subtree from that in-memory list via GetReferenceNodes, and finally fills in the counts
 * with CalculateDescendantCount.
 */
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace Grapecity.Enterprise.Server
{
    internal static class Utils
    {
        /// <summary>
        /// Accepts one or more characters, none of which is \ &lt; &gt; : ? / | * or a double
        /// quote, and rejects a leading dot; "report.rdl" matches, ".hidden" and "a/b" do not.
        /// Since "." does not match a newline, names containing one fail too.
        /// </summary>
        private static readonly Regex _isValidDocumentNameRegex = new Regex(@"^(?!\.)((?!(\\|<|>|:|\?|\/|\||\*|"")).)+$", RegexOptions.Compiled);

        public static string MakeFileName(this Document document)
        {
            // A missing leading dot is added to the extension: "pdf" and ".pdf" both give
            // "Title.pdf", while a null or empty extension gives "Title.".
            return document.Title + (!string.IsNullOrEmpty(document.FileExt) && document.FileExt.StartsWith(".")
                ? document.FileExt
                : "." + document.FileExt);
        }

        public static bool IsValidDocumentName(string name)
        {
            // The whitespace check rejects names such as "   ", which the regex alone would
            // accept.
            return !string.IsNullOrWhiteSpace(name) && _isValidDocumentNameRegex.IsMatch(name);
        }

        internal class ReferenceNode
        {
            public string Id { get; set; }
            public int Version { get; set; }

            public string ResourceName { get; set; }
            public string ResourceType { get; set; }

            public int DescendantCount { get; set; }
            public bool HasReadPermission { get; set; } = true;

            public List<ReferenceNode> Nodes { get; set; } = new List<ReferenceNode>();
        }

        /// <summary>
        /// Each tuple is (id, version, name, type) of a root document.
        /// </summary>
        public static List<ReferenceNode> GetReferenceTree(IStorageSession session, List<(string, int, string, string)> docs)
        {
            var result = new List<ReferenceNode>();

            var allRefsQ = session.Query<DocumentReference>();
            var allDocsQ = session.QueryRevision<Document>();

            // Only references whose target id and version exist as a document revision are kept,
            // and ToList loads them once so the recursion below works in memory.
            var allRefsWithDescendents = allRefsQ.Join(allDocsQ,
                dr => new { Id = dr.Value.RefId, Version = dr.Value.RefVersion },
                doc => new { Id = doc.RefId, Version = doc.Version },
                (dr, doc) => dr).ToList();

            foreach (var (docId, docVer, docName, docType) in docs)
            {
                result.Add(new ReferenceNode
                {
                    Id = docId,
                    ResourceName = docName,
                    ResourceType = docType,
                    Version = docVer,
                    Nodes = GetReferenceNodes(allRefsWithDescendents, docId, docVer)
                });
            }

            foreach (var node in result)
            {
                CalculateDescendantCount(node);
            }

            return result;
        }

        public static List<ReferenceNode> GetReferenceNodes(List<Envelope<DocumentReference>> allRefs, string id, int version)
        {
            // A reference is a child when its source document id and version equal the parent's;
            // each child is then expanded recursively in the same way.
            var nodes = allRefs.Where(r => r.Value.DocumentId == id && r.Value.DocumentVersion == version).Select(r => new ReferenceNode
            {
                Id = r.Value.RefId,
                Version = r.Value.RefVersion,
                ResourceName = r.Value.ResourceName,
                ResourceType = r.Value.ResourceType,
            }).ToList();

            if (nodes.Count > 0)
            {
                foreach (var node in nodes)
                {
                    node.Nodes = GetReferenceNodes(allRefs, node.Id, node.Version);
                }

                return nodes;
            }
            
            return new List<ReferenceNode>();
        }

        /// <summary>
        /// Each child counts as one plus its own descendants: a root with children A and B, where A
        /// has one child, gets 1+1+1 = 3. DescendantCount is written only for nodes that have
        /// children, so leaves keep their default 0.
        /// </summary>
        public static int CalculateDescendantCount(ReferenceNode node)
        {
            var count = 0;

            if (node.Nodes.Count > 0)
            {
                foreach (var item in node.Nodes)
                {
                    count++;
                    count += CalculateDescendantCount(item);
                }
                node.DescendantCount = count;
            }

            return count;
        }

        public static DateTime FixToLocalTime(this DateTime time)
        {
            if (time.Kind == DateTimeKind.Local)
            {
                return time;
            }
            else
            {
                // The ticks are kept and only the Kind changes, so 10:00 UTC becomes 10:00 local
                // with no conversion; Unspecified values are relabelled the same way.
                return new DateTime(time.Ticks, DateTimeKind.Local);
            }
        }

        public static DateTime? FixToLocalTime(this DateTime? time)
        {
            if (time == null)
            {
                return null;
            }
            else
            {
                return FixToLocalTime(time.Value);
            }
        }

        /// <summary>
        /// Runs the dotnet CLI with the given arguments and blocks until it exits, without reading
        /// its exit code or output.
        /// </summary>
        public static void ExecuteDotnetCoreProcess(params string[] args)
        {
            var process = new Process();
            var startInfo = new ProcessStartInfo();
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.FileName = "dotnet";
            foreach (var arg in args)
            {
                // ArgumentList passes each entry as a separate argument with its own quoting, and
                // null entries become empty arguments.
                startInfo.ArgumentList.Add(arg ?? "");
            }
            process.StartInfo = startInfo;
            process.Start();
            process.WaitForExit();
        }
    }
}
