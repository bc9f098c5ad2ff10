using System.Runtime.Serialization;

namespace GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;

/// <summary>
/// Thrown when a data source view or a semantic model cannot be generated.
/// </summary>
[Serializable]
public class GenerationException : SemanticModelingException
{
	public GenerationException()
	{
	}

	public GenerationException(string message) : base(message)
	{
	}

	public GenerationException(string message, Exception innerException) : base(message, innerException)
	{
	}

	protected GenerationException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
