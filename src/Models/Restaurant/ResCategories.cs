using FreeSql.DataAnnotations;

namespace DORVOLIO.Models.Restaurant
{
    /// <summary>
    /// 菜品类别, owner of table Categories.
    /// </summary>
    [Table(Name = "Categories")]
    public class ResCategories
    {
        [Column(IsIdentity = true)]
        public int CategoryID { get; set; }
        [Column(StringLength = 200)]
        public string CategoryName { get; set; }
        /// <summary>
        /// 顶级分类
        /// </summary>
        [Column(StringLength = 200)]
        public string CategoryName2 { get; set; }
        /// <summary>
        /// 打印分组, the first sort key of the menu
        /// </summary>
        public int? PrintGroup { get; set; }
    }

    /// <summary>
    /// 打印队列: a print task waits in the list until it gets its Code.
    /// </summary>
    public class TaskList
    {
        [Column(IsIdentity = true)]
        public int ID { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// 报表类型
    /// </summary>
    public enum 报表类型
    {
        日报表,
        月报表,
        总报表
    }
}
