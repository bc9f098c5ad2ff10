using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Csv.Internal;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;

namespace GrapeCity.Enterprise.Data.DataSource.Csv
{
    /// <summary>
    /// 提供专用于 CSV 数据库的 <see cref="System.Data.Common.DbCommand"/>。
    /// </summary>
    public class GcCsvCommand : DbCommandWrap<CsvConnectionImpl, CsvCommandImpl, GCDbParameter>
    {
        /// <summary>
        /// 初始化 <see cref="GcCsvCommand"/> 的新实例。
        /// </summary>
        public GcCsvCommand()
        {
        }

        internal GcCsvCommand(GcCsvConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 获取是否需要数组参数转换
        /// </summary>
        protected override bool NeedArrayParameterConversion
        {
            // CSV commands bind parameters as given, with no array expansion.
            get { return false; }
        }

        /// <inheritdoc/>
        protected override ProviderInfoBase ProviderInfo
        {
            // A new provider-info object is created on each access.
            get { return new CsvProviderInfo(); }
        }

        /// <summary>
        /// 创建内部命令对象
        /// </summary>
        protected override CsvCommandImpl CreateInnerCommand(CsvConnectionImpl connection)
        {
            // The inner connection must be open, because CsvConnectionImpl.CreateDbCommand throws
            // otherwise.
            return (CsvCommandImpl)connection.CreateCommand();
        }

        /// <summary>
        /// 创建独立 <see cref="GCDbParameter"/> 对象
        /// </summary>
        /// <param name="genericParameter">通用 <see cref="GCDbParameter"/> 对象</param>
        /// <returns>内部使用的 <see cref="GCDbParameter"/> 对象实例</returns>
        protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            // The generic parameter object is passed through unchanged, so the caller and the
            // inner command share the same instance.
            return genericParameter;
        }
    }
}
