using System;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
    /// <summary>
    /// 验证属性的服务
    /// </summary>
    public interface IValidateAttributeService
    {
        /// <summary>
        /// 验证引用实体
        /// </summary>
        bool ValidateBindingEntity(EntityBindingViewModel entityBinding, IEmbeddedDataSource datasource);
        /// <summary>
        /// 验证基元实体
        /// </summary>
        bool ValidatePrimitiveBindingEntity(EntityBindingViewModel entityBinding, IEmbeddedDataSource datasource);
        /// <summary>
        /// 验证引用实体的属性
        /// </summary>
        bool ValidateBindingAttribute(EntityBindingViewModel entityBinding,
            AttributeBindingViewModel attributeBinding, IEmbeddedDataSource datasource,
            out Exception exception);
        /// <summary>
        /// 验证基元实体的属性
        /// </summary>
        bool ValidatePrimitiveBindingAttribute(EntityBindingViewModel entityBinding,
            AttributeBindingViewModel attributeBinding, IEmbeddedDataSource datasource,
            out Exception exception);
    }
}
