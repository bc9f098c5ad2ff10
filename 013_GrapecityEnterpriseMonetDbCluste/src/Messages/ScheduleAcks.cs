using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Messages
{
    /// <summary>
    /// Tracks sent messages that wait for an acknowledgement, keyed by their ID. Add registers and
    /// timestamps each message, Complete marks it acknowledged, and GetNonCompletes yields those
    /// still waiting, in the order they were added.
    /// </summary>
    internal class ScheduleAcks
    {

        private readonly List<AckPackage> _packages;
        private readonly Dictionary<string, AckPackage> _map;

        public ScheduleAcks()
        {
            _packages = new();
            _map = new();
        }

        public void Add(NeedAckMessage message)
        {
            // Duplicate IDs are rejected, so each ID maps to exactly one package.
            if (_map.ContainsKey(message.ID))
                throw new ArgumentException("ID " + message.ID + " has been registered");

            var entity = new AckPackage
            {
                ID = message.ID,
                Message = message,
                Start = DateTime.Now
            };

            _map[message.ID] = entity;
            _packages.Add(entity);
        }

        public void Complete(string id)
        {
            // Null, empty or unknown IDs and repeated acknowledgements are ignored; only the first
            // one sets Complete and drops the message reference.
            if (!string.IsNullOrEmpty(id))
            {
                if (_map.TryGetValue(id, out var entity))
                {
                    if (!entity.Complete.HasValue)
                    {
                        entity.Complete = DateTime.Now;
                        entity.Message = null;
                    }
                }
            }
        }

        public IEnumerable<AckPackage> GetNonCompletes()
        {
            // Evaluated lazily; packages are never removed, so completed ones stay in the list and
            // are filtered out here.
            return _packages.Where(p => !p.Complete.HasValue);
        }
    }
}
