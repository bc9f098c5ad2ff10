using System;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace SemanticModelDataProvider.Query.Interfaces
{
    /// <summary>
    /// 属性信息提供接口
    /// </summary>
    internal interface IFieldInfoProvider : IAggregateDataProvider
    {
        /// <summary>
        /// 获取属性个数
        /// </summary>
        int FieldCount { get; }

        /// <summary>
        /// 获取指定属性关联的属性
        /// </summary>
        /// <param name="fieldName">属性名称</param>
        /// <returns>关联属性</returns>
        /// <exception cref="ArgumentNullException">属性名称为空</exception>
        /// <exception cref="InvalidOperationException">未找到属性</exception>
        string[] GetRelatedFields(string fieldName);

        /// <summary>
        /// 获取属性名称
        /// </summary>
        /// <param name="fieldIndex">属性索引</param>
        /// <returns>属性名称</returns>
        /// <exception cref="IndexOutOfRangeException">属性索引越界</exception>
        string GetName(int fieldIndex);

        /// <summary>
        /// 获取属性索引
        /// </summary>
        /// <param name="fieldName">属性名称</param>
        /// <returns>属性索引</returns>
        /// <exception cref="ArgumentNullException">属性名称为空</exception>
        /// <exception cref="IndexOutOfRangeException">未找到属性</exception>
        int GetOrdinal(string fieldName);
    }
}
