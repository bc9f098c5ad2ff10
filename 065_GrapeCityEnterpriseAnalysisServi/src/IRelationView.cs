namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    /// <summary>
    /// 详细描述模型的关系视图。
    /// </summary>
    public interface IRelationView
    {
        /// <summary>
        /// 关联的基数。
        /// </summary>
        RelationViewType Type { get; }

        /// <summary>
        /// 描述源和目标实体的关系定义。
        /// </summary>
        IEntityView SourceEntity { get; }

        /// <summary>
        /// 描述目标实体的关系定义。
        /// </summary>
        IEntityView TargetEntity { get; }

        /// <summary>
        /// 是否存在反向可过滤。
        /// </summary>
        bool BidirectionCrossFiltering { get; }

        /// <summary>
        /// 该关系是否是可用的。
        /// </summary>
        bool IsInactive { get; }
    }

    /// <summary>
    /// 设置关系视图的类型。
    /// </summary>
    public enum RelationViewType
    {
        /// <summary>
        ///  表示该对象与另一对象之间的关系是单向的：每个对象都与另一对象的单个实例相关。
        ///  例如，每个客户来源都有一个分段。
        /// </summary>
        OneToOne,

        /// <summary>
        /// 表示该对象与另一对象之间的关系是单向的：
        /// 一个对象的一个实例与另一对象的许多实例相关，但另一个对象的一个实例仅与第一个对象的单个实例相关。
        /// 例如，一个城市已建立了许多客户，但每个客户只位于一个城市。
        /// </summary>
        OneToMany,

        /// <summary>
        /// 表示该对象与另一对象之间的关系是单向的：
        /// 一个对象的一个实例与另一对象的许多实例相关，但另一个对象的一个实例仅与第一个对象的单个实例相关，也可以不与此第一个对象的实例相关。
        /// 例如，单位可能有多个员工，而每个员工在任意给定的时间可能在单位中工作，或者未分配给单位。
        /// </summary>
        OptionalOneToMany,

        /// <summary>
        /// 表示该对象与另一对象之间的关系是单向的：
        /// 每个对象都与另一对象的单个实例相关。
        /// 这种类型的关系与一对多类型类似，但方向相反。
        /// 例如，每个店铺实体都具有一个与之关联的经理实体。
        /// 此外，一个邮政编码实体可与多个客户实体相关联。
        /// 因此，在店铺实体和经理实体之间具有多对一关系。
        /// </summary>
        ManyToOne,

        /// <summary>
        /// 表示该对象与另一对象之间的关系是单向的：
        /// 一个对象的一个实例与另一对象的许多实例相关，但另一个对象的一个实例仅与第一个对象的单个实例相关，也可以不与此第一个对象的实例相关。
        /// 例如，一个集团公司实体有许多客户实体，但是每个客户实体与零个或一个集团公司实体相关。
        /// </summary>
        ManyToOptionalOne,
    }
}
