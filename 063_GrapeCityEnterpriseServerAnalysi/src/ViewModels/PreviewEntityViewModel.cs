/*
 * Describes an entity to preview through its binding, its parameter collection and an array of
 * attribute descriptions. Each attribute gives its id, name, binding, CLR type name, logical data
 * type, binding type and a date flag. These types only hold data.
 */
namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    public class PreviewEntityViewModel
    {
        public EntityBindingViewModel EntityBinding { get; set; }
        public PreviewAttributeViewModel[] AttributeBindings { get; set; }
        public EntityParameterCollectionViewModel EntityParameterCollection { get; set; }
    }

    public class PreviewAttributeViewModel
    {
        /// <summary>
        /// 属性ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 属性名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 属性绑定
        /// </summary>
        public string Binding { get; set; }

        /// <summary>
        /// 原始的CLR数据类型名称
        /// </summary>
        public string CLRDataTypeName { get; set; }

        /// <summary>
        /// Unlike AttributeBindingViewModel.DataType, this is not nullable, so when unset it holds
        /// the enum's zero value.
        /// </summary>
        public ViewModelAttributeLogicalDataType DataType { get; set; }

        /// <summary>
        /// 绑定类型
        /// </summary>
        public ViewModelAttributeBindingType BindingType { get; set; }

        /// <summary>
        /// 是否是日期类型。
        /// </summary>
        public bool IsDate { get; set; }
    }
}
