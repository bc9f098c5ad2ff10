/*
 * Holds a file's name, content type and length, set one by one, all at once, or copied from an
 * upload-session storage record through the third constructor.
 */
using Microsoft.Net.Http.Headers;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    public class FileAttributes
    {
        public string Name { get; set; }
        public string ContentType { get; set; }
        public long Length { get; set; }

        public FileAttributes() {}

        public FileAttributes(string name, string contentType, long length)
        {
            Name = name;
            ContentType = contentType;
            Length = length;
        }

        public FileAttributes(Storage.UploadSessionFileInfo fileInfo)
            : this(fileInfo.Name, fileInfo.ContentType, fileInfo.Length)
        {
        }
    }
}
