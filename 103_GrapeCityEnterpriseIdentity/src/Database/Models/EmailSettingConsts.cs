/*
 * Defines the email sender kinds and the plugin and group keys under which SMTP settings are
 * stored.
 */
namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public enum EmailSenderType
    {
        SMTP,
        GoogleAPI
    }
    public static class EmailSettingConsts
    {
        public const string PluginKeyEmailSettings = "EmailSetting";
        public const string SettingsGroupKeySMTP = "SMTPSettings";
    }
}
