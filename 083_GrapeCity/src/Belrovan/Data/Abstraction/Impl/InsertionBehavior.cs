/*
 * Byte-backed enum of three insertion behaviors, with None as zero.
 */
namespace Belrovan.Data.Abstraction.Impl
{
    internal enum InsertionBehavior : byte
    {
        None = 0,
        OverwriteExisting = 1,
        ThrowOnExisting = 2,
    }
}
