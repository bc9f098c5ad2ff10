using System.ComponentModel.DataAnnotations;

namespace Grapecity.Enterprise.Server.Storage
{
    /// <summary>
    /// Id is 0, so a default value means the check uses Id.
    /// </summary>
    public enum ExistenceValidationKeyType
    {
        /// <summary>
        /// 使用ID属性鉴定是否存在
        /// </summary>
        Id,
        /// <summary>
        /// 使用Name属性鉴定是否存在
        /// </summary>
        Name,
        /// <summary>
        /// The name lookup carries the extended document info.
        /// </summary>
        ExtendedDocumentInfo = Name,
        /// <summary>
        /// The id lookup carries the document stream.
        /// </summary>
        DocumentContent = Id
    }
}
