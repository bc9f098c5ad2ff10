/*
 * A per-file record within an upload session. The required, indexed SessionId ties each file to
 * its session. The record also keeps the file's name, content type, size, state and document type.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using System;

namespace Grapecity.Enterprise.Server.Storage
{
    public class UploadSessionFileInfo
    {
        [Required]
        [Index(false)]
        public string SessionId { get; set; }

        public string Name { get; set; }
        public string ContentType { get; set; }
        /// <summary>
        /// Length is a long, so sizes beyond the int range fit.
        /// </summary>
        public long Length { get; set; }

        public FileState State { get; set; }

        /// <summary>
        /// 用于显示图标及部分转换使用
        /// </summary>
        public string AssociatedPlugin { get; set; }

        public string DocumentType { get; set; }

        /// <summary>
        /// 用户选择的操作类型
        /// </summary>
        public DocumentAction? Action { get; set; }

        /// <summary>
        /// 如果是文档覆盖，则记录被覆盖的文档ID
        /// </summary>
        public string ExistingId { get; set; }
    }
}
