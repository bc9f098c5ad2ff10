/*
 * Per-user settings keyed by a required, indexed user key: a home document id, a
 * welcome-on-startup flag, a theme and a language.
 */
using System;
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Storage
{
    [CollectionAccessControl]
    public class UserInfo : ICloneable
    {
        [Index(false)]
        [Required]
        public string UserKey { get; set; }
        [Index(false)]
        public string UserHomeDocumentId { get; set; }
        public bool ShowWelcomeOnStartup { get; set; }
        public string UserTheme { get; set; }
        public string UserLanguage { get; set; }

        /// <summary>
        /// Every field is a string or a bool, so the copy shares nothing mutable with the original.
        /// New fields must be added here too.
        /// </summary>
        public object Clone()
        {
            return new UserInfo
            {
                UserKey = this.UserKey,
                UserHomeDocumentId = this.UserHomeDocumentId,
                ShowWelcomeOnStartup = this.ShowWelcomeOnStartup,
                UserTheme = this.UserTheme,
                UserLanguage = this.UserLanguage
            };
        }
    }
}
