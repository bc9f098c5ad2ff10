/*
 * Turns a list of objects into a list of object arrays, one row per source item, filling each slot
 * by calling the matching selector on that item. Both public extension overloads only pass their
 * selectors to the private builder, which collects rows in a TupleArray.
 */
using System;
using System.Collections.Generic;
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
  /// <summary>
  /// TupleArray工具类
  /// </summary>
  public static partial class TupleArrayUtility
  {
    #region 私有方法
    /// <summary>
    /// 从一个对象中获取一个object数组
    /// </summary>
    /// <typeparam name="Tin"></typeparam>
    /// <param name="objs">对象集合</param>
    /// <returns>object数组的集合</returns>
    private static List<object[]> GetObjectsFromTupleArrayInternal<Tin>(List<Tin> objs, List<Func<Tin, object>> funcs)
    {
        var tupleArray = new TupleArray(objs.Count);
        foreach( var obj in objs)
        {
            // Each row has one slot per selector in selector order, so three selectors give every
            // item a three-element array.
            object[] objArr =new object[funcs.Count];

            for (var i = 0; i < funcs.Count; ++i)
            {
                var value = funcs[i](obj);
                objArr[i] = value;
            }
            
            tupleArray.Add(objArr);
        }
        // The rows are handed back through the TupleArray's innerLists.
        return tupleArray.innerLists;
    }

    #endregion
    
    
    #region 对象集合转换为TupleArray

    /// <summary>
    /// 对象集合转换为TupleArray
    /// </summary>
    /// <typeparam name="Tin">任意类型</typeparam>
    /// <param name="sources">任意类型集合</param>
    /// <param name="funcs">获取属性属性值Func列表</param>
    /// <returns>object数组列表</returns>
    public static List<object[]> ConvertToTupleArray<Tin>(this List<Tin> sources, List<Func<Tin, object>> funcs)
    {
        return GetObjectsFromTupleArrayInternal(sources, funcs);
    }

    /// <summary>
    /// 对象集合转换为TupleArray
    /// </summary>
    /// <typeparam name="Tin">任意类型</typeparam>
    /// <param name="sources">任意类型集合</param>
    /// <param name="funcs">获取属性属性值Func列表</param>
    /// <returns>object数组列表</returns>
    public static List<object[]> ConvertToTupleArray<Tin>(this List<Tin> sources, params Func<Tin, object>[] funcs)
    {
        // The params array is copied into a list so both overloads share one builder.
        return GetObjectsFromTupleArrayInternal(sources, new List<Func<Tin, object>>(funcs));
    }

    #endregion
  }
}
