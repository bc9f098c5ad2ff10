/*
 * Holds shared names for the semantic data source document type, the model file extension and the
 * authorization policies. It also holds a set of provider names that matches ignoring case, so
 * "MySQL" matches "mysql".
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    internal static class Constants
    {
        public const string SEMANTIC_DATA_SOURCE_DOC_TYPE            = "smdsc";
        public const string ANALYSIS_DATA_MODEL_DOC_EXT              = "modelx";
        public const string AUTHORIZATION_POLICY_ADMIN_ONLY          = "AdminOnly";
        public const string AUTHORIZATION_POLICY_ORG_ADMIN           = "OrgAdmin";

        public static readonly HashSet<string> 
            PROVIDER_WITH_NO_SCHEMA = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "mysql",
            "oracle"
        };
    }
}
