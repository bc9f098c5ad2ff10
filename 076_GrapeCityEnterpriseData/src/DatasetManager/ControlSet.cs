/*
 * ASCII control bytes as constants: null, the group, record and unit separators, and line feed.
 */
namespace GrapeCity.Enterprise.Data.DatasetManager
{
    internal static class ControlSet
    {
        public const byte NUL = 0;
        public const byte GS = 0x1d;
        public const byte RS = 0x1e;
        public const byte US = 0x1f;
        public const byte LF = 0xa;
    }
}
