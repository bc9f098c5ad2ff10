/*
 * Stores sort fields in a dictionary keyed by position and answers every lookup by scanning it,
 * with no separate ordered list kept beside it.
 */
namespace GrapeCity.DataModel.RelationalProvider.Querying
{
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Sort fields keyed by sort position; positions may have gaps, and enumeration follows the
  /// position.
  /// </summary>
  internal class SqlSortFieldCollection : IEnumerable
  {
    private readonly Dictionary<int, SqlSortField> _collection;

    internal SqlSortFieldCollection()
    {
      _collection = new Dictionary<int, SqlSortField>();
    }

    public bool Contains(SqlExpression field)
    {
      foreach (object item in _collection.Values)
      {
        // Compares the wrapped expressions by reference.
        if (((SqlSortField)item).TableTreeField == field)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Copies items stored in collection to a new array of SqlSortField objects.
    /// </summary>
    /// <param name="array">Array of SQlSortFields.</param>
    /// <param name="index">Integer where new array will start.</param>
    public void CopyTo(SqlSortField[] array, int index)
    {
      // Copies in the dictionary's own order, which need not match position order; the array must
      // have room from index onward or the copy throws.
      _collection.Values.CopyTo(array, index);
    }

    public IEnumerator GetEnumerator()
    {
      // Sorting on each call makes enumeration follow position: keys 2, 0, 5 yield the fields at
      // 0, 2 and 5.
      return _collection.OrderBy(pair => pair.Key).Select(pair => pair.Value).GetEnumerator();
    }

    public int IndexOf(SqlSortField value)
    {
      // Returns the position of the exact instance, or -1 when it is absent.
      foreach (KeyValuePair<int, SqlSortField> pair in _collection)
        if (pair.Value == value)
          return pair.Key;
      return -1;
    }

    public int IndexOf(SqlExpression tableTreeField)
    {
      // minSortOrder ends up holding the largest key, and the loop probes each position from 0 up
      // to it, so keys below zero are never checked.
      int minSortOrder = 0;
      foreach (var key in _collection.Keys)
      {
        if (key > minSortOrder) minSortOrder = key;
      }
      for (int i = 0; i <= minSortOrder; i++)
      {
        if (_collection.ContainsKey(i))
        {
          if (_collection[i].TableTreeField == tableTreeField)
            return i;
        }
      }
      return -1;
    }

    public void Insert(int index, SqlSortField value)
    {
      // Add throws ArgumentException when the position is already taken; the indexer setter
      // replaces instead.
      _collection.Add(index, value);
    }

    public SqlSortField this[int index]
    {
      get
      {
        // A missing position throws KeyNotFoundException.
        return _collection[index];
      }
      set
      {
        _collection[index] = value;
      }
    }

    public void Remove(SqlSortField value)
    {
      // Looks up the instance's position first, then removes that key.
      _collection.Remove(this.IndexOf(value));
    }

    public bool Contains(SqlSortField value)
    {
      foreach (SqlSortField item in _collection.Values)
      {
        if (item == value)
          return true;
      }
      return false;
    }

    public int Count
    {
      get
      {
        return _collection.Count;
      }
    }
  }
}
