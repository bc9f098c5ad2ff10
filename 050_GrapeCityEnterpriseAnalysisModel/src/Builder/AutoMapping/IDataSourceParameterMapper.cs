/*
 * Declares a lookup that returns the list of entity parameters used by the entity with a given
 * name.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping
{
    public interface IDataSourceParameterMapper
    {
        public List<IEntityParameter> MapUsedParameter(string entityName);
    }
}
