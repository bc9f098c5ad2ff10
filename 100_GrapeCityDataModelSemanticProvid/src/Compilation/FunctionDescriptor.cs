using System.Diagnostics;

namespace GrapeCity.DataModel.SemanticProvider.Compilation;

/// <summary>
/// Describes a function: its name, description, what the arguments and return types are.
/// </summary>
[DebuggerDisplay("Func='{_functionName}'")]
public class FunctionDescriptor
{
    /// <summary>
    /// All fields are set once in the constructor. The argument array is returned as is, without a
    /// copy, so callers can change its elements.
    /// </summary>
    private readonly string _functionName;
    private readonly string _description;
    private readonly string _category;
    private readonly ArgumentDescriptor _returnDescriptor;
    private readonly ArgumentDescriptor[] _argumentDescriptors;
    private readonly bool _isAggregate;

    /// <summary>
    /// This overload describes a non-aggregate function.
    /// </summary>
    internal FunctionDescriptor(string functionName, string description, string category, ArgumentDescriptor returnDescriptor, params ArgumentDescriptor[] argumentDescriptors) : this(functionName, description, category, false, returnDescriptor, argumentDescriptors)
    {
    }
    /// <summary>
    /// When argumentDescriptors receives no arguments it becomes an empty array, not null, unless
    /// null is passed explicitly.
    /// </summary>
    internal FunctionDescriptor(string functionName, string description, string category, bool isAggregate, ArgumentDescriptor returnDescriptor, params ArgumentDescriptor[] argumentDescriptors)
    {
        _functionName = functionName;
        _description = description;
        _category = category;
        _returnDescriptor = returnDescriptor;
        _argumentDescriptors = argumentDescriptors;
        _isAggregate = isAggregate;
    }

    /// <summary>
    /// Function name
    /// </summary>
    public string FunctionName
    {
        get { return _functionName; }
    }

    /// <summary>
    /// Description of the function
    /// </summary>
    public string Description
    {
        get { return _description; }
    }

    /// <summary>
    /// Argument descriptors of the function
    /// </summary>
    public ArgumentDescriptor[] ArgumentDescriptors
    {
        get { return _argumentDescriptors; }
    }

    /// <summary>
    /// Return type of the function
    /// </summary>
    public ArgumentDescriptor ReturnDescriptor
    {
        get { return _returnDescriptor; }
    }

    /// <summary>
    /// If the function returns an aggregate expression
    /// </summary>
    public bool IsAggregate
    {
        // This is metadata only. Aggregation during compilation comes from
        // ExpressionCompilationResult.IsAggregate, not from this flag.
        get { return _isAggregate; }
    }

    /// <summary>
    /// Category of the function.
    /// </summary>
    public string Category {  get { return _category; } }
}
