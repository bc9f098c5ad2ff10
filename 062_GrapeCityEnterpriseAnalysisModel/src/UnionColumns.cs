/*
 * Represents a column that stands for one column from each branch of a union, keeping the branch
 * columns in a list. Its name, field name, entity and base entity come from the first branch
 * column. Setting the name renames every branch column. It counts as aggregate when any branch
 * column does. Its own expression is built from the name given to the constructor.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public class UnionColumns : QueryColumn
    {
        private List<QueryColumn> _columns;

        private bool _unionAll;

        public UnionColumns(IEnumerable<QueryColumn> columns, string name = null)
            : base(name)
        {
            _columns = new List<QueryColumn>(columns);
            // Union all is assumed until it is changed.
            _unionAll = true;
        }

        public bool UnionAll
        {
            get => _unionAll;
            set => _unionAll = value;
        }

        public void Add(QueryColumn col)
        {
            _columns.Add(col);
        }

        public void AddRange(IEnumerable<QueryColumn> columns)
        {
            _columns.AddRange(columns);
        }

        public override bool IsAggregate()
        {
            return _columns.Any(c => c.IsAggregate());
        }

        public override QueryColumn CloneColumn()
        {
            // Cloning throws, so copying a table that holds this column throws as well.
            throw new NotImplementedException();
        }

        public IEnumerable<QueryColumn> Columns => _columns;

        public override string Name
        {
            get
            {
                // Indexing throws on an empty list, while the other first-column reads throw a
                // null reference instead.
                return _columns[0].Name;
            }
            set
            {
                // Each branch column's alias is set to the same value.
                for (int i = 0; i < _columns.Count; i++)
                {
                    _columns[i].Name = value;
                }
            }
        }

        public override string FieldName
        {
            get
            {
                return _columns.FirstOrDefault().QueryItem.GetColumnName();
            }
        }

        public override string EntityName
        {
            get
            {
                return _columns.FirstOrDefault().QueryItem.GetEntityName();
            }
        }

        public override string BaseEntity => _columns.FirstOrDefault().BaseEntity;
    }
}
