/*
 * Holds one file of a language package as raw bytes, tied to the package id and language code
 * through indexed columns, with a target key.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using System;

namespace Grapecity.Enterprise.Server.Storage
{
    public class LanguagePackageFile : ICloneable
    {
        [Index(false)]
        public string LanguagePackageId { get; set; }

        [Index(false)]
        public string LanguageCode { get; set; }

        public string TargetKey { get; set; }

        public byte[] Data { get; set; }

        /// <summary>
        /// Data is copied by reference, so the clone and the original share one byte array and a
        /// write into either buffer shows in both.
        /// </summary>
        public object Clone()
        {
            LanguagePackageFile file = new LanguagePackageFile
            {
                LanguagePackageId = this.LanguagePackageId,
                LanguageCode = this.LanguageCode,
                TargetKey = this.TargetKey,
                Data = this.Data
            };
            return file;
        }
    }
}
