/*
 * Disposable lock handle with an explicit Release and a Refresh that returns a bool.
 */
using System;

namespace Grapecity.Enterprise.Server.Services
{
    internal interface ILockReleaser : IDisposable
    {
        void Release();
        bool Refresh();
    }
}
