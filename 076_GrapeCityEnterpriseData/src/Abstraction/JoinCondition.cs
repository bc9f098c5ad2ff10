/*
 * One join condition, comparing a left column and a right column with an operator string; Clone
 * copies each ColumnIdentity through its own Clone and keeps null columns null.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;

    [Serializable]
    public class JoinCondition : ICloneable
    {
        public ColumnIdentity LeftColumn { get; set; }

        public string Operator { get; set; }

        public ColumnIdentity RightColumn { get; set; }

        public virtual object Clone()
        {
            var result = new JoinCondition()
            {
                LeftColumn = LeftColumn?.Clone() as ColumnIdentity,
                Operator = Operator,
                RightColumn = RightColumn?.Clone() as ColumnIdentity,
            };
            return result;
        }
    }
}
