/*
 * Carries the state of one pipeline run: a result slot per stage, a stage cursor, a feature
 * collection and a cancellation token. A stage stores its output with SetState, and the following
 * stage reads that output with GetPrevState.
 */
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Features;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context
{
    internal abstract class PipelineContext
    {
        private object[] _values;

        //判断Pipeline是否可以继续
        public abstract bool Continue { get; }
        //是否在等待恢复
        public abstract bool WaitingForDbLock { get; }
        //是否为重建
        public abstract bool Rebuild { get; }

        public abstract IEnumerable<Claim> UserClaims { get; }

        /// <summary>
        /// Starts at -1, so Forward must run before the first SetState; after one Forward the
        /// cursor is 0.
        /// </summary>
        private int _stage = -1;

        public IFeatureCollection Features { get; } = new FeatureCollection();

        public PipelineContext(int stageCount)
        {
            this._values = new object[stageCount];
        }

        public CancellationToken Token { get; set; }


        public void SetState(object val)
        {
            this._values[this._stage] = val;
        }

        /// <summary>
        /// With stageCount 3 and the cursor at 2, this returns slot 1 cast to T, or null if the
        /// stored object is not a T.
        /// </summary>
        public T GetPrevState<T>() where T : class
        {
            if (this._stage < 1 || this._stage > this._values.Length) 
            {
                throw new ArgumentOutOfRangeException();
            }

            return this._values[this._stage - 1] as T;
        }

        public void Forward()
        {
            this._stage++;
        }

        public void Backward()
        {
            this._stage--;
        }
    }
}
