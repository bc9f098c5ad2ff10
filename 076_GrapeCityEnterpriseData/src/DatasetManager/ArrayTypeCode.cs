/*
 * Byte codes telling a variant array from an object array.
 */
namespace GrapeCity.Enterprise.Data.DatasetManager
{
    internal static class ArrayTypeCode
    {
        public const byte VARIANT = 0;
        public const byte OBJECT = 1;
    }
}
