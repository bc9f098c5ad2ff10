/*
 * Carries the outcome of validating a document as one of two nested result types, either
 * ValidatedFile with its references, content type, document type and extra info, or
 * ValidationFailed with a list of error codes and messages. Callers build results only through the
 * MakeValid and MakeFail factories, which copy the given sequence into a list before storing it.
 * GuidedResourceRef wraps a ResourceRef with an optional document name and DbReference, and
 * ValidatedFile turns plain ResourceRefs into these wrappers. ValidationErrors holds server error
 * entries, whose codes sit at or below LastErrorNo.
 */
using Grapecity.Enterprise.Server.Storage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Plugins
{
    /// <summary>
    /// 文書のバリデーション情報
    /// </summary>
    public class ValidationContext
    {
        public string ContentType { get; }
        public string FileExtension { get; }

        public ValidationContext(string contentType, string fileExtension)
        {
            ContentType = contentType;
            FileExtension = fileExtension;
        }
    }

    /// <summary>
    /// DB 参照オブジェクト
    /// </summary>
    public class DbReference
    {
        /// <summary>
        /// Fetch する際のID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Fetch する際のリビジョン番号
        /// </summary>
        public int? Rev { get; set; }
    }

    /// <summary>
    /// 参照情報 (名前、DB 参照情報付き)
    /// </summary>
    public class GuidedResourceRef
    {
        /// <summary>
        /// Null when the one-argument constructor is used; DocumentName then falls back to
        /// Reference.ResourceName.
        /// </summary>
        private readonly string _documentName;

        /// <summary>
        /// 参照設定情報
        /// </summary>
        public ResourceRef Reference { get; }

        /// <summary>
        /// 文書名
        /// </summary>
        public string DocumentName => _documentName ?? Reference.ResourceName;

        /// <summary>
        /// Document を Fetch する DB 参照情報
        /// </summary>
        public DbReference DbReference { get; }

        /// <summary>
        /// Fennetix 内参照用オブジェクトの作成
        /// </summary>
        public GuidedResourceRef(ResourceRef reference)
        {
            // Only the reference is set, so DocumentName is the resource name and DbReference
            // stays null.
            this.Reference = reference;
        }

        /// <summary>
        /// Fennetix 内参照用オブジェクトの作成
        /// </summary>
        public GuidedResourceRef(ResourceRef reference, string documentName, DbReference dbRef)
        {
            // A null documentName still falls back to Reference.ResourceName; dbRef is kept as
            // given, including null.
            this.Reference = reference;
            this._documentName = documentName;
            this.DbReference = dbRef;
        }
    }

    /// <summary>
    /// 文書のバリデーション結果
    /// </summary>
    public abstract class ValidationResult
    {
        /// <summary>
        /// Derived from the runtime type, so any result that is not a ValidatedFile reports false.
        /// </summary>
        public bool IsValid => this is ValidatedFile;

        /// <summary>
        /// The private constructor lets only types nested in this class derive from it, which keeps
        /// the result to the two shown outcomes.
        /// </summary>
        private ValidationResult() { }

        /// <summary>
        /// 文書のバリデーション結果 (成功)
        /// </summary>
        /// <param name="references"></param>
        /// <param name="documentType"></param>
        /// <param name="contentType"></param>
        /// <param name="extendedDocumentInfo"></param>
        /// <returns></returns>
        public static ValidationResult MakeValid(IEnumerable<ResourceRef> references, string documentType, string contentType, object extendedDocumentInfo)
        {
            // ToList snapshots the sequence once, so later changes to the caller's collection do
            // not reach the result. Arguments go by position, so contentType goes before
            // documentType to match the ValidatedFile constructor.
            return new ValidatedFile(references.ToList().AsReadOnly(), contentType, documentType, extendedDocumentInfo);
        }

        /// <summary>
        /// 文書のバリデーション結果 (成功) 
        /// </summary>
        public static ValidationResult MakeValid(IEnumerable<GuidedResourceRef> guidedReferences, string documentType, string contentType, object extendedDocumentInfo)
        {
            // Same as the ResourceRef overload, but the wrappers keep their own document names and
            // DbReferences.
            return new ValidatedFile(guidedReferences.ToList().AsReadOnly(), contentType, documentType, extendedDocumentInfo);
        }

        /// <summary>
        /// 文書のバリデーション結果 (失敗)
        /// </summary>
        /// <param name="errors"></param>
        /// <returns></returns>
        public static ValidationResult MakeFail(IEnumerable<ValidationErrorInfo> errors)
        {
            // An empty error sequence still produces a ValidationFailed, so IsValid is false even
            // with no listed errors.
            return new ValidationFailed(errors.ToList());
        }

        /// <summary>
        /// 文書バリデーション結果 (成功)
        /// </summary>
        public class ValidatedFile : ValidationResult
        {
            /// <summary>
            /// 参照リスト
            /// </summary>
            [Obsolete("Use GuidedResourceRef instead")]
            public IReadOnlyList<ResourceRef> References => GuidedReferences.Select(dr => dr.Reference).ToList();
            /// <summary>
            /// The only stored list; the obsolete References builds a new list from it on every
            /// access.
            /// </summary>
            public IReadOnlyList<GuidedResourceRef> GuidedReferences { get; }
            public string ContentType { get;  }
            public string DocumentType { get; }
            public object ExtendedDocumentInfo { get; }

            /// <summary>
            /// Each ResourceRef is wrapped by the one-argument GuidedResourceRef constructor,
            /// giving no document name override and a null DbReference.
            /// </summary>
            public ValidatedFile(IReadOnlyList<ResourceRef> references, string contentType, string documentType, object extendedDocumentInfo)
                : this(references.Select(r => new GuidedResourceRef(r)).ToList(), contentType, documentType, extendedDocumentInfo)
            { }

            public ValidatedFile(IReadOnlyList<GuidedResourceRef> guidedReferences, string contentType, string documentType, object extendedDocumentInfo)
            {
                // Stored as given, without a copy.
                GuidedReferences = guidedReferences;
                ContentType = contentType;
                DocumentType = documentType;
                ExtendedDocumentInfo = extendedDocumentInfo;
            }
        }

        /// <summary>
        /// 文書バリデーション結果 (失敗)
        /// </summary>
        public class ValidationFailed : ValidationResult
        {
            /// <summary>
            /// バリデーション失敗情報リスト
            /// </summary>
            public IReadOnlyList<ValidationErrorInfo> ValidationErrors { get; }
            public ValidationFailed(IReadOnlyList<ValidationErrorInfo> validationErrors)
            {
                // Stored as given; MakeFail passes a freshly copied list.
                ValidationErrors = validationErrors;
            }
        }
    }

    /// <summary>
    /// バリデーション失敗情報(エラー番号+メッセージ)
    /// </summary>
    public struct ValidationErrorInfo
    {
        /// <summary>
        /// As a struct, default(ValidationErrorInfo) has Code 0 and a null Message.
        /// </summary>
        public ValidationErrorInfo(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; }
        public string Message { get; }
    }

    /// <summary>
    /// バリデーション失敗情報(エラー番号定義)
    /// </summary>
    /// <remarks>
    /// サーバの標準エラー用の番号を指定する場合はこのクラスのフィールドを利用してください。
    /// </remarks>
    public static class ValidationErrors
    {
        /// <summary>
        /// サーバのリザーブ番号の上限。プラグイン固有のエラーには使われません。
        /// </summary>
        public const int LastErrorNo = 2000;

		/// <summary>
		/// 無効なファイル
		/// </summary>
		public readonly static ValidationErrorInfo InvalidContent = new ValidationErrorInfo(1002,
			"Invalid file content");
    }
}
