/*
 * Describes the dashboard parameter model to GraphQL as a tree of object graph types. The root
 * type exposes the parameter's scalar properties directly. It resolves four nested objects
 * (default value, valid values, binding and transform) through their own types, and the dataset
 * reference type is reused under default values, valid values and each logic value. Each nested
 * field's resolver returns the matching property of the source object, so the schema's shape
 * follows the model classes.
 */
using GrapeCity.Enterprise.Dashboards.Plugin.Models;
using GraphQL.Types;

namespace GrapeCity.Enterprise.Dashboards.Plugin.GraphQL
{
    internal class DashboardParameterDescriptionType : ObjectGraphType<DashboardParameter>
    {
        public DashboardParameterDescriptionType()
        {
            // The lambda overload lets GraphQL.NET infer the field name and GraphQL type from the
            // property, and the string serves only as schema documentation.
            Field(pd => pd.Name).Description("Name of the parameter.");
            Field(pd => pd.Prompt).Description("The text to display to a user when prompting the a for the parameter's value.");
            Field(pd => pd.DataType).Description("The data type of the parameter.");
            Field(pd => pd.OutputDataType).Description("The output data type of the parameter.");
            Field(pd => pd.DateOnly).Description("Indicates whether the user should be prompted for both date and time or only the date.");
            Field(pd => pd.Hidden).Description("Indicates the parameter should not be displayed to the user.");
            Field(pd => pd.MultiValue).Description("Indicates if this parameter accepts multiple values.");
            Field(pd => pd.Multiline).Description("Indicates whether the parameter value supposes to be multiline.");

            // Object-valued properties use the generic Field overload with an explicit name and
            // resolver, so they are exposed through one of the description types below instead of
            // an inferred scalar.
            Field<DashboardParameterDefaultValueDescriptionType>("defaultValue",
                "Indicates the default value for this parameter.",
                resolve: context => context.Source.DefaultValue);
            Field<DashboardParameterValidValuesDescriptionType>("validValues",
                "Indicates the valid values for this parameter.",
                resolve: context => context.Source.ValidValues);
            Field<DashboardParameterBindingDescriptionType>("binding",
                "Indicates binding value for this parameter.",
                resolve: context => context.Source.Binding);
            Field<DashboardParameterTransformDescriptionType>("transform",
                "Indicates transform for this parameter.",
                resolve: context => context.Source.Transform);
        }
    }

    internal class DashboardParameterDefaultValueDescriptionType : ObjectGraphType<DefaultValue>
    {
        public DashboardParameterDefaultValueDescriptionType()
        {
            Field<DashboardParameterDatasetReferenceDescriptionType>("datasetReference",
                "Indicates the dataset reference used for this parameter default value",
                resolve: context => context.Source.DatasetReference);
            // Default values are a flat list of strings, whereas valid values below are
            // label/value objects.
            Field<ListGraphType<StringGraphType>>("values",
                "Indicates the default values for this parameter.",
                resolve: context => context.Source.Values);
            // Each logic value resolves through its own type, which in turn nests a dataset
            // reference.
            Field<ListGraphType<DashboardParameterLogicValueInDefauleValueDescriptionType>>("logicValues",
                "Indicates the logic values of default values for this parameter.",
                resolve: context => context.Source.LogicValues);
        }
    }

    internal class DashboardParameterValidValuesDescriptionType : ObjectGraphType<ValidValues>
    {
        public DashboardParameterValidValuesDescriptionType()
        {
            Field<DashboardParameterDatasetReferenceDescriptionType>("datasetReference",
                "Indicates the dataset reference used for this parameter valid values",
                resolve: context => context.Source.DatasetReference);
            Field<ListGraphType<DashboardParameterValueDescriptionType>>("values",
                "Indicates the valid values for this parameter.",
                resolve: context => context.Source.Values);
        }
    }

    internal class DashboardParameterBindingDescriptionType : ObjectGraphType<Binding>
    {
        public DashboardParameterBindingDescriptionType()
        {
            // The binding value is an object and is resolved through its own type, while ValueType
            // below stays an inferred scalar.
            Field<DashboardParameterBindingValueDescriptionType>("value",
                "Indicates the dataset reference used for this parameter valid values",
                resolve: context => context.Source.Value);
            Field(pd => pd.ValueType).Description("Indicates binding type, Selection or Slicer.");
        }
    }

    internal class DashboardParameterTransformDescriptionType : ObjectGraphType<Transform>
    {
        public DashboardParameterTransformDescriptionType()
        {
            Field(pd => pd.Rule).Description("Indicates parameter value's transform rule.");
            Field(pd => pd.Direction).Description("Indicates parameter value's transform direction.");
            Field(pd => pd.Unit).Description("Indicates parameter value's transform unit.");
        }
    }

    internal class DashboardParameterDatasetReferenceDescriptionType : ObjectGraphType<DatasetReference>
    {
        public DashboardParameterDatasetReferenceDescriptionType()
        {
            Field(df => df.DatasetId).Description("The dataset id.");
            Field(df => df.ValueField).Description("The dataset field name.");
            // The second argument marks EntityName as nullable, so a reference without an entity
            // name still resolves. DatasetId and ValueField above remain non-null.
            Field(df => df.EntityName, true).Description("The dataset entity name.");
            // AggType is nullable for the same reason.
            Field(df => df.AggType, true).Description("Aggregate type.");
        }
    }

    internal class DashboardParameterValueDescriptionType : ObjectGraphType<ParameterValue>
    {
        public DashboardParameterValueDescriptionType()
        {
            Field(pv => pv.Label).Description("The display of the valid value.");
            Field(pv => pv.Value).Description("The value.");
        }
    }

    internal class DashboardParameterBindingValueDescriptionType : ObjectGraphType<ParameterBindingValue>
    {
        public DashboardParameterBindingValueDescriptionType()
        {
            Field(pv => pv.Name).Description("Scenario Name.");
            Field(pv => pv.ValuePropertyName).Description("Range Slicer min/max/range Property Name.");
            Field(pv => pv.Columns).Description("Tree/Label Slicer columns.");
            Field(pv => pv.CheckedFieldNames).Description("Pivot Chart Checked Field Names.");
        }
    }

    internal class DashboardParameterLogicValueInDefauleValueDescriptionType : ObjectGraphType<LogicValue>
    {
        public DashboardParameterLogicValueInDefauleValueDescriptionType()
        {
            // Both scalars are declared nullable, so a logic value may omit either of them.
            Field(pv => pv.ValueType, true).Description("Default Value Type.");
            Field(pv => pv.Value, true).Description("Logic of Default Value.");
            Field<DashboardParameterDatasetReferenceDescriptionType>("datasetReference", 
                "DatasetReference of Default Value.",
                resolve: context => context.Source.DatasetReference);
        }
    }
}
