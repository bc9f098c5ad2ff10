/*
 * Holds a data analysis model as settable properties: the model, its type, and read-only lists of
 * data sources, data packets, incremental entities and calculated expressions.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Internal
{
    internal sealed class DummyDataAnalysisModel : IDataAnalysisModel
    {
        public IModel Model { get; set; }
        public ModelType Type { get; set; }
        /// <summary>
        /// Only this list starts out empty; the other three lists stay null until assigned.
        /// </summary>
        public IReadOnlyList<IDataSource> DataSources { get; set; } = new List<IDataSource>();
        public IReadOnlyList<IDataPacket> DataPackets { get; set; }
        public IReadOnlyList<IIncrementalEntity> IncrementalEntities { get; set; }
        public IReadOnlyList<ICalculatedExpression> CalculatedExpressions { get; set; }
    }
}
