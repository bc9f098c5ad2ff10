/*
 * Defines upload file states as flags, and the kinds of source used to resolve linked resources.
 */
using System;

namespace Grapecity.Enterprise.Server.Storage
{
    [Flags]
    public enum FileState
    {
        None = 0,
        Uploading = 1 << 0,
        Uploaded = 1 << 1,

        /// <summary>
        /// Composite states carry their prerequisite bits: Validated is 4+2=6, Invalid 8+6=14 and
        /// Valid 16+6=22, so HasFlag(Uploaded) and HasFlag(Validated) are true for both Invalid and
        /// Valid.
        /// </summary>
        Validated = (1 << 2) + Uploaded,
        Invalid = (1 << 3) + Validated,
        Valid = (1 << 4) + Validated
    }

    public enum ResolvePriority
    {
        /// <summary>通过 type db=true 解析出对应的关联资源</summary>
        DbDocType,

        /// <summary>通过 name db=true 解析出对应的关联资源</summary>
        DbName,

        SessionDocType,

        SessionName,

        /// <summary>资源为云系统数据库中已保存的资源</summary>
        DbDirectWithoutRev,

        /// <summary>资源为云系统数据库中已保存的资源</summary>
        DbDirect
    }
}
