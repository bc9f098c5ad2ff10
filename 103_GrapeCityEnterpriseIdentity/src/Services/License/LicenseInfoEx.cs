/*
 * Defines data-contract types for license information read from JSON. Only members marked
 * DataMember take part, so fromJson leaves Version and SerialKeyEx.LicenseItemInfo at their
 * defaults.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    [DataContract]
    public class LicenseInfoEx
    {
        [DataMember]
        public SerialKeyEx SerialKey { get; set; }

        [DataMember]
        public virtual string ComputerName { get; set; }

        /// <summary>
        /// Raetan的目标版本
        /// </summary>
        public Version Version { get; set; }

        [DataMember]
        public virtual string VersionString { get; set; }

        /// <summary>
        /// 发布版本拥有这个字段
        /// 非发布版本为NULL
        /// </summary>
        [DataMember]
        public string OSID { get; set; }

        [DataMember]
        public string Credential { get; set; }


        /// <summary>
        /// 使用JSON格式反序列化LicenseInfo
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static LicenseInfoEx fromJson(byte[] data)
        {
            // Malformed input makes ReadObject throw; the stream is disposed either way.
            var ser = new DataContractJsonSerializer(typeof(LicenseInfoEx));
            using (var stream = new MemoryStream(data))
            {
                var liEx = (LicenseInfoEx)ser.ReadObject(stream);
                return liEx;
            }
        }
    }



    [DataContract]
    public class SerialKeyEx
    {
        private string _key = "";

        [Key]
        [DataMember]
        public string Key
        {
            get => _key;
            // Any null that is assigned is stored as "", so reading Key after a set never returns
            // null.
            set => _key = value ?? "";
        }

        /// <summary>
        /// Serialized under the JSON name "KeyType", not "ProductNumber".
        /// </summary>
        [Required]
        [DataMember(Name = "KeyType")]
        public virtual int ProductNumber { get; set; }

        [DataMember]
        public string ExtendInfos { get; set; }


        /// <summary>
        /// 由ProductNumber和ExtendInfos生成
        /// </summary>
        public LicenseItemInfo LicenseItemInfo { get; set; }


        public SerialKeyEx() { }
    }
}
