using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts
{
    /// <summary>
    /// One level of an entity tree: roles and attributes as the editor's tree control shows them.
    /// </summary>
    public sealed class EntityTreeContract
    {
        public IEnumerable<EntityTreeElement> Items { get; set; }
    }

    /// <summary>
    /// A tree node: its text, its open state ("closed", "leaf" or empty), its attributes and,
    /// for an attribute with variations, its children.
    /// </summary>
    public sealed class EntityTreeElement
    {
        public string Data { get; set; }

        public string State { get; set; }

        public EntityTreeElementAttribute Attribute { get; set; }

        public IEnumerable<EntityTreeElement> Children { get; set; }
    }

    public sealed class EntityTreeElementAttribute
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public string Type { get; set; }

        public string CssClass { get; set; }
    }

    /// <summary>
    /// The schema or preview rows of an expression or entity source, as a header row and text
    /// rows.
    /// </summary>
    public sealed class ExpressionResultsetSchemaContract
    {
        public ExpressionResultsetSchemaHeadRow HeadRow { get; set; }

        public ExpressionResultsetSchemaDataRow[] DataRows { get; set; }
    }

    public sealed class ExpressionResultsetSchemaHeadRow
    {
        public string[] HeadCells { get; set; }
    }

    public sealed class ExpressionResultsetSchemaDataRow
    {
        public string[] ValueCells { get; set; }
    }

    /// <summary>
    /// The model's data source properties.
    /// </summary>
    public sealed class ModelProperties
    {
        public string ConnectionString { get; set; }

        public int? CommandTimeout { get; set; }
    }

    /// <summary>
    /// A table, view or query an entity can be built on.
    /// </summary>
    public class EntitySourceContract
    {
        public string Binding { get; set; }

        public string FriendlyName { get; set; }

        public string Description { get; set; }

        public bool IsRestricted { get; set; }

        public TableType Type { get; set; }
    }

    /// <summary>
    /// A stored procedure an entity can be built on, with its parameters.
    /// </summary>
    public sealed class ProcedureEntitySourceInfo : EntitySourceContract
    {
        public List<ProcedureEntitySourceParameterInfo> Parameters { get; set; }
    }

    public sealed class ProcedureEntitySourceParameterInfo
    {
        public string Name { get; set; }

        public string DataTypeName { get; set; }

        public bool HasDefault { get; set; }

        public bool IsSupported { get; set; }
    }
}
