/*
 * A parameter or result of a function or procedure. It carries both a .NET Type and the provider's
 * native type name, its ParameterMode, whether it has a default, and whether it accepts null, all
 * set only in the constructor.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition
{
    using System;

    public sealed class Parameter 
    {
        public Parameter(string name, Type dataType, string  nativeDataType, ParameterMode mode,  bool hasDefault, bool isNullable)
        {
            Name = name;
            DataType = dataType;
            NativeDataType = nativeDataType;
            Mode = mode;
            HasDefault = hasDefault;
            IsNullable = isNullable;
        }

        public string Name { get; private set; }
        public Type DataType { get; private set; }
        public string NativeDataType { get; private set; }
        public ParameterMode Mode { get; private set; }
        public bool HasDefault { get; private set; }
        public bool IsNullable { get; private set; }
    }
}
