namespace GrapeCity.DataModel.SemanticModeling {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
#pragma warning disable 1591
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ErrorMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessages() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GrapeCity.DataModel.SemanticModeling.ErrorMessages", typeof(ErrorMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An argument was expected to be a scalar, non-array value..
        /// </summary>
        public static string ArgumentCannotBeArray {
            get {
                return ResourceManager.GetString("ArgumentCannotBeArray", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An argument was unexpectedly null..
        /// </summary>
        public static string ArgumentCannotBeNull {
            get {
                return ResourceManager.GetString("ArgumentCannotBeNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An argument number is too small..
        /// </summary>
        public static string ArgumentNumberIsTooSmall {
            get {
                return ResourceManager.GetString("ArgumentNumberIsTooSmall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Corresponding arguments types found to be different..
        /// </summary>
        public static string ArgumentTypesDiffers {
            get {
                return ResourceManager.GetString("ArgumentTypesDiffers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any kind a value overriding using binding expression or static value would probably be a semantic error that could cause inconsistent semantic model behavior. That&apos;s why this attempt is considered as a semantic error too..
        /// </summary>
        public static string AttemptToOverrideValueForEntityParameterWithStaticValue {
            get {
                return ResourceManager.GetString("AttemptToOverrideValueForEntityParameterWithStaticValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A calculated attribute has different result data type with its expression..
        /// </summary>
        public static string AttributeAndItsExpressionDataTypeMismatch {
            get {
                return ResourceManager.GetString("AttributeAndItsExpressionDataTypeMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A calculated attribute has Is Aggregate property and its expression is not aggregate, or vice versa..
        /// </summary>
        public static string AttributeAndItsExpressionIsAggregateMismatch {
            get {
                return ResourceManager.GetString("AttributeAndItsExpressionIsAggregateMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A calculated attribute has Is Nullable property while its expression may return only non-null value, or vice versa. .
        /// </summary>
        public static string AttributeAndItsExpressionIsNullableMismatch {
            get {
                return ResourceManager.GetString("AttributeAndItsExpressionIsNullableMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This is a case when an attribute reference object doesn&apos;t have nether attribute id nor calculated attribute name..
        /// </summary>
        public static string AttributeReferenceAttributeIsNull {
            get {
                return ResourceManager.GetString("AttributeReferenceAttributeIsNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This is a case when an attribute referenced by an attribute reference object doesn&apos;t correspond semantically to the last node of the path expression in this object..
        /// </summary>
        public static string AttributeReferenceDoesNotCorrespondToPath {
            get {
                return ResourceManager.GetString("AttributeReferenceDoesNotCorrespondToPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Function name is literally required and could not be empty string..
        /// </summary>
        public static string EmptyFunctionName {
            get {
                return ResourceManager.GetString("EmptyFunctionName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to It&apos;s required that each entity must have one or more attributes that identifies it. One of them should be specified with IsIdentifying flag and all of them should be listed in UniqueNameAttributes references..
        /// </summary>
        public static string EmptyIdentifyingAttributes {
            get {
                return ResourceManager.GetString("EmptyIdentifyingAttributes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This is a case when an entity refenced by an entity reference object doesn&apos;t semantically correspond to the last node of the path expression in this object..
        /// </summary>
        public static string EntityReferenceDoesNotCorrespondToPath {
            get {
                return ResourceManager.GetString("EntityReferenceDoesNotCorrespondToPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This error is for convinience only and presumes that function implementation should be provided just like it was done for native functions..
        /// </summary>
        public static string FunctionIsNotSupported {
            get {
                return ResourceManager.GetString("FunctionIsNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to It is a semantic error to perform grouping on aggregate expression..
        /// </summary>
        public static string GroupingOnAggregate {
            get {
                return ResourceManager.GetString("GroupingOnAggregate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is no array-type semantics..
        /// </summary>
        public static string GroupingOnArray {
            get {
                return ResourceManager.GetString("GroupingOnArray", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grouping on binary value is probablly a semantic error..
        /// </summary>
        public static string GroupingOnBinary {
            get {
                return ResourceManager.GetString("GroupingOnBinary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Since grouping by the expression with the data type that we would like to discourage is probably a semantic error, it is considered as a such..
        /// </summary>
        public static string GroupingOnDiscouraged {
            get {
                return ResourceManager.GetString("GroupingOnDiscouraged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Base entity for a hierarchy shouldn&apos;t be null..
        /// </summary>
        public static string HierarchyBaseEntityIsNull {
            get {
                return ResourceManager.GetString("HierarchyBaseEntityIsNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IfTrue, IfFalse arguments defines result data out of which at least one is returned.  That&apos;s why it&apos;s requred to be consistent..
        /// </summary>
        public static string IfArgumentsDataTypesDiffers {
            get {
                return ResourceManager.GetString("IfArgumentsDataTypesDiffers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Corresponding arguments types found to be inconsistent..
        /// </summary>
        public static string InconsistentArgumentTypes {
            get {
                return ResourceManager.GetString("InconsistentArgumentTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path is required to be consistent in semantic model..
        /// </summary>
        public static string InconsistentPath {
            get {
                return ResourceManager.GetString("InconsistentPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A literal or null expression node has non-empty path. .
        /// </summary>
        public static string LiteralAndNullCannotHasPath {
            get {
                return ResourceManager.GetString("LiteralAndNullCannotHasPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing value for the required query entity parameter..
        /// </summary>
        public static string MissingValueForRequiredEntityParameter {
            get {
                return ResourceManager.GetString("MissingValueForRequiredEntityParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Aggregate functions nesting expressions are considered illegal and could not be evaluated properly..
        /// </summary>
        public static string NestedAggregate {
            get {
                return ResourceManager.GetString("NestedAggregate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attribute is found expected to be aggregate (semantically incorrect location) but isn&apos;t..
        /// </summary>
        public static string NonAggregateAttributeInAggregateCollection {
            get {
                return ResourceManager.GetString("NonAggregateAttributeInAggregateCollection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any non-entity expression is requried to have an empty grouping details..
        /// </summary>
        public static string NonEntityGroupingExpressionRequiresEmptyDetails {
            get {
                return ResourceManager.GetString("NonEntityGroupingExpressionRequiresEmptyDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Method IList.ToArray unexpectedly has odd number of arguments. .
        /// </summary>
        public static string NotEvenArgumentNumber {
            get {
                return ResourceManager.GetString("NotEvenArgumentNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An attribute id is considered invalid if its not equal to System.Guid.Empty and the attribute with this id doesn&apos;t exist in jurisdiction (semantic model or containing role)..
        /// </summary>
        public static string NotValidAttributeId {
            get {
                return ResourceManager.GetString("NotValidAttributeId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An entity id is considered invalid if its not equal to System.Guid.Empty and the entity with this id doesn&apos;t exist in semantic model..
        /// </summary>
        public static string NotValidEntityId {
            get {
                return ResourceManager.GetString("NotValidEntityId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to During evaluation of the semantic model a grouping number could be out of range or belongs to other semantic model..
        /// </summary>
        public static string NotValidGroupingNumber {
            get {
                return ResourceManager.GetString("NotValidGroupingNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A hierarchy number is considered invalid if it doesn&apos;t correspond to a hierarchy in an entity (a role) or semantic model..
        /// </summary>
        public static string NotValidHierarchyNumber {
            get {
                return ResourceManager.GetString("NotValidHierarchyNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An measure group number is considered invalid if it doesn&apos;t correspond to a measure group in an entity (a role) or semantic model..
        /// </summary>
        public static string NotValidMeasureGroupNumber {
            get {
                return ResourceManager.GetString("NotValidMeasureGroupNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A role id is considered invalid if it&apos;s not equal to System.Guid.Empty and the role with this id doesn&apos;t exist in a semantic model..
        /// </summary>
        public static string NotValidRoleId {
            get {
                return ResourceManager.GetString("NotValidRoleId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is no indication in attribute reference to what attribute it really identifying (neither AttributeId nor CalculatedAttribute properties are defined)..
        /// </summary>
        public static string NullAttributeInAttributeReference {
            get {
                return ResourceManager.GetString("NullAttributeInAttributeReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Semantic model shouldn&apos;t doesn&apos;t contain a data source view. .
        /// </summary>
        public static string NullDataSourceViewInSemanticModel {
            get {
                return ResourceManager.GetString("NullDataSourceViewInSemanticModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This is a case when an attribute reference object doesn&apos;t have an entity..
        /// </summary>
        public static string NullEntityInAttributeReference {
            get {
                return ResourceManager.GetString("NullEntityInAttributeReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This is a case when an entity reference object doesn&apos;t have an entity..
        /// </summary>
        public static string NullEntityInEntityReference {
            get {
                return ResourceManager.GetString("NullEntityInEntityReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A grouping expression shouldn&apos;t be null..
        /// </summary>
        public static string NullExpressionInGrouping {
            get {
                return ResourceManager.GetString("NullExpressionInGrouping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An expression node in an order clause shouldn&apos;t doesn&apos;t contain a data source view. .
        /// </summary>
        public static string NullExpressionNode {
            get {
                return ResourceManager.GetString("NullExpressionNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A function name shouldn&apos;t be null..
        /// </summary>
        public static string NullFunctionName {
            get {
                return ResourceManager.GetString("NullFunctionName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A method arguments collection shouldn&apos;t contain a null argument..
        /// </summary>
        public static string NullInAggregateFunction {
            get {
                return ResourceManager.GetString("NullInAggregateFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name of a parameter shouldn&apos;t be null..
        /// </summary>
        public static string NullParameterNameInSemanticQuery {
            get {
                return ResourceManager.GetString("NullParameterNameInSemanticQuery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameter shouldn&apos;t be null..
        /// </summary>
        public static string NullParameterReference {
            get {
                return ResourceManager.GetString("NullParameterReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A related role property of an entity is not defined..
        /// </summary>
        public static string NullRelatedRole {
            get {
                return ResourceManager.GetString("NullRelatedRole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This is a case when an attribute reference object doesn&apos;t have a role in jurisdiction..
        /// </summary>
        public static string NullRoleInAttributeReference {
            get {
                return ResourceManager.GetString("NullRoleInAttributeReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any path of the expression should have a navigation 1:M path stage..
        /// </summary>
        public static string NullRoleInExpressionPath {
            get {
                return ResourceManager.GetString("NullRoleInExpressionPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parent semantic model shouldn&apos;t be null..
        /// </summary>
        public static string NullSemanticModelInAttribute {
            get {
                return ResourceManager.GetString("NullSemanticModelInAttribute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parent semantic model shouldn&apos;t be null..
        /// </summary>
        public static string NullSemanticModelInEntity {
            get {
                return ResourceManager.GetString("NullSemanticModelInEntity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parent semantic model shouldn&apos;t be null..
        /// </summary>
        public static string NullSemanticModelInRole {
            get {
                return ResourceManager.GetString("NullSemanticModelInRole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parent semantic model shouldn&apos;t be null..
        /// </summary>
        public static string NullSemanticModelInSemanticQuery {
            get {
                return ResourceManager.GetString("NullSemanticModelInSemanticQuery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This is a case when an path from some attribute has a part of path that passes 1:M  navigation, in the same time the context of the attribute disallows this..
        /// </summary>
        public static string OneToManyPathNotAllowedInCurrentContext {
            get {
                return ResourceManager.GetString("OneToManyPathNotAllowedInCurrentContext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path must coordinate with an attribute ends it..
        /// </summary>
        public static string PathAndAttributeNotCoordianted {
            get {
                return ResourceManager.GetString("PathAndAttributeNotCoordianted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Perspectives are not supported yet..
        /// </summary>
        public static string PerspectivesNotSupported {
            get {
                return ResourceManager.GetString("PerspectivesNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string reporting that a semantic model has no data source.
        /// </summary>
        public static string ThereIsNoDataSourceInSemanticModel {
            get {
                return ResourceManager.GetString("ThereIsNoDataSourceInSemanticModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path must be coordinated in semantic model..
        /// </summary>
        public static string UncoordinatedPath {
            get {
                return ResourceManager.GetString("UncoordinatedPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attribute is found unexpected (semantically incorrect location). .
        /// </summary>
        public static string UnexpectedParameterReference {
            get {
                return ResourceManager.GetString("UnexpectedParameterReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An attribute invalid binding means that it could not be found in the specified jurisdiction..
        /// </summary>
        public static string UnresolvedAttributeBinding {
            get {
                return ResourceManager.GetString("UnresolvedAttributeBinding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An entity invalid binding means that it could not be found in the semantic model..
        /// </summary>
        public static string UnresolvedEntityBinding {
            get {
                return ResourceManager.GetString("UnresolvedEntityBinding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A general of any object invalid binding means that it exists neither in  semantic model nor in its closest relative..
        /// </summary>
        public static string UnresolvedReference {
            get {
                return ResourceManager.GetString("UnresolvedReference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A role invalid binding means that it could not be found in the semantic model..
        /// </summary>
        public static string UnresolvedRoleBinding {
            get {
                return ResourceManager.GetString("UnresolvedRoleBinding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specific number of argument expected in some native functions..
        /// </summary>
        public static string WrongArgumentNumber {
            get {
                return ResourceManager.GetString("WrongArgumentNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arguments types in some functions such as IF, IFNA, COALESCE should be boolean..
        /// </summary>
        public static string WrongArgumentType {
            get {
                return ResourceManager.GetString("WrongArgumentType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is a limit on the constant for a person&apos;s attribute..
        /// </summary>
        public static string WrongDatePartValue {
            get {
                return ResourceManager.GetString("WrongDatePartValue", resourceCulture);
            }
        }
    }
#pragma warning restore 1591
}
