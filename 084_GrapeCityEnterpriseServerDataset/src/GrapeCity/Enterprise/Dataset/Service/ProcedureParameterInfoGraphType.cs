using GraphQL.Types;
#if  SERVICES_SERVER
namespace Grapecity.Enterprise.Dataset.Service
#elif PORTAL_SERVER
namespace Grapecity.Enterprise.Server.Dataset
#else
namespace Grapecity.Enterprise.Server
#endif
{
    public class ProcedureParameterInfoGraphType : global::GraphQL.Types.ObjectGraphType<ProcedureParameterInfoType>
    {
        public ProcedureParameterInfoGraphType()
        {
            Field<StringGraphType>("parameterName", "Parmeter Name", null,
                x => x.Source.ParameterName);
            Field<StringGraphType>("parameterType", "Parameter type", null,
                x => x.Source.ParameterType);
            Field<StringGraphType>("parameterMode", "Parameter Mode", null,
                x => x.Source.ParameterMode);
            Field<IntGraphType>("parameterPosition", "Parameter Position", null,
                x => x.Source.ParameterPosition);
        }
    }

    public class ProcedureParameterInfoType
    {
        public string ParameterName { get; set; }
        public string ParameterType { get; set; }
        public string ParameterMode { get; set; }
        public int ParameterPosition { get; set; }
    }
}
