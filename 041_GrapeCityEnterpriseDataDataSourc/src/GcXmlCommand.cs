/*
 * Exposes the XML provider's command through the shared command wrapper. The wrapper asks the
 * wrapped connection for an inner XmlCommandImpl and passes generic parameters straight through,
 * with no array-parameter rewriting; XmlProviderInfo supplies the provider metadata.
 */
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Xml.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.Xml
{
    public class GcXmlCommand : DbCommandWrap<XmlConnectionImpl, XmlCommandImpl, GCDbParameter>
    {
        public GcXmlCommand()
        {
        }

        internal GcXmlCommand(GcXmlConnection connection)
            : base(connection)
        {
        }

        protected override bool NeedArrayParameterConversion => false;
        protected override ProviderInfoBase ProviderInfo => new XmlProviderInfo();
        protected override XmlCommandImpl CreateInnerCommand(XmlConnectionImpl connection)
        {
            // CreateCommand reaches XmlConnectionImpl.CreateDbCommand, which throws unless the
            // connection is open.
            return (XmlCommandImpl)connection.CreateCommand();
        }

        protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            return genericParameter;
        }
    }
}
