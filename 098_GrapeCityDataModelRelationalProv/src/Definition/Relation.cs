using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace GrapeCity.DataModel.RelationalProvider.Definition
{
    /// <summary>
    /// A column computed by an expression instead of read from the database.
    /// </summary>
    public class LogicalColumn : Column
    {
        private const string ExpressionTextProperty = "ExpressionText";

        internal LogicalColumn(DataColumn dataColumn) : base(dataColumn)
        {
        }

        public LogicalColumn(string columnName) : base(columnName)
        {
            ColumnType = ColumnType.Expression;
        }

        public string ExpressionText
        {
            get { return GetStringOrDefault(ExpressionTextProperty); }
            set { SetStringIfNotDefault(ExpressionTextProperty, value); }
        }
    }

    /// <summary>
    /// A relation between two tables of the view: the source columns (the referring side) refer
    /// to the destination columns (the referred key). Kept as a DataRelation of the view's
    /// DataSet, whose parent is the destination and whose child is the source.
    /// </summary>
    public class Relation : Item
    {
        private const string DescriptionProperty = "Description";

        private readonly DataRelation _dataRelation;
        private RelationalDataSourceView _dataSourceView;

        public Relation(RelationalDataSourceView dataSourceView, DataRelation dataRelation)
        {
            _dataSourceView = dataSourceView;
            _dataRelation = dataRelation ?? throw new ArgumentNullException(nameof(dataRelation));
        }

        /// <summary>
        /// Makes the relation of a foreign key: its columns are the source, the key it refers to
        /// the destination.
        /// </summary>
        public Relation(ForeignKeyConstraint constraint)
            : this(constraint.Table.DataSourceView,
                   new DataRelation(constraint.ElementName,
                       ((System.Data.ForeignKeyConstraint)constraint.DataConstraint).RelatedColumns,
                       ((System.Data.ForeignKeyConstraint)constraint.DataConstraint).Columns,
                       false))
        {
        }

        internal DataRelation DataRelation => _dataRelation;

        internal RelationalDataSourceView DataSourceView
        {
            get { return _dataSourceView; }
            set { _dataSourceView = value; }
        }

        public string Name
        {
            get { return _dataRelation.RelationName; }
            set { _dataRelation.RelationName = value; }
        }

        public string Description
        {
            get { return GetStringOrDefault(DescriptionProperty); }
            set { SetStringIfNotDefault(DescriptionProperty, value); }
        }

        public Table SourceTable => _dataSourceView.Tables.Find(_dataRelation.ChildTable);

        public Table DestinationTable => _dataSourceView.Tables.Find(_dataRelation.ParentTable);

        public ReadOnlyColumnCollection SourceColumns
            => new ReadOnlyColumnCollection(_dataRelation.ChildColumns.Select(c => SourceTable.Columns.Find(c)).ToList());

        public ReadOnlyColumnCollection DestinationColumns
            => new ReadOnlyColumnCollection(_dataRelation.ParentColumns.Select(c => DestinationTable.Columns.Find(c)).ToList());

        /// <summary>
        /// The foreign key of the source table over the source columns, if there is one.
        /// </summary>
        public ForeignKeyConstraint SourceConstraint
            => SourceTable.Constraints.OfType<ForeignKeyConstraint>().FirstOrDefault(c => c.Columns.SequenceEqual(SourceColumns));

        /// <summary>
        /// The unique key of the destination table over the destination columns, if there is one.
        /// </summary>
        public UniqueConstraint DestinationConstraint
            => DestinationTable.FindUniqueConstraint(DestinationColumns);

        protected override PropertyCollection Properties => _dataRelation.ExtendedProperties;

        internal static Relation Create(RelationalDataSourceView dataSourceView, DataRelation dataRelation)
        {
            return dataRelation.ExtendedProperties.ContainsKey(LogicalRelation.RelationBuilderProperty)
                ? new LogicalRelation(dataSourceView, dataRelation)
                : new Relation(dataSourceView, dataRelation);
        }
    }

    /// <summary>
    /// A relation that is not a foreign key of the database, added by the user or a tool.
    /// </summary>
    public class LogicalRelation : Relation
    {
        internal const string RelationBuilderProperty = "RelationBuilder";

        public LogicalRelation(RelationalDataSourceView dataSourceView, DataRelation dataRelation)
            : base(dataSourceView, dataRelation)
        {
        }

        public LogicalRelation(ForeignKeyConstraint constraint) : base(constraint)
        {
            RelationBuilder = string.Empty;
        }

        /// <summary>
        /// The name of what made the relation; an empty name is kept so the relation reads back
        /// as logical.
        /// </summary>
        public string RelationBuilder
        {
            get { return GetStringOrDefault(RelationBuilderProperty); }
            set { SetString(RelationBuilderProperty, value ?? string.Empty); }
        }
    }

    /// <summary>
    /// The relations of a view, kept in step with the relations of its DataSet.
    /// </summary>
    public sealed class RelationCollection : Collection<Relation>
    {
        private readonly RelationalDataSourceView _dataSourceView;

        internal RelationCollection(RelationalDataSourceView dataSourceView)
        {
            _dataSourceView = dataSourceView;
            foreach (DataRelation dataRelation in dataSourceView.DataSet.Relations)
                Items.Add(Relation.Create(dataSourceView, dataRelation));
        }

        protected override void ClearItems()
        {
            _dataSourceView.DataSet.Relations.Clear();
            base.ClearItems();
        }

        protected override void InsertItem(int index, Relation item)
        {
            item.DataSourceView = _dataSourceView;
            _dataSourceView.DataSet.Relations.Add(item.DataRelation);
            base.InsertItem(index, item);
        }

        /// <summary>
        /// The foreign key the relation stands for goes with it, so that its tables can be removed.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            var constraint = Items[index].SourceConstraint;
            constraint?.Table.Constraints.Remove(constraint);
            _dataSourceView.DataSet.Relations.Remove(Items[index].DataRelation);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, Relation item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        public Relation Find(string name)
        {
            return Items.FirstOrDefault(r => r.Name == name);
        }

        public bool Contains(string name)
        {
            return Find(name) != null;
        }

        /// <summary>
        /// The relations the table takes part in, at either end.
        /// </summary>
        public IEnumerable<Relation> Find(Table table)
        {
            return Items.Where(r => r.SourceTable == table || r.DestinationTable == table).ToList();
        }
    }
}
