/*
 * Public XML connection that wraps an XmlConnectionImpl, builds commands bound to itself and
 * answers unified schema requests. The wrapper calls the factory methods to create the inner
 * connection, with or without a connection string, and to create GcXmlCommand instances. The three
 * explicit GetSchema overloads chain down to one call into CustomDataSourceSchemaUnifier, which
 * receives this wrapper.
 */
using System.Data;
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Xml.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.Xml
{
    [ProviderInfoAttribute(typeof(XmlProviderInfo))]
    public class GcXmlConnection : DbConnectionWrap<XmlConnectionImpl, XmlCommandImpl, GCDbParameter>, IGetUnifiedSchema
    {
        public GcXmlConnection()
            : base()
        {
        }

        public GcXmlConnection(string connectionString)
            : base(connectionString)
        {
        }

        protected override DbCommandWrap<XmlConnectionImpl, XmlCommandImpl, GCDbParameter> CreateDbCommandWrap()
        {
            // The command receives this wrapper, not the inner connection.
            return new GcXmlCommand(this);
        }

        protected override XmlConnectionImpl CreateInnerConnection()
        {
            return new XmlConnectionImpl();
        }

        protected override XmlConnectionImpl CreateInnerConnection(string connectionString)
        {
            return new XmlConnectionImpl(connectionString);
        }

        /// <summary>
        /// With no collection named, the request defaults to the "tables" collection, and the next
        /// overload then adds no restrictions.
        /// </summary>
        DataTable IGetUnifiedSchema.GetSchema() => ((IGetUnifiedSchema)this).GetSchema("tables");

        DataTable IGetUnifiedSchema.GetSchema(string collectionName) => ((IGetUnifiedSchema)this).GetSchema(collectionName, null);

        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues) =>
            new CustomDataSourceSchemaUnifier().UnifySchema(this, collectionName, restrictionValues);
    }
}
