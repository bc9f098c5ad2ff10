/*
 * Exposes report parameter metadata through GraphQL by mapping properties of ReportParameter onto
 * fields of a GraphQL object type. The constructor registers each field with a description, and
 * GraphQL.NET resolves each field by reading the matching property from the parameter instance
 * being returned.
 */
using GraphQL.Types;
using System;
using Grapecity.Enterprise.Reporting.Plugin.GraphQL.Xml;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL
{
    /// <summary>
    /// Each Field call infers the GraphQL field name and scalar type from the property expression,
    /// so renaming or retyping a ReportParameter property changes the schema seen by clients.
    /// </summary>
    internal class ParameterDescriptionType : ObjectGraphType<ReportParameter>
    {
        public ParameterDescriptionType()
        {
            Field(pd => pd.Name)
                .Description("Name of the parameter.");

            Field(pd => pd.Prompt)
                .Description("The text to display to a user when prompting the a for the parameter's value.");

            Field(pd => pd.DataType)
                .Description("The data type of the parameter.");

            // This is the only field passed nullable: true, so a null SelectAllValue can be
            // returned; the other fields keep the Field default and are declared non-null in the
            // schema.
            Field(pd => pd.SelectAllValue, nullable: true)
                .Description("If not empty, determines the value which will be passed in parameter value if 'Select All' flag was set for multivalue parameter.");

            Field(pd => pd.AllowBlank)
                .Description("Indicates whether an empty string is a valid value for this parameter.");

            Field(pd => pd.Nullable)
                .Description("Indicates the value for this parameter is allowed to be Null.");

            Field(pd => pd.MultiValue)
                .Description("Indicates if this parameter accepts multiple values.");

            Field(pd => pd.Multiline)
                .Description("Indicates whether the parameter value supposes to be multiline.");

            Field(pd => pd.Hidden)
                .Description("Indicates the parameter should not be displayed to the user.");

            Field(pd => pd.UsedInQuery)
                .Description("Indicates whether the new parameter is used in a query.");

            Field(pd => pd.DependsOn)
                .Description("The parameters that need to be evaluated before this Parameter can be evaluated.");

            Field(pd => pd.DateOnly)
                .Description("Indicates whether the user should be prompted for both date and time or only the date.");
        }
    }
}
