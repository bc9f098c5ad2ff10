/*
 * Inputs for the filter-clause generator: a filter tree that defaults to an AND group, and named
 * parameters, each with a declared type whose Name picks the conversion, plus its value.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Abstraction;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations
{
    public class CotParameterModel
    {
        public DataSetFilterTree FilterConditions { get; set; } = new DataSetFilterTree { ConditionType = ConditionType.AndGroup };
        public Dictionary<string, (Type Type, object Value)> Parameters { get; set; } = new Dictionary<string, (Type Type, object Value)>();
    }
}
