/*
 * Serializable snapshot of an import's lists and statuses, converted to and from ImportContext,
 * with Attachments and DocumentResources held as plain string lists.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Grapecity.Enterprise.Server.Storage;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    public class ImportContext2
    {
        private int _status;
        private int _settingStatus;
        public List<Reference> Refs { get; set; }

        public List<ExportDocument2> Docs { get; set; }

        public List<Setting> Sets { get; set; }

        /// <summary>
        /// Json.NET writes the status through this property, not through the private field, and the
        /// setter restores it on read.
        /// </summary>
        public ImportStatus Status { get => (ImportStatus)Volatile.Read(ref _status); set => Volatile.Write(ref _status, (int)value); }

        public ImportStatus SettingStatus { get => (ImportStatus)Volatile.Read(ref _settingStatus); set => Volatile.Write(ref _settingStatus, (int)value); }

        public List<string> Attachments { get; set; } = new List<string>();
        public List<string> DocumentResources { get; set; } = new List<string>();

        public bool SwitchToNewStatus(ImportStatus newStatus, ImportStatus comparedStatus)
        {
            if ((int)newStatus == this._status) return false;
            return Interlocked.CompareExchange(ref this._status, (int)newStatus, (int)comparedStatus) == (int)comparedStatus;
        }

        public byte[] ToByteArray()
        {
            var json = JsonConvert.SerializeObject(this);
            return Encoding.UTF8.GetBytes(json);
        }

        /// <summary>
        /// Unlike DocumentImportResult2.FromByteArray, this throws on null or malformed input.
        /// </summary>
        public static ImportContext2 FromByteArray(byte[] data)
        {
            var json = Encoding.UTF8.GetString(data);
            return JsonConvert.DeserializeObject<ImportContext2>(json);
        }

        /// <summary>
        /// Attachments and DocumentResources are not carried over; the new ImportContext starts
        /// with empty stream dictionaries.
        /// </summary>
        public ImportContext ToImportContext() => new ImportContext
        {
            Refs = Refs,
            Docs = Docs,
            Sets = Sets,
            Status = Status,
            SettingStatus = SettingStatus
        };
    }
}
