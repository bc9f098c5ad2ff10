namespace SemanticModelDataProvider.Resources {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SemanticModelDataProvider {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal SemanticModelDataProvider() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SemanticModelDataProvider.Resources.SemanticModelDataProvider", typeof(SemanticModelDataProvider).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The aggregate function '{0}' is not supported.
        /// </summary>
        internal static string AggregateFunctionIsNotSupportMessage {
            get {
                return ResourceManager.GetString("AggregateFunctionIsNotSupportMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The attribute '{0}' was not found.
        /// </summary>
        internal static string AttributeNotFoundMessage {
            get {
                return ResourceManager.GetString("AttributeNotFoundMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The data type '{0}' is not supported.
        /// </summary>
        internal static string DataTypeIsNotSupports {
            get {
                return ResourceManager.GetString("DataTypeIsNotSupports", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The entity '{0}' was not found.
        /// </summary>
        internal static string EntityNotFoundMessage {
            get {
                return ResourceManager.GetString("EntityNotFoundMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The expression has an invalid type.
        /// </summary>
        internal static string ExpressionHasInvalidTypeMessage {
            get {
                return ResourceManager.GetString("ExpressionHasInvalidTypeMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The attribute '{0}' is aggregate but has no expression.
        /// </summary>
        internal static string ExpressionIsNullMessage {
            get {
                return ResourceManager.GetString("ExpressionIsNullMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The expression node is not an attribute reference.
        /// </summary>
        internal static string ExpressionNodeIsNotAttributeReferenceNodeMessage {
            get {
                return ResourceManager.GetString("ExpressionNodeIsNotAttributeReferenceNodeMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The field index must not be negative.
        /// </summary>
        internal static string FieldIndexShouldBeGreaterThanZeroMessage {
            get {
                return ResourceManager.GetString("FieldIndexShouldBeGreaterThanZeroMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The filter is invalid.
        /// </summary>
        internal static string FilterIsInvalidMessage {
            get {
                return ResourceManager.GetString("FilterIsInvalidMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The function is not an aggregate function.
        /// </summary>
        internal static string FunctionIsNotAggregateMessage {
            get {
                return ResourceManager.GetString("FunctionIsNotAggregateMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The expression of the aggregate attribute '{0}' is not a function.
        /// </summary>
        internal static string FunctionNodeIsNullMessage {
            get {
                return ResourceManager.GetString("FunctionNodeIsNullMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The parameter was not created by this command.
        /// </summary>
        internal static string InvalidParameterTypeMessage {
            get {
                return ResourceManager.GetString("InvalidParameterTypeMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The operator '{0}' is not supported.
        /// </summary>
        internal static string OperatorIsNotSupportedMessage {
            get {
                return ResourceManager.GetString("OperatorIsNotSupportedMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The parameter '{0}' is not supplied.
        /// </summary>
        internal static string ParameterIsNotSuppliedMessage {
            get {
                return ResourceManager.GetString("ParameterIsNotSuppliedMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The query is invalid.
        /// </summary>
        internal static string QueryIsInvalidMessage {
            get {
                return ResourceManager.GetString("QueryIsInvalidMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The role '{0}' was not found.
        /// </summary>
        internal static string RoleNotFoundMessage {
            get {
                return ResourceManager.GetString("RoleNotFoundMessage", resourceCulture);
            }
        }
    }
}
