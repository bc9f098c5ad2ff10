using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GrapeCity.DataModel.SemanticModeling.Serialization;

namespace GrapeCity.DataModel.SemanticModeling
{
	/// <summary>
	/// This class represents individual error that can occurred during processing of the semantic model.
	/// </summary>
	[Serializable()]
	public class Error: ISerializable
	{
		#region Enumerations
		/// <summary>
		/// The enumeration "StandardErrorCode" represents list of semantic modeling standard errors that can occurred.
		/// The name of each enumeration's value is the key of the corresponding error message 
		/// in the error messages resources.
		/// </summary>
		public enum StandardErrorCode
		{
			/// <summary>
			/// An argument was expected to be a scalar, non-array value.
			/// </summary>
			ArgumentCannotBeArray,

			/// <summary>
			/// An argument was unexpectedly null.
			/// </summary>
			ArgumentCannotBeNull,
			
			/// <summary>
			/// An argument number is too small. 
			/// </summary>
			ArgumentNumberIsTooSmall,

			/// <summary>
			/// Corresponding arguments types found to be different.
			/// </summary>
			ArgumentTypesDiffers,

			/// <summary>
			/// Any kind a value overriding using binding expression or static value would probably be 
			/// a semantic error that could cause inconsistent semantic model behavior. That's why this 
			/// attempt is considered as a semantic error too.
			/// </summary>
			AttemptToOverrideValueForEntityParameterWithStaticValue,

			/// <summary>
			/// A calculated attribute has different result data type with its expression.
			/// </summary>
			AttributeAndItsExpressionDataTypeMismatch,
			
			/// <summary>
			/// A calculated attribute has Is Aggregate property and its expression is not aggregate, or vice versa.
			/// </summary>
			AttributeAndItsExpressionIsAggregateMismatch,

			/// <summary>
			/// A calculated attribute has Is Nullable property while its expression may return only non-null value,
			/// or vice versa. 
			/// </summary>
			AttributeAndItsExpressionIsNullableMismatch,

			/// <summary>
			/// This is a case when an attribute reference object doesn't have nether attribute id nor 
			/// calculated attribute name.
			/// </summary>
			AttributeReferenceAttributeIsNull,
			
			/// <summary>
			/// This is a case when an attribute referenced by an attribute reference object doesn't 
			/// correspond semantically to the last node of the path expression in this object.
			/// </summary>
			AttributeReferenceDoesNotCorrespondToPath,
			
			/// <summary>
			/// Any non-entity expression is requried to have an empty grouping details.
			/// </summary>
			NonEntityGroupingExpressionRequiresEmptyDetails,

			/// <summary>
			/// Grouping on binary value is probablly a semantic error.
			/// </summary>
			GroupingOnBinary,

			/// <summary>
			/// Since grouping by the expression with the data type that we would like to discourage
			/// is probably a semantic error, it is considered as a such.
			/// </summary>
			GroupingOnDiscouraged,

			/// <summary>
			/// It is a semantic error to perform grouping on aggregate expression.
			/// </summary>
			GroupingOnAggregate,

			/// <summary>
			/// There is no array-type semantics.
			/// </summary>
			GroupingOnArray,
			
			/// <summary>
			/// Function name is literally required and could not be empty string.
			/// </summary>
			EmptyFunctionName,

			/// <summary>
			/// It's required that each entity must have one or more attributes that identifies it.
			/// One of them should be specified with IsIdentifying flag and all of them should be 
			/// listed in UniqueNameAttributes references.
			/// </summary>
			EmptyIdentifyingAttributes,

			/// <summary>
			/// This is a case when an entity refenced by an entity reference object doesn't semantically
			/// correspond to the last node of the path expression in this object.
			/// </summary>
			EntityReferenceDoesNotCorrespondToPath,
			
			/// <summary>
			/// This error is for convinience only and presumes that function implementation should be 
			/// provided just like it was done for native functions.
			/// </summary>
			FunctionIsNotSupported,
			
			/// <summary>
			/// Base entity for a hierarchy shouldn't be null.
			/// </summary>
			HierarchyBaseEntityIsNull,

			/// <summary>
			/// IfTrue, IfFalse arguments defines result data out of which at least one is returned. 
			/// That's why it's requred to be consistent.
			/// </summary>
			IfArgumentsDataTypesDiffers,
			
			/// <summary>
			/// Corresponding arguments types found to be inconsistent.
			/// </summary>
			InconsistentArgumentTypes,

			/// <summary>
			/// Path is required to be consistent in semantic model.
			/// </summary>
			InconsistentPath,

			/// <summary>
			/// A literal or null expression node has non-empty path. 
			/// </summary>
			LiteralAndNullCannotHasPath,

			/// <summary>
			/// Missing value for the required query entity parameter.
			/// </summary>
			MissingValueForRequiredEntityParameter,

			/// <summary>
			/// Aggregate functions nesting expressions are considered illegal and 
			/// could not be evaluated properly.
			/// </summary>
			NestedAggregate,
			
			/// <summary>
			/// Attribute is found expected to be aggregate (semantically incorrect location)
			/// but isn't.
			/// </summary>
			NonAggregateAttributeInAggregateCollection,

			/// <summary>
			/// Method IList.ToArray unexpectedly has odd number of arguments. 
			/// </summary>
			NotEvenArgumentNumber,

			/// <summary>
			/// An attribute id is considered invalid if its not equal to System.Guid.Empty 
			/// and the attribute with this id doesn't exist in jurisdiction (semantic model
			/// or containing role).
			/// </summary>
			NotValidAttributeId,

			/// <summary>
			/// An entity id is considered invalid if its not equal to System.Guid.Empty 
			/// and the entity with this id doesn't exist in semantic model.
			/// </summary>
			NotValidEntityId,

			/// <summary>
			/// During evaluation of the semantic model a grouping number 
			/// could be out of range or belongs to other semantic model.
			/// </summary>
			NotValidGroupingNumber,

			/// <summary>
			/// A hierarchy number is considered invalid if it doesn't correspond to 
			/// a hierarchy in an entity (a role) or semantic model.
			/// </summary>
			NotValidHierarchyNumber,

			/// <summary>
			/// An measure group number is considered invalid if it doesn't correspond to 
			/// a measure group in an entity (a role) or semantic model.
			/// </summary>
			NotValidMeasureGroupNumber,

			/// <summary>
			/// A role id is considered invalid if it's not equal to System.Guid.Empty and
			/// the role with this id doesn't exist in a semantic model.
			/// </summary>
			NotValidRoleId,

			/// <summary>
			/// There is no indication in attribute reference to what attribute 
			/// it really identifying (neither AttributeId nor CalculatedAttribute 
			/// properties are defined).
			/// </summary>
			NullAttributeInAttributeReference,

			/// <summary>
			/// Semantic model shouldn't doesn't contain a data source view. 
			/// </summary>
			NullDataSourceViewInSemanticModel,

			/// <summary>
			/// This is a case when an attribute reference object doesn't have an entity.
			/// </summary>
			NullEntityInAttributeReference,

			/// <summary>
			/// This is a case when an entity reference object doesn't have an entity.
			/// </summary>
			NullEntityInEntityReference,

			/// <summary>
			/// An expression node in an order clause shouldn't doesn't contain a data source view. 
			/// </summary>
			NullExpressionNode,

			/// <summary>
			/// A grouping expression shouldn't be null.
			/// </summary>
			NullExpressionInGrouping,
			
			/// <summary>
			/// A function name shouldn't be null.
			/// </summary>
			NullFunctionName,

			/// <summary>
			/// A method arguments collection shouldn't contain a null argument.
			/// </summary>
			NullInAggregateFunction,

			/// <summary>
			/// A related role property of an entity is not defined.
			/// </summary>
			NullRelatedRole,
			
			/// <summary>
			/// This is a case when an attribute reference object doesn't have a role in jurisdiction.
			/// </summary>
			NullRoleInAttributeReference,

			/// <summary>
			/// Any path of the expression should have a navigation 1:M path stage.
			/// </summary>
			NullRoleInExpressionPath,

			/// <summary>
			/// Name of a parameter shouldn't be null.
			/// </summary>
			NullParameterNameInSemanticQuery,

			/// <summary>
			/// Parameter shouldn't be null.
			/// </summary>
			NullParameterReference,

			/// <summary>
			/// Parent semantic model shouldn't be null.
			/// </summary>
			NullSemanticModelInAttribute,
			
			/// <summary>
			/// Parent semantic model shouldn't be null.
			/// </summary>
			NullSemanticModelInEntity,
			
			/// <summary>
			/// Parent semantic model shouldn't be null.
			/// </summary>
			NullSemanticModelInRole,

			/// <summary>
			/// Parent semantic model shouldn't be null.
			/// </summary>
			NullSemanticModelInSemanticQuery,

			/// <summary>
			/// This is a case when an path from some attribute has a part of path that passes 1:M 
			/// navigation, in the same time the context of the attribute disallows this.
			/// </summary>
			OneToManyPathNotAllowedInCurrentContext,

			/// <summary>
			/// Path must coordinate with an attribute ends it.
			/// </summary>
			PathAndAttributeNotCoordianted,
			
			/// <summary>
			/// Perspectives are not supported yet.
			/// </summary>
			PerspectivesNotSupported,
			
			/// <summary>
			/// Path must be coordinated in semantic model.
			/// </summary>
			UncoordinatedPath,
			
			/// <summary>
			/// Attribute is found unexpected (semantically incorrect location). 
			/// </summary>
			UnexpectedParameterReference,

			/// <summary>
			/// An attribute invalid binding means that it could not be found in the specified jurisdiction.
			/// </summary>
			UnresolvedAttributeBinding,

			/// <summary>
			/// An entity invalid binding means that it could not be found in the semantic model.
			/// </summary>
			UnresolvedEntityBinding,

			/// <summary>
			/// A general of any object invalid binding means that it exists neither in 
			/// semantic model nor in its closest relative.
			/// </summary>
			UnresolvedReference,

			/// <summary>
			/// A role invalid binding means that it could not be found in the semantic model.
			/// </summary>
			UnresolvedRoleBinding,

			/// <summary>
			/// Specific number of argument expected in some native functions.
			/// </summary>
			WrongArgumentNumber,

			/// <summary>
			/// Arguments types in some functions such as IF, IFNA, COALESCE should be boolean.
			/// </summary>
			WrongArgumentType,

			/// <summary>
			/// There is a limit on the constant for a person's attribute.
			/// </summary>
			WrongDatePartValue,

			/// <summary>
			/// The semantic query has no semantic model.
			/// </summary>
			ModelIsNull,

			/// <summary>
			/// A semantic query may hold only one hierarchy.
			/// </summary>
			OnlyOneHierarchyIsAllowed,

			/// <summary>
			/// A semantic query may hold only one measure group.
			/// </summary>
			OnlyOneMeasureGroupIsAllowed,

			/// <summary>
			/// A query parameter has no name.
			/// </summary>
			EmptyReservedParameter,

			/// <summary>
			/// The base entity of the hierarchy is not set.
			/// </summary>
			ByEntityIsNull,

			/// <summary>
			/// The expression of grouping '{0}' does not reference an entity.
			/// </summary>
			GroupingExpressionIsNotEntitiyReferenceNode,

			/// <summary>
			/// The expression of grouping '{0}' is an array.
			/// </summary>
			GroupingExpressionIsArray,

			/// <summary>
			/// The data type of the expression of grouping '{0}' is an array.
			/// </summary>
			GroupingExpressionDataTypeIsArray,

			/// <summary>
			/// The expression of grouping '{0}' is an aggregate.
			/// </summary>
			GroupingExpressionIsAggregation,

			/// <summary>
			/// Grouping by the expression of grouping '{0}' is discouraged.
			/// </summary>
			DiscourageByGroupingExpression,

			/// <summary>
			/// The entity parameter '{0}' needs a value.
			/// </summary>
			ModelParamterRequired,

			/// <summary>
			/// The entity parameter '{0}' is given more than once.
			/// </summary>
			ModelParamterDuplicated,

			/// <summary>
			/// The semantic query holds an expression with no node.
			/// </summary>
			QueryContainsNullNode
		}
		#endregion

		#region Helper classes
		/// <summary>
		/// These keys are written by GetObjectData and read back by the serialization constructor.
		/// Renaming one makes previously serialized errors unreadable.
		/// </summary>
		private static class Serialization 
		{
			internal const string Arguments = "Arguments";
			internal const string ErrorCode = "ErrorCode";
			internal const string Level = "Level";
			internal const string Message = "Message";
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Initializer of a "Error" class instance with all necessary parameters.
		/// </summary>
		/// <param name="level">
		/// Defines what error level should be assotiated with new instance.
		/// <seealso cref="ErrorLevel"/>
		/// </param>
		/// <param name="errorCode">
		/// Error code.
		/// </param>
		/// <param name="message">
		/// Error message.
		/// </param>
		/// <param name="arguments">
		/// Additional error information.
		/// </param>
		public Error(ErrorLevel level, int errorCode, string message, params object[] arguments)
		{
			// The message is stored unformatted, together with its arguments. Formatting is
			// deferred to the Message getter.
			_level = level;
			_errorCode = errorCode;
			// The message is not checked against the standard table here. Only the code-only and
			// message-only constructors look it up.
			_message = message;
			// Because of params, a call with no extra arguments stores an empty array rather than
			// null.
			_arguments = arguments;
		}
		
		/// <summary>
		/// Initializer of a "Error" class instance with all necessary parameters but the message.
		/// </summary>
		/// <param name="level">
		/// Defines what error level should be assotiated with new instance.
		/// <seealso cref="ErrorLevel"/>
		/// </param>
		/// <param name="errorCode">
		/// Error code.
		/// </param>
		/// <param name="arguments">
		/// Additional error information.
		/// </param>
		public Error(ErrorLevel level, int errorCode, params object[] arguments) : 
			this(level, errorCode, GetStandardErrorMessage(errorCode), arguments)
		{
		}
		
		/// <summary>
		/// Initializer of a "Error" class instance with all necessary parameters but the errorCode.
		/// </summary>
		/// <param name="level">
		/// Defines what error level should be assotiated with new instance.
		/// <seealso cref="ErrorLevel"/>
		/// </param>
		/// <param name="message">
		/// Error message.
		/// </param>
		/// <param name="arguments">
		/// Additional error information.
		/// </param>
		public Error(ErrorLevel level, string message, params object[] arguments) : 
			this(level, GetStandardErrorCode(message), message, arguments)
		{
		}
		
		/// <summary>
		/// Initializer of object's instance used in deserialization process.
		/// </summary>
		/// <param name="info">
		/// Serialization information.
		/// </param>
		/// <param name="context">
		/// Context for deserialization.
		/// </param>
		protected Error(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			// Values are looked up by key, so the read order need not match the write order in
			// GetObjectData. A missing key throws SerializationException.
			_arguments = (object[]) info.GetValue(Serialization.Arguments, typeof (object[]));
			_errorCode = info.GetInt32(Serialization.ErrorCode);
			// Level goes through the object overload of AddValue, so it is read back with GetValue
			// and cast.
			_level = (ErrorLevel)info.GetValue(Serialization.Level, typeof(ErrorLevel));
			_message = info.GetString(Serialization.Message);
		}
		#endregion
		
		#region Serialization
		/// <summary>
		/// Method used by the deserialization engine to initialize
		/// the data store for deserialization.
		/// </summary>
		/// <param name="info">
		/// Deserialization data.
		/// </param>
		/// <param name="context">
		/// Deserialization context.
		/// </param>
		public void GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			if (info == null) 
				throw new ArgumentNullException("info");

			// Arguments are stored as an object array, so every argument must itself be
			// serializable for the error to serialize.
			info.AddValue(Serialization.Arguments, _arguments);
			info.AddValue(Serialization.ErrorCode, _errorCode);
			info.AddValue(Serialization.Level, _level);
			info.AddValue(Serialization.Message, _message);
		}
		#endregion

		#region Open properties
		/// <summary>
		/// Property returns level of an error.
		/// </summary>
		public ErrorLevel Level
		{
			get { return _level; }
		}
		
		/// <summary>
		/// An error code.
		/// </summary>
		public int ErrorCode
		{
			// For standard errors this is the integer value of a StandardErrorCode member. Codes
			// passed to the first constructor are not checked.
			get { return _errorCode; }
		}

		/// <summary>
		/// An error message.
		/// </summary>
		public string Message
		{
			// Formatting runs on every read. A placeholder that refers past the end of the
			// arguments throws FormatException here rather than when the error is created. Braces
			// meant literally must be doubled.
			get { return string.Format(_message, _arguments); }
		}
		#endregion
		
		#region Local methods
		/// <summary>
		/// Used by the constructor that takes only a code. The code must be the integer value of a
		/// StandardErrorCode member; any other value throws SemanticModelingException.
		/// </summary>
		private static string GetStandardErrorMessage(int errorCode)
		{
			if (standardMessages.ContainsKey(errorCode)) 
				return standardMessages[errorCode];

			throw new SemanticModelingException(string.Format("No description available for the error #{0}.", errorCode));
		}

		/// <summary>
		/// Reverse lookup used by the constructor that takes only a message. The match is exact and
		/// case-sensitive against the resource text loaded at type initialization. A message in
		/// another culture, or with any change of wording, throws SemanticModelingException.
		/// </summary>
		private static int GetStandardErrorCode(string message)
		{
			if (standardCodes.ContainsKey(message))
				return standardCodes[message];

			throw new SemanticModelingException(string.Format("No error code available for the message \"{0}\".", message));
		}
		#endregion

		#region Private fields
		/// <summary>
		/// Both maps are filled once by the static constructor and only read afterwards.
		/// </summary>
		private static readonly Dictionary<int, string> standardMessages;
		private static readonly Dictionary<string, int> standardCodes;

		private readonly ErrorLevel _level;
		private readonly int _errorCode;
		private readonly string _message;
		private readonly object[] _arguments;
		#endregion

		#region Static constructor
		/// <summary>
		/// Runs once before the first use of Error. If it throws, the type fails to initialize and
		/// every later use of Error throws TypeInitializationException.
		/// </summary>
		static Error()
		{
			standardMessages = new Dictionary<int, string>();
			standardCodes = new Dictionary<string, int>();

			// Each enum member name doubles as its resource key. The codes are the members'
			// implicit ordinal values, starting at zero in declaration order. Inserting or
			// reordering members changes the codes of all later members, including codes already
			// stored in serialized errors.
			foreach (var name in Enum.GetNames(typeof (StandardErrorCode)))
			{
				// GetString is called without a culture, so messages come from the UI culture of
				// the thread that first touches Error. The ErrorMessages.Culture setting is not
				// consulted here.
				standardMessages.Add((int)Enum.Parse(typeof(StandardErrorCode), name), ErrorMessages.ResourceManager.GetString(name));
				standardCodes.Add(ErrorMessages.ResourceManager.GetString(name), (int)Enum.Parse(typeof(StandardErrorCode), name));
			}
		}
		#endregion
	}
}
