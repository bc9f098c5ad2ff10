// Stand-in for ExtendedXmlSerializer's ConfigurationContainer (library not served by NuGet): only the members the code base calls.
using System.Collections.Generic;
using System.Reflection;
using ExtendedXmlSerializer.ExtensionModel.Content;
using ExtendedXmlSerializer.ExtensionModel.Xml;

namespace ExtendedXmlSerializer.Configuration
{
    public class ConfigurationContainer
    {
        private readonly HashSet<MemberInfo> _ignored = new HashSet<MemberInfo>();

        public ConfigurationContainer UseOptimizedNamespaces()
        {
            // The writer always declares the namespaces once on the root element.
            return this;
        }

        public ConfigurationContainer Ignore(MemberInfo member)
        {
            if (member != null) _ignored.Add(member);
            return this;
        }

        public IExtendedXmlSerializer Create()
        {
            return new Serializer(new ContentReader(_ignored), new ContentWriter(_ignored));
        }
    }
}
