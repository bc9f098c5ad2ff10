/*
 * Holds health-check settings (enabled flag, interval, retry count) whose defaults are set on
 * construction. Migration has no earlier counterpart and returns the instance unchanged.
 * NeedSerialize and Simplize both treat a value equal to its default as absent.
 */
using System.ComponentModel;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// 健康检查配置类
    /// </summary>
    public class HealthCheckConfig : IConfigNode
    {
        #region Constants

        /// <summary>
        /// 默认启用状态
        /// </summary>
        public const bool DefaultEnabled = true;

        /// <summary>
        /// 默认检查间隔（单位：分钟）
        /// </summary>
        public const int DefaultInterval = 1;

        /// <summary>
        /// 默认重试次数
        /// </summary>
        public const int DefaultMaxRetryCount = 3;

        #endregion

        #region Properties

        /// <summary>
        /// 获取或设置健康检查是否启用
        /// </summary>
        [DefaultValue(DefaultEnabled)]
        public bool? Enabled { get; set; } = DefaultEnabled;

        /// <summary>
        /// 获取或设置检查时间间隔（集成环境单位为：分钟，生产环境为：小时）
        /// </summary>
        [DefaultValue(DefaultInterval)]
        public int? Interval { get; set; } = DefaultInterval;

        /// <summary>
        /// 获取或设置重试次数
        /// </summary>
        [DefaultValue(DefaultMaxRetryCount)]
        public int? MaxRetryCount { get; set; } = DefaultMaxRetryCount;
        #endregion

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Ignores prevNode, so any input, even null, yields this instance with its current
            // values.
            return this;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // A null value counts as default here, so a node with all three values null is not
            // written.
            if (Enabled.HasValue && Enabled != DefaultEnabled)
            {
                return true;
            }
            if (Interval.HasValue && Interval != DefaultInterval)
            {
                return true;
            }
            if (MaxRetryCount.HasValue && MaxRetryCount != DefaultMaxRetryCount)
            {
                return true;
            }

            return false;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            var node = new HealthCheckConfig();
            // Defaults become null, while a null input stays null; e.g. Interval 5 is kept and
            // Interval 1 is dropped.
            node.Enabled = Enabled == DefaultEnabled ? null : Enabled;
            node.Interval = Interval == DefaultInterval ? null : Interval;
            node.MaxRetryCount = MaxRetryCount == DefaultMaxRetryCount ? null : MaxRetryCount;

            return node;
        }
    }
}
