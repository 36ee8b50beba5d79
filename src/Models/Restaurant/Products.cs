/*
 * Describes one product record: FreeSql maps each property to a table column, and Newtonsoft
 * serializes only the members marked [JsonProperty]. Several nullable numbers wrap private fields
 * whose getters turn a stored null into 0, so reading them gives a number even after null is
 * assigned. Initializers give a new instance a 0.21 tax, supplier 1, category 1, zero stock and
 * the current date in ProductName3. Two navigation properties link a product to its category and
 * to order detail rows through CategoryID and ProductID.
 */
using DORVOLIO.Models.Dto;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FreeSql.DataAnnotations;
using Newtonsoft.Json;

namespace DORVOLIO.Models.Restaurant
{
    /// <summary>
    /// Under opt-in serialization, a property without [JsonProperty] is left out of JSON output and
    /// ignored on input. CategoryID and both navigation properties are such properties.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [Index("uk_BarCode", nameof(BarCode), true)]
    [Index("uk_UserCode", nameof(UserCode), true)]
    public class Products: DataTableBase
    {
        /// <summary>
        /// Starts as null, which the UnitPriceTaxExcluded getter reports as 0.
        /// </summary>
        private decimal? unitPriceTaxExcluded;
        /// <summary>
        /// Each instance starts at 0.21, but the Tax getter turns null into 0, not 0.21. Example: a
        /// new instance reads 0.21, and after Tax = null it reads 0.
        /// </summary>
        private float? _Tax = 0.21f;
        /// <summary>
        /// Backing field for SupplierID, starting at 1. Unlike the other wrapped fields, its getter
        /// returns null as is, and its setter returns early when the value is unchanged.
        /// </summary>
        private int? _SupplierID = 1;
        /// <summary>
        /// These three fields, and also Discount and Option1, start at 0, and their getters read
        /// null as 0. Because of this, .Value on the property does not throw after a null
        /// assignment.
        /// </summary>
        private double? _UnitsInStock = 0;
        private double? _UnitsOnOrder = 0;
        private double? _UnitsOnPurchase = 0;
        private int? _Discount = 0;
        private int? _Option1 = 0;

        /// <summary>
        /// Identity column, so the database assigns the ID on insert.
        /// </summary>
        [JsonProperty]
        [Column(IsIdentity = true)]
        public int ProductID { get; set; }
        [JsonProperty]
        [Column(StringLength = 128)]
        [DisplayName("条码")]
        public string BarCode { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 128)]
        [DisplayName("编号")]
        public string UserCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [JsonProperty]
        [DisplayName("商品名称")]
        public string ProductName { get; set; }
        [JsonProperty]
        public string ProductName2 { get; set; }
        /// <summary>
        /// 保质期
        /// </summary>
        [JsonProperty]
        [DisplayName("保质期")]
        public string ProductName4 { get; set; }
        [JsonProperty]
        public string ProductName5 { get; set; }
        /// <summary>
        /// Each decimal(19,4) column stores at most four digits after the point.
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal? PricePurchase { get; set; }
        /// <summary>
        /// 售价
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal UnitPrice { get; set; }
        /// <summary>
        /// UnitPrice2 to UnitPrice8 have no coalescing getter, so they can read back as null.
        /// UnitPrice above is a non-nullable decimal, so it reads 0 when it is not set.
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal? UnitPrice2 { get; set; }
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal? UnitPrice3 { get; set; }
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal? UnitPrice4 { get; set; }
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal? UnitPrice5 { get; set; }
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal? UnitPrice6 { get; set; }
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal? UnitPrice7 { get; set; }
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal? UnitPrice8 { get; set; }
        /// <summary>
        /// 别的costavg
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal? UnitPriceAVG { get; set; }
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal? UnitPriceLast { get; set; }
        /// <summary>
        /// 默认0.21
        /// </summary>
        [JsonProperty]
        public float? Tax { get => _Tax??0; set => _Tax = value; }
        /// <summary>
        /// Not serialized, but still mapped to a column. It defaults to 1 and is the key that the
        /// Categories navigation resolves through.
        /// </summary>
        public int? CategoryID { get; set; } = 1;
        /// <summary>
        /// 默认1
        /// </summary>
        [JsonProperty]
        public int? SupplierID { get => _SupplierID; set { if (_SupplierID == value) return; _SupplierID = value; } }
        [JsonProperty]
        public int QuantityPerUnit { get; set; } = 1;
        [JsonProperty]
        public int QuantityPerUnit2nd { get; set; } = 1;
        /// <summary>
        /// 库存
        /// </summary>
        [JsonProperty]
        public double? UnitsInStock { get => _UnitsInStock??0; set=>_UnitsInStock=value; }
        [JsonProperty]
        public double? UnitsOnOrder { get => _UnitsOnOrder??0; set=>_UnitsOnOrder=value; }
        [JsonProperty]
        public double? UnitsOnPurchase { get => _UnitsOnPurchase??0; set=>_UnitsOnPurchase=value; }
        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty]
        [DisplayName("状态")]
        public int? MarketingNO { get; set; } = 0;
        [JsonProperty]
        public bool? Discontinued { get; set; } = false;
        /// <summary>
        /// 优惠品百分比
        /// </summary>
        [JsonProperty]
        public int? Discount { get => _Discount??0; set=>_Discount=value; }
        /// <summary>
        /// 促销类新品后的开始日期
        /// </summary>
        [JsonProperty]
        public DateTime? DtoStartDate { get; set; }
        /// <summary>
        /// 促销类新品后的截止日期
        /// </summary>
        [JsonProperty]
        public DateTime? DtoExipDate { get; set; }
        #region 加入的为了简化餐厅

        /// <summary>
        /// A StringLength of -1 asks FreeSql for an unlimited text column, the same as for Picture,
        /// rather than a sized one.
        /// </summary>
        [JsonProperty]
        [Column(StringLength = -1)]
        public string Remark { get; set; }
     
        /// <summary>
        /// Filled at construction with the local date as four-digit year, two-digit month and
        /// two-digit day joined by dashes. A stored or serialized value replaces it when present.
        /// </summary>
        [JsonProperty]
        [DisplayName("编辑日期")]
        public string ProductName3 { get; set; } =DateTime.Now.ToString("yyyy-MM-dd");
       
        [JsonProperty]
        public double? height { get; set; }=0;
      
        [JsonProperty]
        public double? width { get; set; }=0;
       
        [JsonProperty]
        public double? length { get; set; }=0;
       
        [JsonProperty]
        public double? weight { get; set; }=0;
        [JsonProperty]
        [Column(StringLength = 3000)]
        public string fjson { get; set; }
        [JsonProperty]
        [Column(StringLength = 3000)]
        public string fjson2 { get; set; }
        [JsonProperty]
        public int? Views { get; set; } = 0;
        /// <summary>
        /// IsIgnore keeps this value out of the database mapping, but [JsonProperty] still carries
        /// it in JSON. As a result, it survives serialization but is lost after saving and
        /// reloading.
        /// </summary>
        [Column(IsIgnore = true)]
        [JsonProperty]
        public string ibnumber { get; set; } = null;
        [JsonProperty]
        public double? ReorderLevel { get; set; }
        [JsonProperty]
        [Column(StringLength = 100)]
        [DisplayName("存放位置")]
        public string StorageLocation { get; set; }
        [JsonProperty]
        [Column(StringLength = 128)]
        public string timestamp { get; set; }
        [JsonProperty]
        [Column(StringLength = -1)]
        public string Picture { get; set; }
        [JsonProperty]
        public bool? hide { get; set; }
        /// <summary>
        /// RMS商品名称
        /// </summary>   
        [JsonProperty]
        public string Leng2ProductName { get; set; }
        [JsonProperty]
        [Column(StringLength = 500)]
        [DisplayName("备注2")]
        public string Leng2Remark { get; set; }
        [JsonProperty]
        [DisplayName("产地")]
        public string Leng3ProductName { get; set; }
        [JsonProperty]
        [Column(StringLength = 500)]
        public string Leng3Remark { get; set; }
        [JsonProperty]
        [DisplayName("品质标签")]
        public string Leng4ProductName { get; set; }
        [JsonProperty]
        [Column(StringLength = 500)]
        public string Leng4Remark { get; set; }
        [JsonProperty]
        [DisplayName("重量标签")]
        public string Leng5ProductName { get; set; }
        [JsonProperty]
        [Column(StringLength = 500)]
        [DisplayName("活动")]
        public string Leng5Remark { get; set; }
        [JsonProperty]
        [Column(StringLength = 128)]
        public string BigProductID { get; set; }
        [Column(StringLength = 300)]
        [JsonProperty]
        public string colorsize { get; set; }
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal? PriceFactory { get; set; }
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal? PriceTransport { get; set; }
        [JsonProperty]
        public double? QuantityTotal { get; set;}
        [JsonProperty]
        public double? MaxBultos2nd { get; set; }
        [JsonProperty]
        public int? Option1 { get => _Option1 ?? 0; set => _Option1 = value; }
        [JsonProperty]
        public int? UnboxLevel { get; set; }
        /// <summary>
        /// Newtonsoft writes the byte array as a Base64 string and reads it back from one.
        /// </summary>
        [JsonProperty]
        public byte[] Image { get; set; }
        [JsonProperty]
        [Column(StringLength = 450)]
        public Guid? UUID { get; set; }
        [JsonProperty]
        public int? SellerID { get; set; }
        [JsonProperty]
        [Column(StringLength = 128)]
        public string Color { get; set; }
        [JsonProperty]
        public int? limit { get; set; }
        [JsonProperty]
        public int? limitQty { get; set; }
        /// <summary>
        /// [条码]父主组,为了系列商品统一信息。
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 128)]
        public string Parent { get; set; }
        /// <summary>
        /// 为了方便设置的一个预留数值
        /// </summary>
        [JsonProperty]
        public int? Option2 { get; set; }
        /// <summary>
        /// 为了方便设置的一个预留数值
        /// </summary>
        [JsonProperty]
        public int? Option3 { get; set; }
        /// <summary>
        /// 为了方便设置的一个预留数值
        /// </summary>
        [JsonProperty]
        public int? Option4 { get; set; }
        /// <summary>
        /// 为了方便设置的一个预留数值
        /// </summary>
        [JsonProperty]
        public int? Option5 { get; set; }
        /// <summary>
        /// 为了方便设置的一个预留数值
        /// </summary>
        [JsonProperty]
        public int? Option6 { get; set; }
        /// <summary>
        /// 为了方便设置的一个预留数值
        /// </summary>
        [JsonProperty]
        public int? Option7 { get; set; }
        /// <summary>
        /// 为了方便设置的一个预留数值
        /// </summary>
        [JsonProperty]
        public int? Option8 { get; set; }
        /// <summary>
        /// 为了账本的，借口ProductID去AMEAE里BookID对应的书的类别名称
        /// </summary>
        [JsonProperty]
        public string OptionS1 { get; set; }
        /// <summary>
        /// 为了方便设置的一个预留数值
        /// </summary>
        [JsonProperty]
        public string OptionS2 { get; set; }
        /// <summary>
        /// Starts at 1. There is no coalescing getter, so an assigned null stays null.
        /// </summary>
        [JsonProperty]
        public float? Step { get; set; } = 1;
        #region 未知新加方案的导航商品明

        /// <summary>
        /// 单位不含税价格
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal? UnitPriceTaxExcluded { get=>unitPriceTaxExcluded??0; set=>unitPriceTaxExcluded=value; }
        #endregion
        /// <summary>
        /// Many-to-one link resolved through this class's CategoryID. Without [JsonProperty], a
        /// loaded category never appears in the product's JSON.
        /// </summary>
        [FreeSql.DataAnnotations.Navigate("CategoryID")]
        public virtual CategoriesNameOnly Categories { get; set; }
        /// <summary>
        /// One-to-many link: FreeSql matches ResOrderDetails rows whose ProductID equals this
        /// product's key. Like Categories, it is excluded from JSON.
        /// </summary>
        [FreeSql.DataAnnotations.Navigate("ProductID")]
        public virtual List<ResOrderDetails> OrderDetailss { get; set; }

        #endregion
    }
}
