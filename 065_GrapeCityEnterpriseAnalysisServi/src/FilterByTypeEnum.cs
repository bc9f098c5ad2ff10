namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    /// <summary>
    /// The numbers are what JSON sends as "type"; the tens digit picks the FilterBy class in
    /// FilterByConverter.
    /// </summary>
    public enum FilterByTypeEnum
    {
        Exact = 10,
        Range = 20,
        Greater = 21,
        Less = 22,
        StartWith = 30,
        EndWith = 31,
        Contain = 32,
        MatchWord = 33,

        // Other spellings of the same kinds. Range filters: Number keeps both bounds, Date only the
        // lower (after) and Text only the upper (before) bound.
        FilterByExact = Exact,
        FilterByBetween = Range,
        BetweenValues = Range,
        Number = Range,
        FilterByAbove = Greater,
        AfterValue = Greater,
        Date = Greater,
        FilterByBelow = Less,
        BeforeValue = Less,
        Text = Less,
        FilterByStartsWith = StartWith,
        StartsWith = StartWith,
        WildcardBegin = StartWith,
        FilterByEndsWith = EndWith,
        EndsWith = EndWith,
        WildcardEnd = EndWith,
        FilterByContains = Contain,
        Contains = Contain,
        WildcardContains = Contain,
        FilterByIsEmpty = MatchWord,
        EqualsValues = MatchWord,
        WildcardEquals = MatchWord,
        // The names the COT SQL builders (076) use. Their pivot switch handles the four wildcard
        // kinds alike, so each Wildcard* name only has to stand for a different one of them.
        exact = Exact,
        range = Range,
        AbsoluteRange = Range,
        InBetween = Range,
        moreThan = Greater,
        AbsoluteLeftRange = Greater,
        GreaterThan = Greater,
        lessThan = Less,
        AbsoluteRightRange = Less,
        LessThan = Less,
        prefix = StartWith,
        suffix = EndWith,
        contain = Contain,
        wildcard = MatchWord,
        Wildcard = MatchWord,
        WildcardKeepCase = StartWith,
        WildcardIgnoreCase = EndWith,
        WildcardInvertedKeepCase = Contain
    }
}
