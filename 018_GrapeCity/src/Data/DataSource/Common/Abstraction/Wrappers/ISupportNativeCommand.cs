/*
 * Marks a command wrapper that reports whether its text is a native query.
 */
namespace GrapeCity.Data.DataSource.Common.Abstraction.Wrappers
{
    public interface ISupportNativeCommand
    {
        bool IsNativeQuery { get; }
    }
}
