using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    /// <summary>
    /// Options for generating a model from a database schema.
    /// </summary>
    public class AutoCreateModelOptionsViewModel
    {
        /// <summary>
        /// 是否将数据库中的外键转换为数据模型的关联关系
        /// </summary>
        public bool ConvertForeignKeysToRelations { get; set; }

        /// <summary>
        /// 是否查找和导入相关联的表
        /// </summary>
        public bool FindRelatedTables { get; set; }

        /// <summary>
        /// 是否不过滤不支持导入的以及存在问题的表。
        /// </summary>
        public bool NotFilterUnsupported { get; set; }

        /// <summary>
        /// 表范围
        /// </summary>
        public List<LimitedTableNameViewModel> LimitedTableNames { get; set; }
    }

    /// <summary>
    /// A schema plus table pair that narrows which tables are imported.
    /// </summary>
    public class LimitedTableNameViewModel
    {
        /// <summary>
        /// 表的所有者。
        /// </summary>
        public string Schema { get; set; }

        /// <summary>
        /// 表名称。
        /// </summary>
        public string Table { get; set; }
    }
}
