/*
 * Wraps an inner exception with a fixed message when execution times out.
 */
namespace GrapeCity.DataModel.SemanticModeling.Data;
public class TimeoutException : SemanticException
{
	public TimeoutException(Exception e) : base("Execution aborted because timeout expired.", e)
	{
	}
}
