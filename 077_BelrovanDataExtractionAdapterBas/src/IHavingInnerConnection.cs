/*
 * Exposes the wrapped provider connection that adapter commands bind their inner command to.
 */
using System.Data.Common;

namespace Belrovan.Data.Extraction.Adapter.Base
{
    internal interface IHavingInnerConnection
    {
        DbConnection InnerConnection { get; }
    }
}
