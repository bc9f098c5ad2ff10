/*
 * Immutable descriptor of a document type whose constructor normalizes its inputs. Key, name and
 * description are required. A missing base key, icon class, file type list or content type list
 * becomes an empty value. The file and content type sequences are copied into read-only lists, so
 * later changes to the caller's sequences are not seen here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Plugins
{
    /// <summary>
    /// Descriptor for specific document type handled by one of backend plug-ins.
    /// </summary>
    public sealed class DocumentType
    {
        public DocumentType(string key, string name, string description, string iconCssClass,  IEnumerable<string> fileTypes = null, IEnumerable<string> contentTypes = null, string baseDocumentTypeKey = "", bool containsResource = false, List<string> customPermissions = null)
        {
            Key = key ?? throw new ArgumentNullException(nameof(key));
            BaseDocumentTypeKey = baseDocumentTypeKey ?? "";
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Description = description ?? throw new ArgumentNullException(nameof(description));
            IconCssClass = iconCssClass ?? string.Empty;
            // FixupExt prefixes a dot to every non-blank entry, so "pdf" becomes ".pdf" and ".pdf"
            // becomes "..pdf"; null or whitespace entries pass through unchanged.
            KnownFileTypes = (fileTypes ?? Enumerable.Empty<string>()).Select(FixupExt).ToList().AsReadOnly();
            KnownContentTypes = (contentTypes ?? Enumerable.Empty<string>()).ToList().AsReadOnly();
            ContainsResource = containsResource;
            // Unlike the other collections, this list is kept by reference and stays null when not
            // given.
            this.CustomPermissions = customPermissions;

            string FixupExt(string ext)
            {
                if (!string.IsNullOrWhiteSpace(ext))
                {
                    return "." + ext;
                }
                return ext;
            }
        }

        /// <summary>
        /// Document type key;
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// Empty string, never null, when no base type is given.
        /// </summary>
        public string BaseDocumentTypeKey { get; }

        
        public string Name { get; }

        /// <summary>
        /// Document type description;
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// CSS class of well known icon which could be used for this document type;
        /// </summary>
        public string IconCssClass { get; }

        /// <summary>
        /// Collection of file extensions known to belong to this document type.
        /// </summary>
        public IReadOnlyList<string> KnownFileTypes { get; }

        public IReadOnlyList<string> KnownContentTypes { get; }

        public bool ContainsResource { get; }

        public List<string> CustomPermissions { get; }
    }
}
