/*
 * Carries the HTTPS switches and certificate from the 5.1 node, returning null for any other
 * input. The section is written only when a switch is on or the certificate has a path or
 * password.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace ConfigMigration.Configuration.V60
{
   public class BuiltInHttps : IConfigNode
    {
        private const bool DefaultEnableBuiltInHttps = false;
        private const bool DefaultEnableHttpsDefaultPort = false;

        [DefaultValue(DefaultEnableBuiltInHttps)]
        public bool? EnableBuiltInHttps { get; set; } = DefaultEnableBuiltInHttps;
        [DefaultValue(DefaultEnableHttpsDefaultPort)]
        public bool? EnableHttpsDefaultPort { get; set; } = DefaultEnableHttpsDefaultPort;

        /// <summary>
        /// NeedSerialize and Simplize call into Certificate without a null check, so it must be
        /// non-null when they run.
        /// </summary>
        public Certificate Certificate { get; set; } = new Certificate();

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.BuiltInHttps prevBuiltInHttps)
            {
                EnableBuiltInHttps = prevBuiltInHttps.EnableBuiltInHttps;
                EnableHttpsDefaultPort = prevBuiltInHttps.EnableHttpsDefaultPort;
                // Certificate.MigrateFromPrevious returns null when the 5.1 certificate is not a
                // V51.Certificate.
                Certificate = new Certificate().MigrateFromPrevious(prevBuiltInHttps.Certificate, root) as Certificate;
                return this;
            }
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // Only a true flag counts; false and null are both treated as unset.
            if (EnableBuiltInHttps == true) return true;
            if (EnableHttpsDefaultPort == true) return true;
            return Certificate.NeedSerialize(root);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            // A false flag becomes null and a null flag stays null. The certificate is dropped
            // when both of its fields are empty.
            var builtInHttps = new BuiltInHttps()
            {
                EnableBuiltInHttps = EnableBuiltInHttps == DefaultEnableBuiltInHttps ? null : EnableBuiltInHttps,
                EnableHttpsDefaultPort = EnableHttpsDefaultPort == DefaultEnableHttpsDefaultPort ? null : EnableHttpsDefaultPort,
                Certificate = !Certificate.NeedSerialize(root) ? null : Certificate.Simplize(root) as Certificate
            };

            return builtInHttps;
        }
    }
}
