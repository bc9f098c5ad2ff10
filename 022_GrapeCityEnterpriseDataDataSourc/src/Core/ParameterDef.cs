/*
 * Metadata for the executor's function definitions. ParameterDef holds a parameter's name,
 * expected type, default and kind, plus nullable null-handling flags set by fluent Config methods
 * that return the same instance. FunctionDef pairs a signature and parameter list with an
 * Implement factory that turns compiled per-parameter delegates into one result delegate.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal class ParameterDef
    {
        public string Name { get; }

        public object DefaultValue { get; }

        public Type ExpectingType { get; }

        /// <summary>
        /// Each read builds a new delegate that ignores its argument and returns DefaultValue.
        /// </summary>
        public Func<object, object> DefaultValueFunc => o => DefaultValue;

        public ParameterType Type { get; }

        /// <summary>
        /// Null means unconfigured; these three flags stay null until a Config method sets them.
        /// </summary>
        public bool? AllowNullValue { get; private set; } = null;

        public bool? DefaultNullValueIsDBNull { get; private set; } = null;


        public bool? NullValueAsFalse { get; private set; } = null;

        /// <summary>
        /// Required parameter with no default.
        /// </summary>
        public ParameterDef(string name, Type expectingValueType) : this(name, expectingValueType, null, ParameterType.Required)
        {
        }

        public ParameterDef(string name, Type expectingValueType, object defaultValue, ParameterType parameterType)
        {
            Name = name;
            ExpectingType = expectingValueType;
            DefaultValue = defaultValue;
            Type = parameterType;
        }


        public ParameterDef ConfigNullValueStrategy(bool allowNullValue, bool defaultNullValueIsDBNull)
        {
            AllowNullValue = allowNullValue;
            DefaultNullValueIsDBNull = defaultNullValueIsDBNull;
            return this;
        }

        public ParameterDef ConfigNullValueAsFalse(bool nullValueAsFalse)
        {
            NullValueAsFalse = nullValueAsFalse;
            return this;
        }


    }


    internal class FunctionDef
    {
        public string Signature { get; set; }

        public List<ParameterDef> Parameters { get; set; }

        public Func<(Func<object, object> ParameterFunc, bool AsConstantValueType)[],
                       Func<object, object>> Implement { get; set; }

        public Type ResultValueType { get; set; }
       
    }
}
