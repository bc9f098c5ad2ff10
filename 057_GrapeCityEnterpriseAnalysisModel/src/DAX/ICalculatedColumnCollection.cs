/*
 * Collects calculated columns grouped by table name. Create returns a CalculatedColumnCollection,
 * which keeps one CalculatedEntity per table and creates it on the first AddCalculatedColumn for
 * that table. Each entity keeps its columns by name. Table and column names match
 * case-insensitively, and both enumerations return the live dictionary values rather than
 * snapshots.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX
{
    public interface ICalculatedColumnCollection
    {
        IEnumerable<ICalculatedEntity> CalculatedEntities { get; }

        void AddCalculatedColumn(string tableName, string columnName, DaxExpressionItem expression);

        /// <summary>
        /// A static interface member, so callers get a collection without seeing the internal
        /// class.
        /// </summary>
        public static ICalculatedColumnCollection Create()
        {
            return new CalculatedColumnCollection();
        }
    }

    class CalculatedColumn : ICalculatedColumn
    {
        public string Name { get; internal set; }

        public DaxExpressionItem Expression
        {
            get;
            internal set;
        }
    }

    class CalculatedEntity : ICalculatedEntity
    {
        Dictionary<string, CalculatedColumn> _calculatedColumns;
        string _name;

        internal CalculatedEntity(string name)
        {
            _name = name;
            _calculatedColumns = new Dictionary<string, CalculatedColumn>(StringComparer.OrdinalIgnoreCase);
        }

        public string Name
        {
            get { return _name; }
        }

        IEnumerable<ICalculatedColumn> ICalculatedEntity.CalculatedColumns
        {
            get
            {
                return _calculatedColumns.Values;
            }
        }

        /// <summary>
        /// The first expression added under a name is kept. A later call with the same name, in any
        /// letter case, is ignored rather than replacing it or throwing.
        /// </summary>
        internal void AddColumn(string name, DaxExpressionItem expression)
        {
            CalculatedColumn column = null;
            if (!_calculatedColumns.TryGetValue(name, out column))
            {
                column = new CalculatedColumn { Name = name, Expression = expression };
                _calculatedColumns.Add(name, column);
            }
        }
    }

    class CalculatedColumnCollection : ICalculatedColumnCollection
    {
        Dictionary<string, CalculatedEntity> _calculatedEntity;
        internal CalculatedColumnCollection()
        {
            _calculatedEntity = new Dictionary<string, CalculatedEntity>(StringComparer.OrdinalIgnoreCase);
        }

        public IEnumerable<ICalculatedEntity> CalculatedEntities
        {
            get
            {
                return _calculatedEntity.Values;
            }
        }

        /// <summary>
        /// An entity is created only when its first column arrives, so CalculatedEntities never
        /// lists a table without columns.
        /// </summary>
        public void AddCalculatedColumn(string tableName, string columnName, DaxExpressionItem expression)
        {
            CalculatedEntity entity = null;
            if (!_calculatedEntity.TryGetValue(tableName, out entity))
            {
                entity = new CalculatedEntity(tableName);
                _calculatedEntity.Add(tableName, entity);
            }
            entity.AddColumn(columnName, expression);
        }
    }
}
