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
        MatchWord = 33
    }
}
