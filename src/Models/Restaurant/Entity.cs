/*
 * Declares Entity, the base type whose properties GetPropertyLogs compares and dina overrides,
 * plus two subclasses. Both marked types carry PropertyChangeTracking, so their unmarked
 * properties are logged by name.
 */
using System;

namespace DORVOLIO.Models.Restaurant
{
    public class Entity2_Dynamic : Entity
    {
        /// <summary>
        /// This override forwards to base unchanged, which is the same shape dina generates for
        /// virtual properties.
        /// </summary>
        public override string Account { get => base.Account; set => base.Account = value; }
        public Entity2_Dynamic() { }
    }

    [PropertyChangeTracking()]
    public class Entity2 : Entity
    {
        public Entity2() { }
    }


    [PropertyChangeTracking()]
    
    public class Entity : Dto.DataTableBase
    {
        public virtual string Account { get; set; }
        /// <summary>
        /// 同步ID
        /// </summary>
        [PropertyChangeTracking(true)]
        public Guid Id { get; set; }
        [PropertyChangeTracking("序号")]
        public string OId { get; set; }
        [PropertyChangeTracking("第一个字段")]
        public string A { get; set; }
        public double B { get; set; }
        public bool C { get; set; }
        public DateTime Date { get; set; } = DateTime.Now;
    }
}
