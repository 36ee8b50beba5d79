using DORVOLIO.Models.Dto;
using FreeSql.DataAnnotations;
using Newtonsoft.Json;
using System.ComponentModel;

namespace DORVOLIO.Models.Restaurant
{
    /// <summary>
    /// 产品
    /// </summary>
    public class ProductsDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ProductID { get; set; }

        /// <summary>
        /// 条码
        /// </summary>
        public string BarCode { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 品名
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal UnitPrice { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public int Discount { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 最小单位数量
        /// </summary>
        public int QuantityPerUnit { get; set; } = 1;

        /// <summary>
        /// 第二单位数量
        /// </summary>
        public int QuantityPerUnit2nd { get; set; } = 1;

        /// <summary>
        /// 库存量,-1为无限
        /// </summary>
        public int? UnitsInStock { get; set; }= 0;

        /// <summary>
        /// 订货（减库存）量
        /// </summary>
        public double? UnitsOnOrder { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 口味选项 1或0
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 500)]
        public string Leng2Remark { get; set; }

        /// <summary>
        /// 口味选项 1或0
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 500)]
        public string Leng5Remark { get; set; }

        /// <summary>
        /// 信息(纯信息记录,暂时无用)
        /// </summary>
        public int? Views { get; set; } = 0;

        /// <summary>
        /// 类别
        /// </summary>
        public int? CategoryID { get; set; } = 0;

        /// <summary>
        /// 类别
        /// </summary>
        [JsonProperty]
        [Navigate(nameof(CategoryID))]
        public virtual CategoriesDto2 categories { get; set; }

        /// <summary>
        /// APP去首页收集的产品
        /// </summary>
        [JsonProperty]
        public bool isCollect { get; set; }

        /// <summary>
        /// 多规格1
        /// </summary>
        [JsonProperty, DisplayName("APP多规格")]
        public string OptionS1 { get; set; }

        /// <summary>
        /// 多规格2
        /// </summary>
        [JsonProperty]
        public string OptionS2 { get; set; }
    }

    /// <summary>
    /// 产品类别
    /// </summary>
    [Table(Name = "Categories", DisableSyncStructure = true)]
    public class CategoriesDto2
    {
        #region 属性

        /// <summary>
        /// ID
        /// </summary>
        [JsonProperty]
        [Column(IsIdentity = true)]
        [DisplayName("ID")]
        public int CategoryID { get; set; }

        /// <summary>
        /// 类别
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 200)]
        [DisplayName("类别")]
        public string CategoryName { get; set; } = string.Empty;

        /// <summary>
        /// 类别2
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 200)]
        [DisplayName("顶级分类")]
        public string CategoryName2 { get; set; } = string.Empty;
  
        /// <summary>
        /// Computed on the client and not stored, but still sent in JSON.
        /// </summary>
        [JsonProperty]
        [Column(IsIgnore = true)]
        public string ibnumber { get; set; } = null;
        #endregion 属性
    }

    /// <summary>
    /// 产品类别
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [Table(Name = "Categories", DisableSyncStructure = true)]
    public class CategoriesNameOnly
    {
        #region 属性

        /// <summary>
        /// 类别
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 50)]
        [DisplayName("类别")]
        public string CategoryName { get; set; }

        /// <summary>
        /// 顶级分类
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 200)]
        [DisplayName("顶级分类")]
        public string CategoryName2 { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        [JsonProperty]
        [Column(IsIdentity = true)]
        [DisplayName("ID")]
        public int CategoryID { get; set; }

        #endregion 属性
    }

    /// <summary>
    /// 产品的类别只是名称
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [Table(Name = "Products",DisableSyncStructure =true)]
    public class ProductsDtoName2
        :DataTableBase
    {
        /// <summary>
        /// Trimmed read of the Products table used only to change ProductName2 with change notices.
        /// </summary>
        [JsonProperty]
        [Column(IsIdentity = true)]
        public int ProductID { get; set; }

        /// <summary>
        /// Change notice through SetProperty lets the grid track which rows were edited.
        /// </summary>
        private string productName2;

        /// <summary>
        /// 头部类别
        /// </summary>
        [JsonProperty]
        public string ProductName2 { get => productName2; set => SetProperty(ref productName2, value); }
    }
}
