/*
 * The storage form of a ValidatedFile: plugin, document type, actions, resolved and unresolved
 * resources, errors, warnings and extended document info, held as plain properties or nested
 * models. ToValidatedFile rebuilds the ValidatedFile by converting each nested list back.
 * FromValidatedFile goes the other way, so the two methods must cover the same fields. The whole
 * model is serialized as JSON inside UploadSessionValidatedFileContent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services.UploadService;

namespace Grapecity.Enterprise.Server.Storage
{
    public class UploadSessionValidatedFileModel
    {
        public string AssociatedPlugin { get; set; }
        public string DocumentType { get; set; }

        /// <summary>
        /// Both are nullable, and a null value passes through the conversions unchanged.
        /// </summary>
        public DocumentAction? AvailableActions { get; set; }
        public DocumentAction? Action { get; set; }

        public List<UploadSessionResolvedResourceModel> ResolvedResources { get; set; }
        public List<UploadSessionGuidedResourceModel> UnresolvedResources { get; set; }

        public List<UploadSessionErrorModel> Errors { get; set; }
        public List<UploadSessionErrorModel> Warnings { get; set; }
        /// <summary>
        /// Kept as an opaque string; this model never parses it.
        /// </summary>
        public string ExtendedDocumentInfo { get; set; }
        /// <summary>
        /// 用于前端识别 ExtendedDocumentInfo 数据的类型
        /// </summary>
        public string ExtendedDocumentInfoType { get; set; }

        /// <summary>
        /// Starting with empty lists lets ToValidatedFile run on a freshly built object. If
        /// deserialized JSON sets one of the lists to null, ToValidatedFile throws.
        /// </summary>
        public UploadSessionValidatedFileModel()
        {
            ResolvedResources = new List<UploadSessionResolvedResourceModel>();
            UnresolvedResources = new List<UploadSessionGuidedResourceModel>();
            Errors = new List<UploadSessionErrorModel>();
            Warnings = new List<UploadSessionErrorModel>();
        }

        public ValidatedFile ToValidatedFile()
        {
            // Each nested list is converted element by element and materialized with ToList before
            // the constructor call.
            List<GuidedResourceRef> unresolved = this.UnresolvedResources.Select(r => r.ToGuidedResourceRef()).ToList();
            List<ResolvedResourceRef> resolvedResources = this.ResolvedResources.Select(r => r.ToResolvedResourceRef()).ToList();
            List<UploadException> errors = this.Errors.Select(e => e.ToUploadException()).ToList();
            List<UploadException> warnings = this.Warnings.Select(e => e.ToUploadException()).ToList();

            // Arguments follow the constructor's positional order: the extended info type comes
            // before the info, and warnings come last. Swapping two string arguments would still
            // compile.
            var vf = new ValidatedFile(this.AssociatedPlugin, this.DocumentType, unresolved, resolvedResources, errors,
                this.ExtendedDocumentInfoType, this.ExtendedDocumentInfo, this.AvailableActions, this.Action, warnings);

            return vf;
        }

        /// <summary>
        /// Every list on the ValidatedFile must be non-null. Each is copied into a new list of
        /// models, so later changes to the file's lists don't reach this model.
        /// </summary>
        public static UploadSessionValidatedFileModel FromValidatedFile(ValidatedFile file)
        {
            return new UploadSessionValidatedFileModel()
            {
                AssociatedPlugin = file.AssociatedPlugin,
                DocumentType = file.DocumentType,
                AvailableActions = file.AvailableActions,
                Action = file.Action,
                ResolvedResources = file.ResolvedResourceRefs.Select(r => UploadSessionResolvedResourceModel.FromResolvedResourceRef(r)).ToList(),
                UnresolvedResources = file.UnresolvedReferences.Select(r => UploadSessionGuidedResourceModel.FromGuidedResourceRef(r)).ToList(),
                Errors = file.Errors.Select(e => UploadSessionErrorModel.FromUploadException(e)).ToList(),
                Warnings = file.Warnings.Select(e => UploadSessionErrorModel.FromUploadException(e)).ToList(),
                ExtendedDocumentInfoType = file.ExtendedDocumentInfoType,
                ExtendedDocumentInfo = file.ExtendedDocumentInfo
            };
        }

    }
}
