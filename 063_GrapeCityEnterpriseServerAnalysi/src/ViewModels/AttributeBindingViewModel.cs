namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    /// <summary>
    /// 实体属性绑定视图模型
    /// </summary>
    public class AttributeBindingViewModel
    {
        /// <summary>
        /// 绑定类型
        /// </summary>
        public ViewModelAttributeBindingType BindingType { get; set; }

        /// <summary>
        /// 绑定
        /// </summary>
        public string Binding { get; set; }

        /// <summary>
        /// 逻辑数据类型
        /// </summary>
        public ViewModelAttributeLogicalDataType? DataType { get; set; }
    }
}
