/*
 * Named condition record with an on/off flag, built on Nop's base entity.
 */
using Nop.Core;

namespace ObneRia.Nop.Conditions.Domain
{
    public class Condition : BaseEntity
    {
        public string Name { get; set; }

        public bool Active { get; set; }
    }
}
