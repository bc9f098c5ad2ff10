namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
    /// <summary>
    /// Values follow declaration order starting at OneToOne = 0; append new kinds to the end.
    /// </summary>
    public enum ViewModelRelationType
    {
        /// <summary>
        /// 一对一
        /// </summary>
        OneToOne,
        /// <summary>
        /// 一对多
        /// </summary>
        OneToMany,
        /// <summary>
        /// 可选一对多
        /// </summary>
        OptionalOneToMany,
        /// <summary>
        /// 多对一
        /// </summary>
        ManyToOne,
        /// <summary>
        /// 多对可选一
        /// </summary>
        ManyToOptionalOne,
    }
}
