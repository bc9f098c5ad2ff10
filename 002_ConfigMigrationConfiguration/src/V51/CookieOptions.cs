/*
 * Cookie settings whose default values are left out of the saved file. Simplize returns a copy in
 * which every value equal to its default becomes null. NeedSerialize reports whether any value
 * differs from its default. MigrateFromPrevious copies a V50.CookieOptions and drops an empty or
 * localhost cookie domain.
 */
using System;
using System.ComponentModel;

namespace ConfigMigration.Configuration.V51
{
    public class CookieOptions: IConfigNode
    {
        private const string DefaultSameSite = "Lax";
        private const bool DefaultShareCookie = true;
        private const string DefaultCookieName = "cyravex.sc";
        [DefaultValue(null)] public string CookieDomain { get; set; } = null;
        private const string DefaultCookieDomain = null;
        private const string DefaultDataProtectionKey = "<data-protection-key>";
        private const bool DefaultSecure = false;

        

        [DefaultValue(DefaultSameSite)]public string SameSite { get; set; } = DefaultSameSite;
        [DefaultValue(DefaultShareCookie)] public bool? ShareCookie { get; set; } = DefaultShareCookie;

        [DefaultValue(DefaultCookieName)] public string CookieName { get; set; } = DefaultCookieName;
        
        [DefaultValue(DefaultDataProtectionKey)]
        public string DataProtectionKey { get; set; } = DefaultDataProtectionKey;
        
        [DefaultValue(DefaultSecure)] public bool? Secure { get; set; } = DefaultSecure;

        public IConfigNode Simplize(IConfigNode root)
        {
            return new CookieOptions
            {
                SameSite = string.IsNullOrEmpty(SameSite) || string.Equals(SameSite, DefaultSameSite) ? null : SameSite,
                ShareCookie = ShareCookie.HasValue && !ShareCookie.Value ? ShareCookie : null,
                CookieName = string.IsNullOrEmpty(CookieName) || string.Equals(CookieName, DefaultCookieName) ? null : CookieName,
                CookieDomain = string.IsNullOrEmpty(CookieDomain) ? null : CookieDomain,
                DataProtectionKey = string.IsNullOrEmpty(DataProtectionKey) || string.Equals(DataProtectionKey, DefaultDataProtectionKey) ? null : DataProtectionKey,
                Secure = Secure != null && Secure.Value ? Secure : null,
            };
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.CookieOptions node)
            {
                SameSite = node.SameSite;
                ShareCookie = node.ShareCookie;
                CookieName = node.CookieName;
                // A domain of "localhost" in any letter case is dropped like an empty one, so
                // "LocalHost" becomes null and any other non-empty value is kept.
                CookieDomain = string.IsNullOrEmpty(node.CookieDomain) || string.Equals(node.CookieDomain, "localhost", StringComparison.OrdinalIgnoreCase) ? null : node.CookieDomain;
                DataProtectionKey = string.IsNullOrEmpty(node.DataProtectionKey) ? null : node.DataProtectionKey;
                Secure = node.Secure;
                return this;
            }
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // Mirrors Simplize: true as soon as one value would survive simplification, so
            // ShareCookie false or Secure true alone makes it true, while all defaults or blanks
            // give false.
            return !(string.IsNullOrEmpty(SameSite) || string.Equals(SameSite, DefaultSameSite)) || !(ShareCookie == null || ShareCookie.Value) ||
                   !(Secure == null || !Secure.Value) || !(string.IsNullOrEmpty(CookieName) || string.Equals(CookieName, DefaultCookieName)) ||
                   !string.IsNullOrEmpty(CookieDomain) || !(string.IsNullOrEmpty(DataProtectionKey) || string.Equals(DataProtectionKey, DefaultDataProtectionKey));
        }
    }
}
