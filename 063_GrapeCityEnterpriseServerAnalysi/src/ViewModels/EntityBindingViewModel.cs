namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    /// <summary>
    /// Describes how an entity is bound to its data. Table and Schema only carry meaning for direct
    /// bindings.
    /// </summary>
    public class EntityBindingViewModel
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 绑定类型
        /// </summary>
        public ViewModelEntityBindingType BindingType { get; set; }

        /// <summary>
        /// 绑定
        /// </summary>
        public string Binding { get; set; }

        /// <summary>
        /// 表名，仅绑定类型为直接绑定时有意义。
        /// </summary>

        public string Table { get; set; }

        /// <summary>
        /// 架构，仅绑定类型为直接绑定时有意义。
        /// </summary>
        public string Schema { get; set; }
    }
}
