/*
 * Holds one property change as plain strings and defines the attribute that decides which
 * properties GetPropertyLogs records. On a class marked with the attribute, every property is
 * tracked unless it opts out with Ignore. On an unmarked class, only properties that carry the
 * attribute are tracked.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection.Emit;
using System.CodeDom.Compiler;
using System.CodeDom;
using Microsoft.CSharp;
namespace DORVOLIO.Models.Restaurant
{
    public class PropertyChangelog<T>
    {
        public PropertyChangelog() { }
        /// <param name="propertyName">属性名称</param>
        /// <param name="oldValue">旧值</param>
        /// <param name="newValue">新值</param>
        public PropertyChangelog(string propertyName, string oldValue, string newValue)
        {
            this.PropertyName = propertyName; this.OldValue = oldValue; this.NewValue = newValue;
        }
        /// <param name="className">实体类名</param>
        /// <param name="changedTime">更改的时间</param>
        public PropertyChangelog(string className, string propertyName, string oldValue, string newValue,DateTime? changedTime = null) : this(propertyName, oldValue, newValue)
        {
            // A null changedTime falls back to the current local time, which is also ChangedTime's
            // default when this constructor is not used.
            this.ClassName = className; this.ChangedTime = changedTime ?? DateTime.Now;
        }
        /// <summary>
        /// 实体类名，默认采用typeof(T).FullName
        /// </summary>
        public string ClassName { get; set; } = typeof(T).FullName;

        /// <summary>
        /// 属性名，默认采用属性英文名
        /// </summary>
        public string PropertyName { get; set; }
        /// <summary>
        /// 旧值
        /// </summary>
        public string OldValue { get; set; }
        /// <summary>
        /// 新值
        /// </summary>
        public string NewValue { get; set; }
        /// <summary>
        /// 更改的时间，默认：DateTime.Now
        /// </summary>
        public DateTime ChangedTime { get; set; } = DateTime.Now;
    }

    #region 属性选择性追踪变更标记PropertyChangeTrackingAttribute

    /// <summary>
    /// 为类型或属性设置属性变更日志记录行为
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class PropertyChangeTrackingAttribute : Attribute
    {
        public PropertyChangeTrackingAttribute() { }
        /// <summary>
        /// For [PropertyChangeTracking()], the compiler picks the parameterless constructor over
        /// this one with its optional argument. Both leave Ignore false and DisplayName null.
        /// </summary>
        public PropertyChangeTrackingAttribute(bool ignore = false) { this.IgnoreValue = ignore; }
        /// <param name="displayName">属性名称</param>
        public PropertyChangeTrackingAttribute(string displayName) : this(false) { this.DisplayNameValue = displayName; }
        /// <param name="displayName">属性名称</param>
        /// <param name="ignore">是否忽略属性</param>
        public PropertyChangeTrackingAttribute(string displayName, bool ignore) : this(ignore) { this.DisplayNameValue = displayName; }
        /// <summary>
        /// 获取或设置属性名称
        /// </summary>
        public virtual string DisplayName => DisplayNameValue;
        /// <summary>
        /// 获取或设置是否忽略属性
        /// </summary>
        public virtual bool Ignore => IgnoreValue;
        /// <summary>
        /// This shared instance has Ignore false and DisplayName null.
        /// </summary>
        public static readonly PropertyChangeTrackingAttribute Default = new PropertyChangeTrackingAttribute();
        /// <summary>
        /// These backing values are set only through the constructors, because DisplayName and
        /// Ignore expose them read-only.
        /// </summary>
        protected string DisplayNameValue { get; set; }
        protected bool IgnoreValue { get; set; }
    }
    #endregion


}
