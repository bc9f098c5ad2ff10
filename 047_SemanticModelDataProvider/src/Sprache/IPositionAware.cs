/*
 * Lets a parsed value be given its start position and length.
 */
namespace SemanticModelDataProvider.Sprache
{
    interface IPositionAware<out T>
    {
        T SetPos(Position startPos, int length);
    }
}
