/*
 * Exposes a ValidatedFile through IValidatedFile as a thin view: every member reads or writes the
 * wrapped object, so an Action set here shows on both.
 */
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    public class ValidFile : IValidatedFile
    {
        private ValidatedFile _file { get; }

        public string AssociatedPlugin => _file.AssociatedPlugin;

        public DocumentAction? Action { get => _file.Action; set => _file.Action = value; }

        public DocumentAction? AvailableActions { get => _file.AvailableActions; set => _file.AvailableActions = value; }

        /// <summary>
        /// Lists only resolved references, unlike ValidatedFile.References, which also appends
        /// unresolved ones.
        /// </summary>
        public IEnumerable<GuidedResourceRef> References => ResolvedResourceRefs.Select(r => r.ResourceRef);

        public IEnumerable<ResolvedResourceRef> ResolvedResourceRefs => _file.ResolvedResourceRefs;

        public IEnumerable<UploadException> Warnings => _file.Warnings;

        /// <summary>
        /// Stores the given object as is, without checks or copying.
        /// </summary>
        public ValidFile(ValidatedFile validatedFile)
        {
            _file = validatedFile;
        }
    }
}
