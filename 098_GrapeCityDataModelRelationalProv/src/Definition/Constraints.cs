using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace GrapeCity.DataModel.RelationalProvider.Definition
{
    public sealed class ReadOnlyColumnCollection : ReadOnlyCollection<Column>
    {
        public ReadOnlyColumnCollection(IList<Column> columns) : base(columns)
        {
        }
    }

    /// <summary>
    /// A primary key or unique key of a table.
    /// </summary>
    public sealed class UniqueConstraint : Constraint
    {
        internal UniqueConstraint(Table table, System.Data.UniqueConstraint dataConstraint) : base(table, dataConstraint)
        {
        }

        public UniqueConstraint(ReadOnlyColumnCollection columns, bool isPrimaryKey)
            : this(GetTable(columns), new System.Data.UniqueConstraint(ToDataColumnArray(columns), isPrimaryKey))
        {
        }

        private System.Data.UniqueConstraint DataUniqueConstraint => (System.Data.UniqueConstraint)DataConstraint;

        private bool? _isPrimaryKey;

        /// <summary>
        /// Set before the constraint is added to its table, the key becomes the table's primary key.
        /// </summary>
        public bool IsPrimaryKey
        {
            get { return _isPrimaryKey ?? DataUniqueConstraint.IsPrimaryKey; }
            set
            {
                _isPrimaryKey = value;
                if (value && Table.DataTable.Constraints.Contains(DataConstraint.ConstraintName))
                    Table.DataTable.PrimaryKey = DataUniqueConstraint.Columns;
            }
        }

        public ReadOnlyColumnCollection Columns
            => new ReadOnlyColumnCollection(DataUniqueConstraint.Columns.Select(c => Table.Columns.Find(c)).ToList());
    }

    /// <summary>
    /// A foreign key: columns of this table referring to key columns of another.
    /// </summary>
    public sealed class ForeignKeyConstraint : Constraint
    {
        internal ForeignKeyConstraint(Table table, System.Data.ForeignKeyConstraint dataConstraint) : base(table, dataConstraint)
        {
        }

        public ForeignKeyConstraint(ReadOnlyColumnCollection columns, ReadOnlyColumnCollection relatedColumns)
            : this(GetTable(columns), new System.Data.ForeignKeyConstraint(ToDataColumnArray(relatedColumns), ToDataColumnArray(columns)))
        {
            RelatedTable = GetTable(relatedColumns);
        }

        private System.Data.ForeignKeyConstraint DataForeignKeyConstraint => (System.Data.ForeignKeyConstraint)DataConstraint;

        public ReadOnlyColumnCollection Columns
            => new ReadOnlyColumnCollection(DataForeignKeyConstraint.Columns.Select(c => Table.Columns.Find(c)).ToList());

        /// <summary>
        /// The referenced table; found through the view once the tables are in one.
        /// </summary>
        public Table RelatedTable
        {
            get { return _relatedTable ?? Table.DataSourceView?.Tables.Find(DataForeignKeyConstraint.RelatedTable); }
            private set { _relatedTable = value; }
        }

        private Table _relatedTable;

        public Table DestinationTable => RelatedTable;

        public ReadOnlyColumnCollection RelatedColumns
            => new ReadOnlyColumnCollection(DataForeignKeyConstraint.RelatedColumns.Select(c => RelatedTable.Columns.Find(c)).ToList());

        /// <summary>
        /// The unique key of the related table that this key references; null when none matches.
        /// </summary>
        public UniqueConstraint UniqueConstraint
            => RelatedTable?.UniqueConstraints.FirstOrDefault(u => u.Columns.SequenceEqual(RelatedColumns));
    }

    /// <summary>
    /// The constraints of a table, kept in step with the DataTable's constraints.
    /// </summary>
    public sealed class ConstraintCollection : Collection<Constraint>
    {
        private readonly Table _table;
        private readonly System.Data.ConstraintCollection _dataConstraints;

        internal ConstraintCollection(Table table, System.Data.ConstraintCollection dataConstraints)
        {
            _table = table;
            _dataConstraints = dataConstraints;
            foreach (System.Data.Constraint dataConstraint in dataConstraints)
                Items.Add(Constraint.Create(table, dataConstraint));
        }

        protected override void ClearItems()
        {
            _dataConstraints.Clear();
            base.ClearItems();
        }

        protected override void InsertItem(int index, Constraint item)
        {
            if (!_dataConstraints.Contains(item.DataConstraint.ConstraintName) || !ReferenceEquals(_dataConstraints[item.DataConstraint.ConstraintName], item.DataConstraint))
                _dataConstraints.Add(item.DataConstraint);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            _dataConstraints.Remove(Items[index].DataConstraint);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, Constraint item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        public T Find<T>(System.Data.Constraint dataConstraint) where T : Constraint
        {
            return Items.OfType<T>().FirstOrDefault(c => ReferenceEquals(c.DataConstraint, dataConstraint)
                || (c.DataConstraint.GetType() == dataConstraint.GetType() && c.DataConstraint.Equals(dataConstraint)));
        }
    }
}
