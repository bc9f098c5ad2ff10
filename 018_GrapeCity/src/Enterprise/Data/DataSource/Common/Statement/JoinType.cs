/*
 * Enumerates SQL join kinds; Unknown is 6, so FullOuter through OuterApply number 7 to 9.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Statement
{
    public enum JoinType
    { 
        Left,
        LeftOuter,
        Right,
        RightOuter,
        Inner,
        Cross,
        Unknown,
        FullOuter,
        CrossApply,
        OuterApply
    }
}
