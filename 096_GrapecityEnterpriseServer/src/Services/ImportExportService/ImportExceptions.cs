/*
 * Exception types thrown while importing an archive. Several build their message from the
 * argument, and ImportServiceException carries a structured ImportError instead of a message.
 */
using System;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    /// <summary>
    /// 引用的文档在归档包中不存在，无法导入
    /// </summary>
    public class AttachmentNotFoundException : Exception
    {
        /// <summary>
        /// 缺失的文档列表
        /// </summary>
        public string[] NotFounds { get; set; }
    }

    /// <summary>
    /// manifest 文件解析失败
    /// </summary>
    public class ParseManifestException : Exception
    {
        /// <summary>
        /// Keeps the original parse failure as the inner exception, with its details.
        /// </summary>
        public ParseManifestException(Exception innerException) : base("The contents of the manifest file are invalid", innerException)
        {

        }
    }

    public class ManifestBrokenException : Exception
    {
        public ManifestBrokenException() : base("The manifest file has broken")
        {

        }
    }

    /// <summary>
    /// 导入异常
    /// </summary>
    public class ImportServiceException : Exception
    {
        /// <summary>
        /// Uses the base parameterless constructor, so Message is the framework default and the
        /// detail is in Error.
        /// </summary>
        public ImportServiceException(ImportError error)
        {
            Error = error;
        }

        public ImportError Error { get; }
    }

    public class NotSupportedShareDocumentTypeException : Exception
    {
        /// <summary>
        /// The type is concatenated into the message. For example, type "X" gives "Don't allow
        /// sharing of X documents to organizations".
        /// </summary>
        public NotSupportedShareDocumentTypeException(string type) : base(
            "Don't allow sharing of " + type + " documents to organizations")
        { }
    }

    public class NotSupportedDataSourceTypeException : Exception
    {
        public NotSupportedDataSourceTypeException(string type) : base(
            "Don't allow patching " + type + " data source")
        { }
    }

    public class InvalidDocumentPrefixOrSuffixException : Exception
    {
        /// <summary>
        /// The name is appended as given; a null name leaves the message ending after the colon.
        /// </summary>
        public InvalidDocumentPrefixOrSuffixException(string name) : base(
            "Invalid document name prefix/suffix: " + name)
        { }
    }
}
