/*
 * Describes a resource type and the document types it covers, rejecting an empty name or an empty
 * document-type list at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Plugins
{
    /// <summary>
    /// Descriptor for specific resource type handled by one of backend plug-ins.
    /// </summary>
    public sealed class ResourceDescriptor
    {
        public string Name { get; }

        public IEnumerable<string> DocumentTypes { get; }

        public int Order { get; set; }

        public string IconCssClass { get; set; }

        public string Color { get; set; }

        public ResourceDescriptor(string name, IEnumerable<string> documentTypes)
        {

            if (string.IsNullOrEmpty(name))
            {
                // The parameter name is passed as the exception message, not as ParamName.
                throw new ArgumentException(nameof(name));
            }

            if (documentTypes == null || !documentTypes.Any())
            {
                throw new ArgumentException(nameof(documentTypes));
            }

            this.Name = name;
            // Stored as given, not copied; Any() above has already enumerated it once.
            this.DocumentTypes = documentTypes;
        }
    }
}
