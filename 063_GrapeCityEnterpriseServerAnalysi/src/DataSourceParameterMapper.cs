/*
 * Turns provider-level entity parameters, kept in a dictionary keyed by entity name, into
 * modeling-layer parameter objects. Each call looks up one entity name and copies each of its
 * parameters into a new EntityParameter, converting the value type to a logical data type.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping;
using System.Collections.Generic;
using GrapeCity.Enterprise.Server.AnalysisModel.Extensions;
using ProviderEntityParameter = GrapeCity.Enterprise.AnalysisModel.Provider.Facade.IEntityParameter;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    internal class DataSourceParameterMapper : IDataSourceParameterMapper
    {
        /// <summary>
        /// Entity name to its provider parameters, stored as passed to the constructor.
        /// </summary>
        IReadOnlyDictionary<string, IReadOnlyList<ProviderEntityParameter>> _paramMap;
        public DataSourceParameterMapper(IReadOnlyDictionary<string, IReadOnlyList<ProviderEntityParameter>> entityParamDic)
        {
            _paramMap = entityParamDic;
        }
        public List<IEntityParameter> MapUsedParameter(string entityName)
        {
            var entityParams = new List<IEntityParameter>();
            var providerParams = _paramMap.GetValueOrDefault(entityName);
            // An unknown entity name gives null rather than an empty list, while a known name with
            // no parameters gives an empty list.
            if (null != providerParams)
            {
                foreach (var item in providerParams)
                {
                    // Parameters keep their provider order, and all fields except the converted
                    // value type are copied as they are.
                    entityParams.Add(new EntityParameter()
                    {
                        LiteralValue = item.LiteralValue,
                        ParameterName = item.ParameterName,
                        ValueType = item.ValueType.ToLogicalDataType(),
                        IsMultivalued = item.IsMultivalued
                    });
                }
                return entityParams;
            }
            return null;
        }

        /// <summary>
        /// A plain settable holder that returns the mapped values through the modeling interface.
        /// </summary>
        internal class EntityParameter : IEntityParameter
        {
            public string ParameterName { get; set; }

            public string LiteralValue { get; set; }

            public AttributeLogicalDataType ValueType { get; set; }

            public bool IsMultivalued { get; set; }
        }
    }
}
