/*
 * Public entry points for the adapter. GcDMAdapterConnection holds a DMAdapterConnectionImpl, and
 * GcDMAdapterCommand holds the DMAdapterCommandImpl that connection creates, both through generic
 * wrapper base classes. DMAdapterProviderInfo supplies the provider name, which the command
 * returns and the connection's attribute names. Schema calls made through IGetUnifiedSchema are
 * forwarded to the wrapper's own GetSchema.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.DM.Internal;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using System.Data;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.DM;
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.DM
{
    /// <summary>
    /// Both the provider name and the display name are "DMAdapter".
    /// </summary>
    class DMAdapterProviderInfo : Belrovan.Data.Extraction.Adapter.Base.AdapterProviderInfoBase
    {
        public override string ProviderName
        {
            get
            {
                return "DMAdapter";
            }
        }
        public override string DisplayName
        {
            get
            {
                return "DMAdapter";
            }
        }
    }

    public class GcDMAdapterCommand : DbCommandWrap<DMAdapterConnectionImpl, Internal.DMAdapterCommandImpl, GCDbParameter>
    {
        public GcDMAdapterCommand() { }

        public GcDMAdapterCommand(GcDMAdapterConnection connection) : base(connection) { }

        /// <summary>
        /// Returning false opts this command out of the array parameter conversion this flag
        /// controls.
        /// </summary>
        protected override bool NeedArrayParameterConversion
        {
            get { return false; }
        }
        protected override ProviderInfoBase ProviderInfo
        {
            get
            {
                // A new provider info object is returned on each read.
                return new DMAdapterProviderInfo();
            }
        }
        protected override Internal.DMAdapterCommandImpl CreateInnerCommand(DMAdapterConnectionImpl connection)
        {
            // CreateCommand on the inner connection goes through its CreateDbCommand, which
            // returns a DMAdapterCommandImpl already bound to that connection, so the cast holds.
            return (Internal.DMAdapterCommandImpl)connection.CreateCommand();
        }

        protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            // Generic parameters are used as they are; there is no provider-specific parameter
            // type.
            return genericParameter;
        }
    }

    [ProviderInfoAttribute(typeof(DMAdapterProviderInfo))]
    public class GcDMAdapterConnection : DbConnectionWrap<DMAdapterConnectionImpl, Internal.DMAdapterCommandImpl, GCDbParameter>, IGetUnifiedSchema
    {
        public GcDMAdapterConnection() : base() { }
        public GcDMAdapterConnection(string connectionString) : base(connectionString) { }


        protected override Internal.DMAdapterConnectionImpl CreateInnerConnection()
        {
            // With no connection string, the inner connection likewise creates GcDMConnection
            // without one.
            return new Internal.DMAdapterConnectionImpl();
        }

        protected override Internal.DMAdapterConnectionImpl CreateInnerConnection(string connectionString)
        {
            return new Internal.DMAdapterConnectionImpl(connectionString);
        }

        protected override DbCommandWrap<DMAdapterConnectionImpl, Internal.DMAdapterCommandImpl, GCDbParameter> CreateDbCommandWrap()
        {
            // Commands created here are wrapped with this connection as their owner.
            return new GcDMAdapterCommand(this);
        }

        #region Schema相关信息
        /// <summary>
        /// 用于ADO.NET规范中的GetSchema方法的内部实现。
        /// 不要直接调用此方法。
        /// </summary>
        DataTable IGetUnifiedSchema.GetSchema()
        {
            // The explicit interface members only forward, so callers holding the interface get
            // the same results as calling the wrapper directly.
            return this.GetSchema();
        }

        /// <summary>
        /// 用于ADO.NET规范中的GetSchema方法的内部实现。
        /// 不要直接调用此方法。
        /// </summary>
        DataTable IGetUnifiedSchema.GetSchema(string collectionName)
        {
            // The single-argument form passes null restrictions, which selects the unrestricted
            // paths in the inner schema code.
            return this.GetSchema(collectionName, null);
        }

        /// <summary>
        /// 用于ADO.NET规范中的GetSchema方法的内部实现。
        /// 不要直接调用此方法。
        /// </summary>
        DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
        {
            return this.GetSchema(collectionName, restrictionValues);
        }
        #endregion

    }
}
