/*
 * GraphQL output type that maps a ParameterPayload onto schema fields under the name
 * ReportParameter. Each resolver reads the matching property of the source payload and computes
 * nothing. Valid values and defaults are handed to nested collection types, which expose their
 * lists through ReportParameterValueType and AnyScalarGraphType. A maintainer adding a payload
 * property needs a matching Field line here, or clients can't select it.
 */
using System;
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;
using GraphQL.Federation.Types;
using GraphQL.Utilities.Federation;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi; 

public class ReportParameterType : ObjectGraphType<ParameterPayload>
{
    public ReportParameterType()
    {
        Name = "ReportParameter";
        Field<StringGraphType>("Name", resolve: context => context.Source.Name);
        Field<StringGraphType>("Prompt", resolve: context => context.Source.Prompt);
        Field<StringGraphType>("DataType", resolve: context => context.Source.DataType);
        // AnyScalarGraphType lets the select-all marker be any scalar the payload holds rather
        // than a fixed type.
        Field<AnyScalarGraphType>("SelectAllValue", resolve: context => context.Source.SelectAllValue);
        Field<BooleanGraphType>("AllowBlank", resolve: context => context.Source.AllowBlank);
        Field<BooleanGraphType>("Nullable", resolve: context => context.Source.Nullable);
        Field<BooleanGraphType>("MultiValue", resolve: context => context.Source.MultiValue);
        Field<BooleanGraphType>("Multiline", resolve: context => context.Source.Multiline);
        Field<BooleanGraphType>("Hidden", resolve: context => context.Source.Hidden);
        // UsedInQuery is published as a string, not a Boolean, and its source value is returned
        // unchanged.
        Field<StringGraphType>("UsedInQuery", resolve: context => context.Source.UsedInQuery);
        // DependsOn is a flat list of strings; the schema doesn't link these entries to other
        // ReportParameter objects.
        Field<ListGraphType<StringGraphType>>("DependsOn", resolve: context => context.Source.DependsOn);
        Field<BooleanGraphType>("DateOnly", resolve: context => context.Source.DateOnly);
        // ValidValues and DefaultValue resolve to collection objects, not flat lists, so clients
        // select Values inside each one.
        Field<ReportParameterValueCollectionType>("ValidValues", resolve: context => context.Source.ValidValues);
        Field<ReportParameterDefaultValueCollectionType>("DefaultValue", resolve: context => context.Source.DefaultValue);
    }
}
