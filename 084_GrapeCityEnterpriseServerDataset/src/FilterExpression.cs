using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// A single filter. Type decides which of Column, Expression or the parameter is read.
    /// </summary>
    public class FilterExpression
    {
        public string Type { get; set; } // field —— original field with column name / sqlexpression —— custom expression / parameter —— parameter expression with parameter name in ParameterName property / expression —— original expression

        public string Table { get; set; }

        public string Column { get; set; }

        public string Expression { get; set; } // for SqlExpression conditions and Field condition if sql with function. [CDB-4817]

        public string Operator { get; set; }

        /// <summary>
        /// A list so that operators that take several values can be carried. Multivalue marks that
        /// case.
        /// </summary>
        public List<object> Value { get; set; }

        public string ValueType { get; set; } // value/expression , field and parameter expression must be value, CDB-5418

        public string TargetType { get; set; }

        public bool Multivalue { get; set; }
    }
}
