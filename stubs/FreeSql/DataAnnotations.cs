// Stand-in for FreeSql (not served by the package registry): the mapping attributes that the
// project's models use. FreeSqlSqlite reads them and hands the mapping on to linq2db.
using System;

namespace FreeSql.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public string Name { get; set; }
        public bool DisableSyncStructure { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public string Name { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsPrimary { get; set; }
        public bool IsIgnore { get; set; }
        public int StringLength { get; set; }
        public string DbType { get; set; }
        public short Position { get; set; }
    }

    /// <summary>Many-to-one on a single object (this.Bind = other's key), one-to-many on a list (other.Bind = this key).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NavigateAttribute : Attribute
    {
        public NavigateAttribute(string bind) { Bind = bind; }
        public string Bind { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IndexAttribute : Attribute
    {
        public IndexAttribute(string name, string fields, bool isUnique = false) { Name = name; Fields = fields; IsUnique = isUnique; }
        public string Name { get; }
        public string Fields { get; }
        public bool IsUnique { get; }
    }

    /// <summary>The property is stored as JSON text and read back as an object.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class JsonMapAttribute : Attribute { }
}
