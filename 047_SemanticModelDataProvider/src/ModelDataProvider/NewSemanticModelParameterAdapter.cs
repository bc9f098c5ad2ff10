/*
 * Wraps a semantic model parameter so it can be used as an extensibility IDataParameter,
 * forwarding name and value reads and writes straight to the wrapped object.
 */
using System;
using GrapeCity.SemanticModelDataProvider.Extensibility.Data;

namespace SemanticModelDataProvider.ModelDataProvider
{
    /// <summary>
    /// 参数适配器，用于将 GrapeCity.DataModel.SemanticModeling.Data.IDataParameter
    /// 适配到 GrapeCity.SemanticModelDataProvider.Extensibility.Data.IDataParameter
    /// </summary>
    internal sealed class NewSemanticModelParameterAdapter : IDataParameter
    {
        /// <summary>
        /// This is the only state. Setting ParameterName or Value changes this object directly, so
        /// anything else holding it, such as a command's parameter list, sees the change.
        /// </summary>
        private readonly GrapeCity.DataModel.SemanticModeling.Data.IDataParameter _parameter;

        public NewSemanticModelParameterAdapter(GrapeCity.DataModel.SemanticModeling.Data.IDataParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }
            _parameter = parameter;
        }

        /// <summary>
        /// 获取适配的参数
        /// </summary>
        internal GrapeCity.DataModel.SemanticModeling.Data.IDataParameter SemanticParameter => _parameter;

        /// <summary>
        /// 获取或设置参数名称
        /// </summary>
        public string ParameterName { get => _parameter.Name; set => _parameter.Name = value; }
        
        /// <summary>
        /// 获取或设置参数值
        /// </summary>
        public object Value { get => _parameter.Value; set => _parameter.Value = value; }
    }
}
