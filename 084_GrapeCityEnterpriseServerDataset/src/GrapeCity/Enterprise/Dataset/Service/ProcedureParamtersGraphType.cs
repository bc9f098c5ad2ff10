using System.Collections.Generic;
using GraphQL.Types;

#if  SERVICES_SERVER
namespace Grapecity.Enterprise.Dataset.Service
#elif PORTAL_SERVER
namespace Grapecity.Enterprise.Server.Dataset
#else
namespace Grapecity.Enterprise.Server
#endif
{
    public class ProcedureParametersGraphType : global::GraphQL.Types.ObjectGraphType<ProcedureParametersType>
    {
        public ProcedureParametersGraphType()
        {
            Field<StringGraphType>("procedureSchema", "Procedure schema of procedure", null,
                x => x.Source.ProcedureSchema);
            Field<StringGraphType>("procedureName", "Name of procedure", null,
                x => x.Source.ProcedureName);
            Field<ListGraphType<ProcedureParameterInfoGraphType>>("procedureParameters", "Parameter names of procedure", null,
                x => x.Source.ProcedureParameters);
        }
    }

    public class ProcedureParametersType
    {
        public string ProcedureSchema { get; set; }
        public string ProcedureName { get; set; }

        public List<ProcedureParameterInfoType> ProcedureParameters { get; set; }
    }
}
