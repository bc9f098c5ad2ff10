/*
 * Base for per-column values that report a field type, the current value and nested reader data.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Data;

namespace GrapeCity.DataModel.SemanticProvider.Data
{
    internal abstract class CustomValueProvider
    {
        public abstract Type GetFieldType();

        public abstract object GetValue();

        public abstract IDataReader GetData();
    }
}
