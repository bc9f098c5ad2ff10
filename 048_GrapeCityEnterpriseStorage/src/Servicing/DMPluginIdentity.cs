/*
 * Maps a small integer to one of twenty empty nested marker classes, so callers can get a distinct
 * closed type such as PluginIdentity<IdentityClass3> for each plugin slot. Get searches the nested
 * types by name suffix and throws StorageInternalException when no marker is found.
 */
using System.Reflection;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Servicing;

/// <summary>
///     <see cref="PluginIdentity{T}" />被实体化以后的泛型类型
///     在作为<see cref="Configuration.StorageDataPluginConfig" />的属性使用时，
///     用于使用特定的linq查询逻辑。
///     在作为非重名的数据对象时，用于创建数据插件。数值不能重名。
/// </summary>
internal class PluginIdentity<T>
{
}

/// <summary>
///     <see cref="PluginIdentity{T}" />被实体化以后的泛型类型的缓冲类。
/// </summary>
internal class PluginIdentityTypeBuilder
{
    /// <summary>
    /// Returns the first nested type whose name ends with the decimal text of number. Only
    /// IdentityClass0 to IdentityClass19 exist, so Get(20) finds no name ending in "20" and throws.
    /// </summary>
    public static Type Get(int number)
    {
        return typeof(PluginIdentityTypeBuilder).GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Instance)
            .FirstOrDefault(t => t.Name.EndsWith(number.ToString())) ??
               throw new StorageInternalException("Too many empty plugins.");
    }

    /// <summary>
    /// Each marker has no members and serves only as a distinct type; a new slot needs a new nested
    /// class with the next number.
    /// </summary>
    internal class IdentityClass0
    {
    }

    internal class IdentityClass1
    {
    }

    internal class IdentityClass2
    {
    }

    internal class IdentityClass3
    {
    }

    internal class IdentityClass4
    {
    }

    internal class IdentityClass5
    {
    }

    internal class IdentityClass6
    {
    }

    internal class IdentityClass7
    {
    }

    internal class IdentityClass8
    {
    }

    internal class IdentityClass9
    {
    }

    internal class IdentityClass10
    {
    }

    internal class IdentityClass11
    {
    }

    internal class IdentityClass12
    {
    }

    internal class IdentityClass13
    {
    }

    internal class IdentityClass14
    {
    }

    internal class IdentityClass15
    {
    }

    internal class IdentityClass16
    {
    }

    internal class IdentityClass17
    {
    }

    internal class IdentityClass18
    {
    }

    internal class IdentityClass19
    {
    }
}
