using System;
using Nop.Core;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Scheduling.Domain
{
    /// <summary>
    /// When an entity of the suite is shown: from and to, either open.
    /// </summary>
    public class Schedule : BaseEntity
    {
        public EntityType EntityType { get; set; }

        public int EntityId { get; set; }

        public DateTime? FromDateUtc { get; set; }

        public DateTime? ToDateUtc { get; set; }
    }
}
