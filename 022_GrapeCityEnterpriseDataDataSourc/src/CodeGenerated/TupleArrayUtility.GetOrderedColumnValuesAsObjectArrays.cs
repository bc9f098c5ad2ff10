/*
 * Turns each element of an async stream into an object array of named field or property values,
 * using compiled expression-tree getters. GetOrderedColumnValuesAsObjectArrays builds one combined
 * extractor with CreateColumnExtractors and applies it to every element. CreatePkValueExtractor
 * builds the same kind of extractor for members named col0, col1 and so on. CreateColumnNames
 * produces matching names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;

public static class TupleArrayUtility
{
    /// <summary>
    /// クエリ結果を取得し、列を抽出しオブジェクト配列のリストに変換する（ストリーム処理版）
    /// </summary>
    public static async IAsyncEnumerable<object[]> GetOrderedColumnValuesAsObjectArrays<Tin>(
        IAsyncEnumerable<Tin> results,
        string[] columnNames)
    {
        // Being an async iterator, this runs only on the first MoveNextAsync, so an unknown column
        // name throws then, not when the method is called.
        var extractors = CreateColumnExtractors<Tin>(columnNames); // 列抽出処理を生成し
        await foreach (var result in results) // 非同期ストリームから要素を1つずつループで取得
        {
            yield return extractors(result); // 生成した列抽出処理に渡して、その結果をyield returnで返す
        }
    }

    /// <summary>
    /// Output order follows columnNames. A duplicate name repeats its value, and an empty array
    /// gives an empty object[] for each element.
    /// </summary>
    private static Func<Tin, object[]> CreateColumnExtractors<Tin>(
        string[] columnNames)
    {
        var extractors = new List<Func<Tin, object>>();
        foreach (var columnName in columnNames) // 要素名の数だけ反復処理開始
        {
            var colName = columnName; // columnNameはこのforeach内で参照する際に、毎回生成される新しい変数に保存したい
            // The found member is used only to check it exists, so a bad name fails with a clear
            // message before the expression is built.
            var member = typeof(Tin).GetField(colName)
                     ?? (System.Reflection.MemberInfo)typeof(Tin).GetProperty(colName)
                     ?? throw new ArgumentException($"Column '{colName}' not found in type {typeof(Tin).Name}"); // 型Tin 内に保存した新しい変数に格納した要素名でフィールド（フィールド型の変数）又は プロパティを探す
            
            var parameter = Expression.Parameter(typeof(Tin), "v"); // Tin型の変数vを定義する
            var memberAccess = Expression.PropertyOrField(parameter, colName); // Tin型変数.見つかったフィールド名またはプロパティ名 の形を式で表す
            // Convert boxes value-type members so every getter fits Func<Tin, object>.
            var lambda = Expression.Lambda<Func<Tin, object>>( // v => v.見つかったフィールド名またはプロパティ名 の形をした式をロジックとして、各列取得を行う関数を定義
                Expression.Convert(memberAccess, typeof(object)),
                parameter);
            extractors.Add(lambda.Compile()); // 列取得を行う関数（ロジック）を配列に格納

        }
        var extractorsArray = extractors.ToArray(); // 列取得を行う関数を配列にまとめる
        // Each call allocates a new array. For ["a","b"] it returns [r.a, r.b].
        return r => extractorsArray
            .Select(extract => extract(r))
            .ToArray(); // これを返す
    }

    /// <summary>
    /// 同じ型TinのPK値を取り出すラムダ生成（列数は呼び出し元から渡す）
    /// </summary>
    /// <returns>r => [r.col0, r.col1, ...] の形のラムダ</returns>
    public static Func<Tin, object[]> CreatePkValueExtractor<Tin>(int columnCount)
    {
        var extractors = new List<Func<Tin, object>>();
        var param = Expression.Parameter(typeof(Tin), "r");

        // With columnCount 2 this reads r.col0 and r.col1. A count of zero or less returns an
        // empty array for every row.
        for (int i = 0; i < columnCount; i++)
        {
            string colName = $"col{i}";

            var member = typeof(Tin).GetField(colName)
                     ?? (System.Reflection.MemberInfo)typeof(Tin).GetProperty(colName)
                     ?? throw new ArgumentException($"Column '{colName}' not found in type {typeof(Tin).Name}");

            var memberAccess = Expression.PropertyOrField(param, colName);
            var lambda = Expression.Lambda<Func<Tin, object>>(
                Expression.Convert(memberAccess, typeof(object)),
                param);

            extractors.Add(lambda.Compile());
        }

        var extractorsArray = extractors.ToArray();
        return r => extractorsArray.Select(extract => extract(r)).ToArray();
    }

    /// <summary>
    /// col0 から始まる列名で配列を作る。totalCount が null の時は 784 個作る。
    /// </summary>
    public static string[] CreateColumnNames(int? totalCount)
    {
        // A count of 3 gives ["col0","col1","col2"], and a negative count gives an empty array.
        var count = totalCount ?? 784;
        var list = new List<string>();
        for (int i = 0; i < count; i++)
        {
            list.Add($"col{i}");
        }
        return list.ToArray();
    }
}
