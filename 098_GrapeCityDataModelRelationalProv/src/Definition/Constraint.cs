/*
 * Wraps a System.Data.Constraint of a table and stores its extra metadata in the constraint's
 * ExtendedProperties through the Properties override. Create picks the unique-key or foreign-key
 * wrapper from the runtime type of the data constraint and rejects any other kind. The database
 * name falls back to the data constraint's name when nothing distinct is stored. Two static
 * helpers let derived classes check that a set of columns shares one table, and turn wrapped
 * columns back into the DataColumn array that System.Data expects.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace GrapeCity.DataModel.RelationalProvider.Definition
{
    /// <summary>
    /// Provides static methods for creating constraint objects for a <see cref="ConstraintCollection"/>.
    /// </summary>
    public abstract class Constraint : Item
    {
        private const string DbConstraintNameProperty = "ConstraintName";
        private const string DescriptionProperty = "Description";

        private readonly Table _table;
        private readonly System.Data.Constraint _dataConstraint;

        protected Constraint(Table table, System.Data.Constraint dataConstraint)
        {
            if (table == null) throw new ArgumentNullException("table");
            if (dataConstraint == null) throw new ArgumentNullException("dataConstraint");

            _table = table;
            _dataConstraint = dataConstraint;
        }

        internal static Constraint Create(Table table, System.Data.Constraint dataConstraint)
        {
            // System.Data.UniqueConstraint and ForeignKeyConstraint are separate subclasses, so at
            // most one cast succeeds. Each maps to the same-named wrapper class of this namespace.
            System.Data.UniqueConstraint uniqueConstraint = dataConstraint as System.Data.UniqueConstraint;
            System.Data.ForeignKeyConstraint foreignKeyConstraint = dataConstraint as System.Data.ForeignKeyConstraint;
            if (uniqueConstraint != null)
                return new UniqueConstraint(table, uniqueConstraint);
            if (foreignKeyConstraint != null)
                return new ForeignKeyConstraint(table, foreignKeyConstraint);
            // Any other constraint type, including a null argument, reaches this throw.
            throw new ArgumentOutOfRangeException("dataConstraint");
        }

        internal System.Data.Constraint DataConstraint => _dataConstraint;

        public Table Table => _table;

        /// <summary>
        /// Category: Constraint
        /// </summary>
        public string DbConstraintName
        {
            get 
            {
                string m = GetStringOrDefault(DbConstraintNameProperty);
                // An empty stored value means no distinct database name, so ConstraintName is
                // reported.
                return m.Length > 0 ? m : _dataConstraint.ConstraintName; 
            }
            set
            {
                // Storing empty when value equals ConstraintName keeps the database name following
                // ConstraintName after later renames.
                SetStringIfNotDefault(DbConstraintNameProperty, 
                    (value != _dataConstraint.ConstraintName) ? value : string.Empty); 
            }
        }

        /// <summary>
        /// Category: Table
        /// </summary>
        public string ElementName
        {
            get { return _dataConstraint.ConstraintName; }
            set { _dataConstraint.ConstraintName = value; }
        }

        /// <summary>
        /// Category: Design
        /// </summary>
        public string Description
        {
            get { return GetStringOrDefault(DescriptionProperty); }
            set { SetStringIfNotDefault(DescriptionProperty, value); }
        }

        protected static Table GetTable(IEnumerable<Column> columns)
        {
            if (columns == null) throw new ArgumentNullException(nameof(columns));

            // The sequence must hold at least one column. The first column's Table becomes the
            // reference that every later column is compared with by identity.
            var enumerator = columns.GetEnumerator();
            enumerator.MoveNext();
            var table = enumerator.Current.Table;
            while (enumerator.MoveNext())
            {
                // e.g. columns from Orders and Customers throw here, while two columns of Orders
                // return Orders.
                if (!ReferenceEquals(table, enumerator.Current.Table))
                    throw new ArgumentException("The columns in the specified collection belongs to different tables.",
                        nameof(columns));
            }
            return table;
        }

        protected static DataColumn[] ToDataColumnArray(ReadOnlyColumnCollection columns)
        {
            if (columns == null) throw new ArgumentNullException(nameof(columns));

            // Keeps the wrapper order, which matters because System.Data pairs foreign-key parent
            // and child columns by position.
            var array = new DataColumn[columns.Count];
            for (int i = 0; i < columns.Count; i++) 
            {
                array[i] = columns[i].DataColumn;
            }
            return array;
        }


        /// <inheritdoc />
        protected override PropertyCollection Properties => _dataConstraint.ExtendedProperties;
    }
}
