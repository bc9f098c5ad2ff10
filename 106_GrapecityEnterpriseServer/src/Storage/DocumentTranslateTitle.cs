using GrapeCity.Enterprise.Storage.Facade.Annotations;
using System;

namespace Grapecity.Enterprise.Server.Storage
{
    /// <summary>
    /// 文档标题和语言映射
    /// </summary>
    [CompositeIndex(true, nameof(Title), nameof(LanguageCode), nameof(DocId))]
    public class DocumentTranslateTitle
    {
        /// <summary>
        /// 网盘文档的ID   
        /// 设置为非自动创建索引，目前无法区分自动创建的普通索引和复合索引
        /// </summary>
        [Index(false)]
        [Required]
        public string DocId { get; set; }

        /// <summary>
        /// 翻译的语言CODE
        /// </summary>
        [Index(false)]
        [Required]
        public string LanguageCode { get; set; }

        /// <summary>
        /// 翻译的文档标题
        /// </summary>
        [Index(false)]
        [Required]
        [MaxLength(100)]
        public string Title { get; set; }

        /// <summary>
        /// 是否是当时文档标题的语言
        /// </summary>
        [Index(false)]
        public bool IsDefault { get; set; }
    }
}
