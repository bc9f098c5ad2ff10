/*
 * Stores a column in dictionary-encoded form. LookUps holds each distinct value once, and Values
 * holds each row's index into LookUps. Mapping maps a value to its MapItem, which records that
 * lookup index and the row positions where the value occurs. AddValue keeps all three in step one
 * row at a time, while CalculateMappin rebuilds Mapping from LookUps and Values. ClrTypeName must
 * be set before Mapping is created, because it selects the key comparer.
 */
using Belrovan.Data.Abstraction.Impl;
using MessagePack;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.Abstraction
{
    [MessagePackObject]
    public class DataColumn
    {
        private static readonly object _emptyValue = DBNull.Value;

        [Key(0)]
        public virtual string Name { get; set; }

        [Key(1)]
        public virtual string DisplayName { get; set; }

        /// <summary>
        /// The type full name of the column value, e.g. System.String.
        /// </summary>
        [Key(2)]
        public virtual string ClrTypeName { get; set; }

        /// <summary>
        /// Indicate the specific date time type if column clr type is <code>System.DateTime</code>. 
        /// </summary>
        [Key(3)]
        public virtual string DateTimeType { get; set; }

        [Key(4)]
        public virtual TypeCategory Category { get; set; }

        [Key(5)]
        public virtual IDictionary<object, MapItem> Mapping { get; set; }

        /// <summary>
        /// Mapping values
        /// </summary>
        [Key(6)]
        public virtual List<object> LookUps { get; set; } = new List<object>();

        /// <summary>
        /// Indices or each item in LookUps, stands original order.
        /// </summary>
        [Key(7)]
        public virtual List<int> Values { get; set; } = new List<int>();

        public void AddValue(object value)
        {
            this.AddValue(value, value == null || value == DBNull.Value);
        }

        /// <summary>
        /// Appends one row. Example: adding "a", "b", "a" to an empty column gives LookUps [a, b]
        /// and Values [0, 1, 0]. Mapping[a] then has Index 0 and EntryIndices [0, 2].
        /// </summary>
        public void AddValue(object value, bool isNull)
        {
            // Mapping is created lazily on the first call.
            if (this.Mapping == null)
            {
                if (string.IsNullOrEmpty(this.ClrTypeName))
                {
                    throw new InvalidOperationException("ClrTypeName cannot be empty");
                }

                InitMapping();
            }

            int index = 0;
            // count is the row position this value is about to occupy; it is recorded in
            // EntryIndices before Values grows.
            int count = this.Values.Count;
            if (!this.Mapping.ContainsKey(value))
            {
                index = this.LookUps.Count;
                // isNull is stored only when a value is first seen, so later duplicates keep the
                // first call's flag.
                this.Mapping.Add(value, new MapItem() { IsNull = isNull, Index = index, EntryIndices = new List<int> { count } });
                this.LookUps.Add(value);
            }
            else
            {
                index = this.Mapping[value].Index;
                this.Mapping[value].EntryIndices.Add(count);
            }

            this.Values.Add(index);
        }

        /// <summary>
        /// Throws away any existing Mapping and rebuilds it, so ClrTypeName must be set. Every
        /// element of Values must be a valid LookUps index, or indexing throws. A LookUps entry
        /// equal to an earlier one under the comparer keeps the earlier index. Row positions are
        /// appended to EntryIndices in row order.
        /// </summary>
        public void CalculateMappin()
        {
            this.InitMapping();
            for (int i = 0; i < LookUps.Count; i++)
            {
                if (!this.Mapping.ContainsKey(LookUps[i]))
                {
                    // Here IsNull is computed from the value itself rather than taken from a
                    // caller's flag.
                    MapItem item = new MapItem() { Index = i, EntryIndices = new List<int>(), IsNull = LookUps[i] == DBNull.Value || LookUps[i] == null };
                    this.Mapping.Add(LookUps[i], item);
                }
            }

            for (int i = 0; i < Values.Count; i++)
            {
                var val = LookUps[Values[i]];
                this.Mapping[val].EntryIndices.Add(i);
            }
        }

        private void InitMapping()
        {
            // Type.GetType returns null for a name it cannot resolve, so such columns take the
            // CustomObjectEqualityComparer branch.
            if (Type.GetType(this.ClrTypeName) == typeof(string))
            {
                this.Mapping = new SerializableDictionary<object, MapItem>(NonRandomizedStringEqualityComparer.Default);
            }
            else
            {
                this.Mapping = new SerializableDictionary<object, MapItem>(CustomObjectEqualityComparer.Default);
            }
        }
    }
}
