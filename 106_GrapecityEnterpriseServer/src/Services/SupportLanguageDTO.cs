/*
 * Describes a language the server supports, keyed by LanguageCode.
 */
namespace Grapecity.Enterprise.Server.Services
{
    public class SupportLanguageDTO
    {

        public SupportLanguageDTO()
        {
        }
        /// <summary>
        /// Creates a built-in entry with an empty display name and version; Enabled stays false
        /// here and in the parameterless constructor, so callers must set it.
        /// </summary>
        public SupportLanguageDTO(string name, string languageCode)
        {
            Name = name;
            DisplayName = string.Empty;
            LanguageCode = languageCode;
            Version = string.Empty;
            IsBuiltin = true;
        }

        public string Name { get; set; }

        /// <summary>
        /// display name
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// language code like as key
        /// </summary>
        public string LanguageCode { get; set; }

        public string Version { get; set; }

        public bool IsBuiltin { get; set; }
        public bool Enabled { get; set; }
    }
}
