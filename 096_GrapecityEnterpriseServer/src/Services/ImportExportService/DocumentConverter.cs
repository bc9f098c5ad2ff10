/*
 * Turns stored documents into ExportDocument2 export records. Convert first rebuilds an in-memory
 * category tree from the tags that are neither personal nor favorites, and optionally loads ACL
 * entries for the batch. Each document is then converted lazily. Its thumbnail link is rewritten
 * to a placeholder and recorded in ResourceUrls, and its tags become root-first category chains.
 * When permissions are kept, its non-administrator, non-user role grants become Permission
 * entries. The session must stay usable while the result is enumerated, because each document's
 * tags are queried at that time.
 */
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    internal class DocumentConverter
    {
        /// <summary>
        /// Node of the category tree. Parent is null for a root, or for a tag whose parent was
        /// filtered out.
        /// </summary>
        private class CategoryDTO
        {
            public string Name { get; set; }

            public CategoryDTO Parent { get; set; }
        }

        private readonly IStorageSession session;
        private readonly IServiceProvider service;
        /// <summary>
        /// Maps a tag id to its category node; InitCategories fills it and ConvertOne reads it.
        /// </summary>
        private readonly Dictionary<string, CategoryDTO> map = new Dictionary<string, CategoryDTO>();
        /// <summary>
        /// Maps a document id to (module, resource id, generated key) for each thumbnail rewritten
        /// during conversion, so the caller can export the referenced resource under that key.
        /// </summary>
        private readonly Dictionary<string, (string, string, string)> resourceUrls = new Dictionary<string, (string, string, string)>();

        public DocumentConverter(IStorageSession session, IServiceProvider service)
        {
            this.session = session;
            this.service = service;
        }

        public Dictionary<string, (string, string, string)> ResourceUrls => resourceUrls;

        /// <summary>
        /// Returns true only when the node is created by this call; an existing node is returned
        /// with false.
        /// </summary>
        private bool GetOrAdd(Envelope<Tag> tag, out CategoryDTO category)
        {
            if (!this.map.TryGetValue(tag.Id, out category))
            {
                category = new CategoryDTO()
                {
                    Name = tag.Value.Name
                };
                this.map[tag.Id] = category;
                return true;
            }
            else
            {
                return false;
            }
        }

        private void BuildTagTree(Dictionary<string, Envelope<Tag>> tags, Envelope<Tag> tag)
        {
            // Stopping when the node already exists means each tag is built once, even when it is
            // reached again as some other tag's parent.
            if (!GetOrAdd(tag, out var item)) return;

            var parentId = tag.Value.ParentId;
            if (!String.IsNullOrEmpty(parentId))
            {
                // A parent outside the loaded tags, such as a personal tag, leaves this node as a
                // root.
                if (!tags.ContainsKey(parentId)) return;

                var parent = tags[parentId];
                BuildTagTree(tags, parent);
                // After the recursive call the parent node surely exists, so this only fetches it.
                GetOrAdd(parent, out var parentItem);
                item.Parent = parentItem;
            }
        }

        private void InitCategories()
        {
            // Cleared so each Convert call starts from the current tags.
            this.map.Clear();
            var tags = this.session.Query<Tag>().Where(p => !p.Value.IsPersonal && !p.Value.IsFavorites).ToDictionary(p => p.Id);
            foreach (var tag in tags.Values)
            {
                BuildTagTree(tags, tag);
            }
            tags.Clear();
            tags = null;
        }

        private static readonly Regex resourceRegex = new Regex("api/resource/(?<module>[^/]*)/(?<resourceId>[^/]*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// As an iterator, nothing here runs, InitCategories included, until the result is
        /// enumerated. With ignorePermissions left true, no ACL lookup is done and CreatedBy stays
        /// null.
        /// </summary>
        public IEnumerable<ExportDocument2> Convert(IEnumerable<Envelope<Document>> documents, bool ignorePermissions = true)
        {
            InitCategories();
            var idList = documents.Select(p => p.Id);
            var aclDict = ignorePermissions ? null : this.session.GetAclEntriesTable<Document>(e => idList.Contains(e.Id));
            foreach (var item in documents)
            {
                yield return ConvertOne(item, aclDict, ignorePermissions);
            }
        }

        private ExportDocument2 ConvertOne(Envelope<Document> document, IReadOnlyDictionary<string, IReadOnlyDictionary<string, Operations>> aclDict, bool ignorePermissions)
        {
            var result = new ExportDocument2
            {
                Id = document.Id,
                Title = document.Value.Title,
                DocumentType = document.Value.DocumentType,
                FileExt = document.Value.FileExt,
                ContentType = document.Value.ContentType,
                Description = document.Value.Description,
                IsResource = document.Value.IsResource,
                IsSystemReserved = document.Value.IsSystemReserved,
                CreatedBy = ignorePermissions ? null : document.CreatedBy,
                Categories = new List<Category>(),
                Permissions = new List<Permission>()
            };

            {
                if (!string.IsNullOrEmpty(document.Value.Thumbnail))
                {
                    var match = resourceRegex.Match(document.Value.Thumbnail);
                    string resourceModule = null;
                    string resourceId = null;
                    if (match != null && match.Success)
                    {
                        if (match.Groups["module"].Success)
                        {
                            resourceModule = match.Groups["module"].Value;
                        }
                        if (match.Groups["resourceId"].Success)
                        {
                            resourceId = match.Groups["resourceId"].Value;
                        }
                    }

                    // Example: a thumbnail ".../api/resource/images/abc" yields module "images"
                    // and id "abc". An empty segment or no match leaves Thumbnail unset on the
                    // result.
                    if (!string.IsNullOrEmpty(resourceModule) && !string.IsNullOrEmpty(resourceId))
                    {
                        string resourceKey = Guid.NewGuid().ToString();
                        result.Thumbnail = $"$$Resource/{ResourceType.Attachment}/{resourceKey}.{resourceModule}";
                        resourceUrls.Add(result.Id, (resourceModule, resourceId, resourceKey));
                    }
                }
            }

            var docTags = session.Query<DocumentTag>().Where(p => p.Value.DocumentId == document.Id);

            foreach (var tag in docTags)
            {
                if (map.TryGetValue(tag.Value.TagId, out var tagItem))
                {
                    var category = new Category()
                    {
                        Name = tagItem.Name
                    };

                    // Walks up from the tagged node, wrapping the previous chain at each step.
                    // Example: with Reports > Sales > Q1 and a document tagged Q1, the result is
                    // Reports{Next=Sales{Next=Q1}}.
                    while (tagItem.Parent != null)
                    {
                        tagItem = tagItem.Parent;
                        category = new Category()
                        {
                            Name = tagItem.Name,
                            Next = category
                        };
                    }

                    result.Categories.Add(category);
                }
            }

            if (!ignorePermissions)
            {
                // A document missing from the ACL table gets no permissions.
                if (aclDict.TryGetValue(document.Id, out var actions))
                {
                    foreach (var entry in actions.Where(o => o.Key != "Administrator" && !Roles.IsUserRole(o.Key)))
                    {
                        result.Permissions.Add(new Permission()
                        {
                            Role = entry.Key,
                            Operations = entry.Value.ToStringValue()
                        });
                    }
                }
            }

            return result;
        }
    }
}
