/*
 * Keeps the current user's claims as an ambient value per async flow. UserContextAccessor stores a
 * UserContext in an AsyncLocal holder, and UserContext.Current reads and writes through it.
 * UserContext itself only wraps a claim array and enumerates it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;

internal class UserContextAccessor
{
    private static readonly AsyncLocal<UserContextHolder> _UserContextCurrent = new AsyncLocal<UserContextHolder>();

    public static UserContext UserContext
    {
        get => _UserContextCurrent.Value?.Context;
        set
        {
            // The holder object is shared by every async flow that inherited it, so clearing its
            // Context makes those flows read null too; the new holder is seen only by this flow
            // and the flows it starts.
            var holder = _UserContextCurrent.Value;
            if (holder != null)
                // Clear current Data trace explicitly, in case it was set in current async local context before, 
                // and we don't want that to be bubble up to parent context.
                holder.Context = null;

            // Assigning null leaves the cleared holder in place, so the getter then returns null.
            if (value != null)
                _UserContextCurrent.Value = new UserContextHolder { Context = value };
        }
    }

    private class UserContextHolder
    {
        public UserContext Context;
    }
}

public sealed class UserContext : IEnumerable<Claim>
{
    private readonly Claim[] _underlyingClaims;

    internal UserContext(Claim[] userClaims)
    {
        // Stores the array reference as given, so later changes to the array show up when the
        // context is enumerated.
        _underlyingClaims = userClaims;
    }
    //
    // 摘要:
    //     Gets or sets context for current request.
    //
    // 返回结果:
    //     Current UserContext
    public static UserContext Current
    {
        get => UserContextAccessor.UserContext;
        set
        {
            // Null is ignored here, so Current cannot clear the context; only the accessor setter
            // can.
            if (value != null)
            {
                UserContextAccessor.UserContext = value;
            }
        }
    }

    public static implicit operator UserContext(Claim[] claims) => new UserContext(claims);

    public IEnumerator<Claim> GetEnumerator()
    {
        return new UserContextEnumerator(_underlyingClaims);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    private class UserContextEnumerator : IEnumerator<Claim>
    {
        private readonly IEnumerator<Claim> _underlyingEnumerator;

        public UserContextEnumerator(IEnumerable<Claim> enumerable)
        {
            _underlyingEnumerator = enumerable.GetEnumerator();
        }

        public Claim Current => _underlyingEnumerator.Current;

        object IEnumerator.Current => _underlyingEnumerator.Current;

        public void Dispose()
        {
            _underlyingEnumerator.Dispose();
        }

        public bool MoveNext()
        {
            return _underlyingEnumerator.MoveNext();
        }

        public void Reset()
        {
            _underlyingEnumerator.Reset();
        }
    }
}
