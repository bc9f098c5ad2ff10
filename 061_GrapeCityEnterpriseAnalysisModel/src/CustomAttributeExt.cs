/*
 * Holds one custom attribute's settings as plain mutable properties: an attribute type, the owning
 * table, a column id, extra information and a DAX expression.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using System;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    public class CustomAttributeExt
    {
        public CustomAttributeTypeEnum Type { get; set; }

        public string TableName { get; set; }

        public string ColumnId { get; set; }

        public ExtraInformation ExtraInformation { get; set; }

        public DaxExpressionItem Expression { get; set; }
    }
}
