namespace GrapeCity.Enterprise.Server.Semantic.Management.Resources {
    internal partial class SR {
        
        internal static string ModelInvalidConnectionString_WithException {
            get {
                return ResourceManager.GetString("ModelInvalidConnectionString_WithException", resourceCulture);
            }
        }
        
        internal static string ModelValidator_CompilationErrorFormat {
            get {
                return ResourceManager.GetString("ModelValidator_CompilationErrorFormat", resourceCulture);
            }
        }
        
        internal static string ModelValidator_NoUserContext {
            get {
                return ResourceManager.GetString("ModelValidator_NoUserContext", resourceCulture);
            }
        }
        
        internal static string ModelValidator_InvalidUserContextFunctions {
            get {
                return ResourceManager.GetString("ModelValidator_InvalidUserContextFunctions", resourceCulture);
            }
        }
        
        internal static string ModelValidator_InvalidKeysInUserContextFunctions {
            get {
                return ResourceManager.GetString("ModelValidator_InvalidKeysInUserContextFunctions", resourceCulture);
            }
        }
        
        internal static string ModelValidator_CollapsedEntityWithAggregateAttributes {
            get {
                return ResourceManager.GetString("ModelValidator_CollapsedEntityWithAggregateAttributes", resourceCulture);
            }
        }
        
        internal static string ModelValidator_CollapsedEntityWithAttributes {
            get {
                return ResourceManager.GetString("ModelValidator_CollapsedEntityWithAttributes", resourceCulture);
            }
        }
        
        internal static string DataSourceViewResourceValidator_ProcedureNotFound {
            get {
                return ResourceManager.GetString("DataSourceViewResourceValidator_ProcedureNotFound", resourceCulture);
            }
        }
        
        internal static string DataSourceViewResourceValidator_ProcedureParameterMissing {
            get {
                return ResourceManager.GetString("DataSourceViewResourceValidator_ProcedureParameterMissing", resourceCulture);
            }
        }
        
        internal static string DataSourceViewResourceValidator_ProcedureParameterNotFound {
            get {
                return ResourceManager.GetString("DataSourceViewResourceValidator_ProcedureParameterNotFound", resourceCulture);
            }
        }
        
        internal static string DataSourceViewResourceValidator_ProcedureParameterTypeNotMatched {
            get {
                return ResourceManager.GetString("DataSourceViewResourceValidator_ProcedureParameterTypeNotMatched", resourceCulture);
            }
        }
        
        internal static string DataSourceViewResourceValidator_ProcedureColumnMissing {
            get {
                return ResourceManager.GetString("DataSourceViewResourceValidator_ProcedureColumnMissing", resourceCulture);
            }
        }
        
        internal static string DataSourceViewResourceValidator_ProcedureColumnNotFound {
            get {
                return ResourceManager.GetString("DataSourceViewResourceValidator_ProcedureColumnNotFound", resourceCulture);
            }
        }
        
        internal static string DataSourceViewResourceValidator_ProcedureColumnTypeNotMatched {
            get {
                return ResourceManager.GetString("DataSourceViewResourceValidator_ProcedureColumnTypeNotMatched", resourceCulture);
            }
        }
        
        internal static string DataSourceViewResourceValidator_TableNotFound {
            get {
                return ResourceManager.GetString("DataSourceViewResourceValidator_TableNotFound", resourceCulture);
            }
        }
        
        internal static string DataSourceViewResourceValidator_TableColumnNotFound {
            get {
                return ResourceManager.GetString("DataSourceViewResourceValidator_TableColumnNotFound", resourceCulture);
            }
        }
        
        internal static string DataSourceViewResourceValidator_TableColumnTypeNotMatched {
            get {
                return ResourceManager.GetString("DataSourceViewResourceValidator_TableColumnTypeNotMatched", resourceCulture);
            }
        }
    }
}
