/*
 * Maps the Products table to an entity that FreeSql reads and writes and Newtonsoft.Json
 * serializes, with change notification from the DataTableBase SetProperty helper on some of its
 * properties. Members marked IsIgnore, such as the computed package counts, live only in memory
 * and in JSON. Stock is held as one number, and the small and large package sizes turn it into
 * package counts; setting the stock re-announces two of those counts. Category data is reached
 * through three navigation properties keyed by CategoryID, and CategoryName prefers the loaded
 * category's name over a name assigned directly.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DORVOLIO.Models.Dto;
using FreeSql.DataAnnotations;

namespace DORVOLIO.Models.Restaurant
{
    #region l

    /// <summary>
    /// With OptOut every public property is serialized unless excluded, so members without
    /// JsonProperty, such as CategoryName, CompanyName or Categories, still appear in JSON.
    /// DisableSyncStructure keeps FreeSql from creating or altering the table, and the two Index
    /// attributes declare UserCode and BarCode each unique.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    [Table(Name = "Products", DisableSyncStructure = true), Index("uk_UserCode", "UserCode", true), Index("uk_BarCode", "BarCode", true)]
    public class ResProducts : DataTableBase
    {
        /// <summary>
        /// ID
		/// </summary>
		[DisplayName("ID"), JsonProperty, Column(IsIdentity = true, Position = 0)]
        public Int32 ProductID { get; set; }

        /// <summary>
		/// 编码
		/// </summary>
		private String userCode;
        /// <summary>
        /// Position fixes this property's place in FreeSql's column order, and StringLength 128
        /// bounds the stored code; uk_UserCode declares it unique across rows.
        /// </summary>
        [JsonProperty, Column(StringLength = 128, Position = 1), DisplayName("编号")]
        public String UserCode
        {
            get { return userCode; }
            set { SetProperty(ref userCode, value); }
        }

        /// <summary>
		/// 条码
		/// </summary>
		private String barCode;
        /// <summary>
        /// Same length limit as UserCode, and declared unique by uk_BarCode.
        /// </summary>
        [JsonProperty, Column(StringLength = 128, Position = 2), DisplayName("条码")]
        public String BarCode
        {
            get { return barCode; }
            set { SetProperty(ref barCode, value); }
        }

        /// <summary>
		/// 名称
		/// </summary>
		private String productName;
        [DisplayName("名称"), JsonProperty, Column(Position = 3)]
        public String ProductName
        {
            get { return productName; }
            set { SetProperty(ref productName, value); }
        }

        /// <summary>
        /// 单位数量
        /// </summary>
        private Int32 quantityPerUnit;
        [JsonProperty, Column(Position = 4), DisplayName("小包")]
        public Int32 QuantityPerUnit
        {
            // A stored 0 reads as 1, so this value is never 0 when used as a divisor; an unset
            // small package therefore reports 1 and Unit2 equals the whole stock.
            get { return quantityPerUnit == 0 ? 1 : quantityPerUnit; }
            set { SetProperty(ref quantityPerUnit, value); }
        }

        /// <summary>
        /// 单位数量
        /// </summary>
        private Int32 quantityPerUnit2nd;
        [JsonProperty, Column(Position = 5), DisplayName("大包")]
        public Int32 QuantityPerUnit2nd
        {
            // Same rule as QuantityPerUnit: a stored 0 reads as 1, so Unit3 never divides by zero.
            get { return quantityPerUnit2nd == 0 ? 1 : quantityPerUnit2nd; }
            set { SetProperty(ref quantityPerUnit2nd, value); }
        }


        /// <summary>
		/// 进货价
		/// </summary>
		private Decimal? pricePurchase;
        /// <summary>
        /// Nullable, unlike UnitPrice, so a missing purchase price stays distinct from a price of
        /// 0; decimal(19,4) keeps four decimal places.
        /// </summary>
        [JsonProperty, Column(DbType = "decimal(19,4)", Position = 6), DisplayName("进价")]
        public Decimal? PricePurchase
        {
            get { return pricePurchase; }
            set { SetProperty(ref pricePurchase, value); }
        }

        /// <summary>
		/// 单价
		/// </summary>		
		private Decimal unitPrice;
        /// <summary>
        /// Non-nullable, so an unset sale price is 0 rather than null, unlike PricePurchase and the
        /// extra price levels.
        /// </summary>
        [JsonProperty, Column(DbType = "decimal(19,4)", Position = 7), DisplayName("售价")]
        public Decimal UnitPrice
        {
            get { return unitPrice; }
            set { SetProperty(ref unitPrice, value); }
        }

        /// <summary>
		/// 单价2
		/// </summary>
		[JsonProperty, Column(DbType = "decimal(19,4)", Position = 8), DisplayName("售价2")]
        public Decimal? UnitPrice2 { get; set; }

        /// <summary>
        /// 单价3
        /// </summary>
        [JsonProperty, Column(DbType = "decimal(19,4)", Position = 9), DisplayName("售价3")]
        public Decimal? UnitPrice3 { get; set; }

        /// <summary>
        /// UnitPrice4 through UnitPrice8 are plain auto-properties without SetProperty, so setting
        /// them raises no change notification.
        /// </summary>
        [JsonProperty, Column(DbType = "decimal(19,4)", Position = 10), DisplayName("售价4")]
        public Decimal? UnitPrice4 { get; set; }
        [JsonProperty, Column(DbType = "decimal(19,4)", Position = 11), DisplayName("售价5")]
        public Decimal? UnitPrice5 { get; set; }
        [JsonProperty, Column(DbType = "decimal(19,4)", Position = 12), DisplayName("售价6")]
        public Decimal? UnitPrice6 { get; set; }
        [JsonProperty, Column(DbType = "decimal(19,4)", Position = 13), DisplayName("售价7")]
        public Decimal? UnitPrice7 { get; set; }
        [JsonProperty, Column(DbType = "decimal(19,4)", Position = 14), DisplayName("售价8")]
        public Decimal? UnitPrice8 { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        private float tax;
        [JsonProperty, Column(Position = 15), DisplayName("税率")]
        public float Tax
        {
            get { return tax; }
            set { SetProperty(ref tax, value); }
        }

        /// <summary>
        /// 折扣率
        /// </summary>
        private Int32 discount;
        [JsonProperty, Column(Position = 16), DisplayName("折扣")]
        public Int32 Discount
        {
            get { return discount; }
            set { SetProperty(ref discount, value); }
        }

        /// <summary>
        /// 仓库存
        /// </summary>
        private Double? unitsInStock;
        [JsonProperty, Column(Position = 17), DisplayName("库存")]
        public Double? UnitsInStock
        {
            get { return unitsInStock; }
            set
            {
                // SetProperty's result gates the extra notifications, so Unit2 and Unit3 are
                // announced only when the stored stock actually changes. Changing QuantityPerUnit
                // or QuantityPerUnit2nd alone raises no notification for them here.
                if (SetProperty(ref unitsInStock, value))
                {
                    OnPropertyChanged(nameof(Unit2));
                    OnPropertyChanged(nameof(Unit3));
                }
            }
        }

        /// <summary>
        /// 小包数
        /// </summary>
        [JsonProperty, Column(IsIgnore = true), DisplayName("小包库存")]
        public int Unit2 => (int)(UnitsInStock ?? 0) / (QuantityPerUnit == 0 ? 1 : QuantityPerUnit);
        /// <summary>
        /// 大包数
        /// </summary>
        [JsonProperty, Column(IsIgnore = true), DisplayName("大包库存")]
        public int Unit3 => (int)(UnitsInStock ?? 0) / (QuantityPerUnit2nd == 0 ? 1 : QuantityPerUnit2nd);

        /// <summary>
        /// Units2InStock and Units3InStock compute the same values as Unit2 and Unit3: the stock is
        /// cast to int, truncating toward zero, before integer division. Example: stock 25.7 with
        /// QuantityPerUnit 6 gives 25 / 6 = 4; stock -7.5 gives -7 / 6 = -1; null stock gives 0.
        /// IsIgnore keeps them out of the table.
        /// </summary>
        [JsonProperty, Column(IsIgnore = true, Position = 18), DisplayName("小包库存")]
        public int Units2InStock => (int)(UnitsInStock ?? 0) / (QuantityPerUnit == 0 ? 1 : QuantityPerUnit);

        [JsonProperty, Column(IsIgnore = true, Position = 19), DisplayName("大包库存")]
        public int Units3InStock => (int)(UnitsInStock ?? 0) / (QuantityPerUnit2nd == 0 ? 1 : QuantityPerUnit2nd);

        /// <summary>
        /// PurchaseTotal and CurAlmacen are ignored by FreeSql and nothing in this class sets them;
        /// they are carried only in memory and in JSON.
        /// </summary>
        [JsonProperty, Column(IsIgnore = true, Position =20)]
        public int PurchaseTotal { get; set; }

        [JsonProperty, Column(IsIgnore = true, Position = 21)]
        public int CurAlmacen { get; set; }

        /// <summary>
        /// 商品附加名称
        /// </summary>
        [DisplayName("编辑日期"), JsonProperty, Column(Position = 22)]
		public String ProductName3 { get; set; }
        
        /// <summary>
        /// 商品附加名称
        /// </summary>
        [DisplayName("保质期"), JsonProperty]
        public String ProductName4 { get; set; }

        /// <summary>
		/// 商品附加名称
		/// </summary>
		private String productName2;
        [JsonProperty, DisplayName("名称2")]
        public String ProductName2
        {
            get { return productName2; }
            set { SetProperty(ref productName2, value); }
        }

        //供应商ID(FK)
        private Int32? _SupplierID;
        /// <summary>
        /// Unlike the SetProperty-backed properties, this setter only skips equal values and raises
        /// no change notification.
        /// </summary>
        [JsonProperty]
        public Int32? SupplierID
        {
            get { return _SupplierID; }
            set
            {
                if (_SupplierID == value) return;
                _SupplierID = value;
            }
        }

        //商品类别ID(FK)
        private Int32? _CategoryID;
        [JsonProperty]
        public Int32? CategoryID
        {
            get { return _CategoryID; }
            set
            {
                if (_CategoryID == value) return;
                _CategoryID = value;
                // A real change of id drops the loaded Categories object so it does not describe
                // the previous id. resCategories and categories are left as they are, and
                // CategoryName reads resCategories first, so it can keep reporting the old name
                // until that navigation is replaced.
                this.Categories = null;
            }
        }

        /// <summary>
        /// 中止标志(0:否 1:是)
        /// </summary>
        [JsonProperty, DisplayName("状态")]
        public int MarketingNO { get; set; } = 0;

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty(), Column(StringLength = -1), DisplayName("备注")]
        public string Remark { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        [JsonProperty(), Column(StringLength = 500), DisplayName("备注2")]
        public string Leng2Remark { get; set; }

        /// <summary>
        /// 活动
        /// </summary>
        [JsonProperty(), Column(StringLength = 500), DisplayName("活动")]
        public string Leng5Remark { get; set; }

        /// <summary>
        /// 存放位置
        /// </summary>
        [JsonProperty(), Column(StringLength = 100), DisplayName("存放位置")]
        public string StorageLocation { get; set; }

		/// <summary>
		/// These three label fields carry no Column attribute, so FreeSql maps them with its
		/// default string settings.
		/// </summary>
		[DisplayName("产地标签"), JsonProperty]
        public String Leng3ProductName { get; set; }
        [DisplayName("品质标签"), JsonProperty]
        public String Leng4ProductName { get; set; }
        [DisplayName("重量标签"), JsonProperty]
        public String Leng5ProductName { get; set; }


        /// <summary>
        /// 其它算法学需要的属性ID，smaz压缩过的
        /// </summary>
        [JsonProperty(), Column(StringLength = 3000)]
        public string fjson { get; set; }


        /// <summary>
        /// 大缩略图
        /// </summary>
        [JsonProperty(), Column(StringLength = -1)]
        public string Picture { get; set; }

        /// <summary>
		/// 缩略图
		/// </summary>
		private string pic;
        /// <summary>
        /// Ignored by FreeSql, so only Picture is stored; the setter passes true as SetProperty's
        /// third argument, which the other setters leave out.
        /// </summary>
        [JsonProperty(), Column(IsIgnore = true)]
        public string PIC { get { return pic; } set { this.SetProperty(ref pic, value, true); } }

        /// <summary>
		/// 标识是否被同步
		/// </summary>
		[JsonProperty, Column(IsIgnore = true)]
        public bool Synced { get; set; }

        [JsonProperty(), Column(StringLength = 128)]
        public string timestamp { get; set; }


        [JsonProperty()]
        public DateTime? DtoStartDate { get; set; }
        [JsonProperty()]
        public DateTime? DtoExipDate { get; set; }

        [Column(IsIgnore = true)]
        public String CategoryName
        {
            get
            {
                // Returns the assigned name when resCategories is not loaded or has no name, and an
                // empty string, never null, when neither is there.
                return this.resCategories?.CategoryName ?? this.categoryName ?? "";
            }
            // Stores only the fallback name: once resCategories is loaded with a non-null
            // CategoryName, the getter no longer returns this value.
            set { this.categoryName = value; }
        }

        /// <summary>
		/// 商品类别名称
		/// </summary>
		private String categoryName;
        [Column(IsIgnore = true)]
        public String CategoryName2 { get; set; }

        /// <summary>
		/// 供应商名称
		/// </summary>
		[Column(IsIgnore = true)]
        public String CompanyName { get; set; }

        [Column(IsIgnore = true)]
        public String StockName { get; set; }

        /// <summary>
        /// 库存量
        /// </summary>
        private double _Quantity;
        /// <summary>
        /// Notifying in-memory value, ignored by FreeSql and kept apart from UnitsInStock, so it
        /// has no effect on Unit2 or Unit3.
        /// </summary>
        [Column(IsIgnore = true)]
        public double Quantity
        {
            get { return _Quantity; }
            set { SetProperty(ref this._Quantity, value); }
        }


        [JsonProperty(), Column(IsIgnore = true)]
        public string ibnumber { get; set; }


        /// <summary>
        /// 高度
        /// </summary>
        [JsonProperty, DisplayName("高度")]
        public Double? height { get; set; }
        /// <summary>
        /// 宽度
        /// </summary>
        [JsonProperty, DisplayName("宽度")]
        public Double? width { get; set; }
        /// <summary>
        /// 长度
        /// </summary>
        [JsonProperty, DisplayName("长度")]
        public Double? length { get; set; }
        /// <summary>
        /// 重量
        /// </summary>
        [JsonProperty, DisplayName("重量")]
        public Double? weight { get; set; }
        /// <summary>
        /// Categories, resCategories and categories all navigate through CategoryID, each as a
        /// different type; only Categories is cleared when the id changes.
        /// </summary>
        [Navigate(nameof(CategoryID))]
        public virtual CategoriesNameOnly Categories { get; set; }

        /// <summary>
        /// 销售量，在途量
        /// </summary>
        [JsonProperty, DisplayName("销售量")]
        public Double? UnitsOnOrder { get; set; }

        /// <summary>
        /// 进货量
        /// </summary>
        [JsonProperty, DisplayName("进货量")]
        public Double? UnitsOnPurchase { get; set; }

        /// <summary>
        /// 查看量
        /// </summary>
        [JsonProperty, DisplayName("查看")]
        public int? Views { get; set; }

        /// <summary>
        /// 唯一标识符
        /// </summary>
        [JsonProperty, Column(StringLength = 450)]
        public Guid? UUID { get; set; }




        /// <summary>
        /// 分销店Id
        /// </summary>
        [JsonProperty]
        public int? SellerID { get; set; }

        /// <summary>
        /// 显示颜色
        /// </summary>
        [DisplayName("颜色"), JsonProperty(), Column(StringLength = 128)]
        public String Color { get; set; }


        /// <summary>
        /// 限售专区
        /// </summary>
        [JsonProperty, DisplayName("限售")]
        public int? limit { get; set; }

        [JsonProperty]
        public int? limitQty { get; set; }

        /// <summary>
        /// 商品所在的map 节点
        /// </summary>
        [JsonProperty(), Column(StringLength = 128)]
        public string Parent { get; set; }

        /// <summary>
        /// 数量步进,这里加了个负号，将在UnitsInStockConditionalConverterWithValidation处理
        /// </summary>
        [JsonProperty()]
        public Single? Step { get; set; }


        /// <summary>
		/// 分类对象扩展
		/// </summary>
		[JsonProperty(PropertyName = "Category"), Navigate(nameof(CategoryID))]
        public virtual ResCategories resCategories { get; set; }

               
        /// <summary>
        /// resCategories is written to JSON under the name Category, while this one keeps the
        /// lower-case name categories.
        /// </summary>
        [JsonProperty(),Navigate(nameof(CategoryID))]
        public virtual CategoriesDto2 categories { get; set; }

        [JsonProperty()]
        public bool? Discontinued { get; set; }


        /// <summary>
        /// 拼多多排序
        /// </summary>
        [JsonProperty]
        public int? Option1 { get => _Option1.GetValueOrDefault(); set => _Option1 = value; }
        /// <summary>
        /// The backing value may be null, but Option1's getter uses GetValueOrDefault, so readers
        /// and JSON see 0 instead of null.
        /// </summary>
        private int? _Option1;

   
        [JsonProperty, DisplayName("APP多规格")]
        public string OptionS1 { get; set; }

        [JsonProperty()]
        public string OptionS2 { get; set; }


    }
    #endregion
}
