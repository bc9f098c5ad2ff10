using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions
{
    /// <summary>
    /// A value passed to the database as a command parameter instead of a literal.
    /// </summary>
    public interface IQueryParameter
    {
        string Name { get; }

        DataType DataType { get; }

        Type TypeName { get; }

        object Value { get; }

        bool IsDate { get; }

        /// <summary>
        /// The name as the dialect writes a parameter reference, e.g. "@SP0".
        /// </summary>
        string GetParameterName(SyntaxProvider syntaxProvider);
    }

    /// <summary>
    /// The parameters of one query, named by a prefix and a running number.
    /// </summary>
    public interface IParameterCollection
    {
        IReadOnlyList<IQueryParameter> Parameters { get; }

        /// <summary>
        /// A parameter typed after the attribute of the entity.
        /// </summary>
        IQueryParameter CreateParameter(string entityName, string attributeName, object value);

        IQueryParameter CreateParameter(DataType dataType, Type typeName, object value);

        static IParameterCollection Create(IModelContext modelContext, string prefix)
        {
            return new ParameterCollection(modelContext, prefix);
        }
    }

    internal sealed class QueryParameter : IQueryParameter
    {
        public string Name { get; internal set; }

        public DataType DataType { get; internal set; }

        public Type TypeName { get; internal set; }

        public object Value { get; internal set; }

        public bool IsDate => DataType == DataType.DateTime;

        public string GetParameterName(SyntaxProvider syntaxProvider)
        {
            return string.Format(syntaxProvider.ParameterReferenceFormat, Name);
        }
    }

    internal sealed class ParameterCollection : IParameterCollection
    {
        private readonly IModelContext _modelContext;
        private readonly string _prefix;
        private readonly List<IQueryParameter> _parameters = new List<IQueryParameter>();

        internal ParameterCollection(IModelContext modelContext, string prefix)
        {
            _modelContext = modelContext;
            _prefix = prefix;
        }

        public IReadOnlyList<IQueryParameter> Parameters => _parameters;

        public IQueryParameter CreateParameter(string entityName, string attributeName, object value)
        {
            var attribute = _modelContext.GetEntity(entityName)?.GetAttribute(attributeName)
                ?? throw new ArgumentException($"Attribute '{entityName}.{attributeName}' is not found.");
            return CreateParameter(attribute.DataType, attribute.TypeName, value);
        }

        public IQueryParameter CreateParameter(DataType dataType, Type typeName, object value)
        {
            var parameter = new QueryParameter
            {
                Name = _prefix + _parameters.Count,
                DataType = dataType,
                TypeName = typeName,
                Value = value
            };
            _parameters.Add(parameter);
            return parameter;
        }
    }
}
