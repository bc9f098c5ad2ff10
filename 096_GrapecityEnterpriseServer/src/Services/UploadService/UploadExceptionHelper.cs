/*
 * Maps each upload error key to its English message text, and UploadException reads this map in
 * its constructors to fill ErrorMessage. Keys uploadErr_10009 through uploadErr_10015 are the
 * reference and cycle errors raised by SessionValidator, and one warning key sits alongside the
 * error keys.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    public static class UploadExceptionHelper
    {
        /// <summary>
        /// The property has a public setter and the dictionary can be changed, so entries can be
        /// added or replaced at run time; removing a key makes the UploadException constructors
        /// throw for that key. The text for uploadErr_10019 keeps {{attributeName}} as written,
        /// since nothing here replaces it.
        /// </summary>
        public static Dictionary<string, string> UploadErrorDict { get; set; } =
            new Dictionary<string, string>
            {
                {"uploadErr_10001", "File State is not uploaded." },
                {"uploadErr_10002", "No plugins found to validate resource or Insufficient permissions to upload." },
                {"uploadErr_10003", "Plugin have thrown an exception when validating file." },
                {"uploadErr_10004", "Thrown an exception when validating file reference." },
                {"uploadErr_10005", "Insufficient permissions to upload." },
                {"uploadErr_10006", "Validate failure." },
                {"uploadErr_10007", "Impossible execution path." },
                {"uploadErr_10008", "The number of licensed documents in the system has reached the limit." },
                {"uploadErr_10009", "Cannot resolve referenced resource." },
                {"uploadErr_10010", "Referenced resource is not yet uploaded." },
                {"uploadErr_10011", "Referenced resource is not yet validated." },
                {"uploadErr_10012", "Referenced resource is Invalid." },
                {"uploadErr_10013", "Referenced resource has unresolved references." },
                {"uploadErr_10014", "Cyclic dependency." },
                {"uploadErr_10015", "In cycle with invalid file." },
                {"uploadErr_10016", "There is another file with the same name already exists in current session." },
                {"uploadErr_10017", "Unable to switch to chunked upload mode, file is already being uploaded by stream."},
                {"uploadErr_10018", "Path to folder for temporary files is not provided." },
                {"uploadErr_10019", "{{attributeName}} is null." },
                {"uploadErr_10020", "Empty file name." },
                {"uploadErr_10021", "Empty file content." },
                {"uploadErr_10022", "Empty File Id" },
                {"uploadErr_10023", "Cannot find in the current session" },
                {"uploadErr_10024", "File is not validated nor invalid." },
                {"uploadErr_10025", "Error from checking License when uploading" },
                {"uploadErr_10026", "The version is lower than or equal to current." },
                {"uploadWarning_10001", "The file require authorization." },
            };

    }
}
