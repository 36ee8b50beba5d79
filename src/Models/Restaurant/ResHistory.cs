/*
 * Models archived orders. Orders_hitory is the header row: table or customer, invoice number,
 * totals, amounts per payment method, dates and e-invoice identifiers. Through Navigate on OrderID
 * it links to its Orders_hitory_Details lines. Each detail line stores quantity, tax-inclusive
 * unit price, percentage discount and tax rate. Its Total, TaxTotal and BaseTotal are recomputed
 * in their getters from those fields and are not database columns.
 */
using DORVOLIO.Models.Dto;
using FreeSql.DataAnnotations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DORVOLIO.Models.Restaurant
{
    /// <summary>
    /// 历史
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Orders_hitory
        : DataTableBase
    {
        /// <summary>
        /// 流水单号
        /// </summary>
        [JsonProperty, DisplayName("流水号")]
        public int OrderID { get; set; }

        /// <summary>
        /// 台号
        /// </summary>
        [JsonProperty, DisplayName("台号/客户")]
        public string CustomerID { get; set; }

        /// <summary>
        /// 发票号
        /// </summary>
        [JsonProperty, DisplayName("发票")]
        public int? FacturaID { get; set; }

        /// <summary>
        /// 合计
        /// </summary>
        [JsonProperty, Column(DbType = "decimal(19,4)"), DisplayName("合计")]
        public decimal? SubTotal { get; set; }

        /// <summary>
        /// 付款方式
        /// </summary>
        [JsonProperty, Column(StringLength = 50), DisplayName("付款方式")]
        public string PayMode { get; set; }

        /// <summary>
        /// 付现金
        /// </summary>
        [JsonProperty, Column(DbType = "decimal(19,4)"), DisplayName("现金")]
        public decimal? Cash { get; set; }

        /// <summary>
        /// 付刷卡
        /// </summary>
        [JsonProperty, Column(DbType = "decimal(19,4)"), DisplayName("VISA")]
        public decimal? VISA { get; set; }

        /// <summary>
        /// 代金券
        /// </summary>
        [JsonProperty, DisplayName("代金券")]
        public decimal? Vouchers { get; set; }

        /// <summary>
        /// 其它
        /// </summary>
        [JsonProperty, Column(DbType = "decimal(19,4)"), DisplayName("其他")]
        public decimal? PayOthers { get; set; }

        /// <summary>
        /// 发票抬头
        /// </summary>
        [JsonProperty, Column(StringLength = 150), DisplayName("发票抬头")]
        public string txtInvoice { get; set; }

        /// <summary>
        /// 支付人数
        /// </summary>
        [JsonProperty, DisplayName("人数")]
        public int? Body { get; set; }

        /// <summary>
        /// 下单日期
        /// </summary>
        [JsonProperty, DisplayName("日期")]
        public DateTime? OrderDate { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [JsonProperty, DisplayName("单据时间")]
        public DateTime? OrderTime { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [JsonProperty, DisplayName("单据时间")]
        public DateTime? RequiredDate { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        [JsonProperty, DisplayName("送餐时间")]
        public DateTime? ShippedDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty, Column(StringLength = -1), DisplayName("备注")]
        public string Remark { get; set; }

        /// <summary>
        /// 电子发票UUID
        /// </summary>
        [JsonProperty, Column(StringLength = 450), DisplayName("电子发票UUID")]
        public string EInvoiceUUID { get; set; }

        /// <summary>
        /// 电子发票Note
        /// </summary>
        [JsonProperty, Column(StringLength = 450), DisplayName("电子发票Note")]
        public string EInvoiceNote { get; set; }

        /// <summary>
        /// 电子发票号码
        /// </summary>
        [JsonProperty, Column(StringLength = 100), DisplayName("电子发票号码")]
        public string EInvoiceNumber { get; set; }

        /// <summary>
        /// 详单
        /// </summary>
        [JsonProperty]
        [Navigate(nameof(OrderID))]
        public virtual List<Orders_hitory_Details> OrderDetail { get; set; }

        /// <summary>
        /// Not a column and null by default. It is still serialized, so callers can attach a value
        /// to the JSON output only.
        /// </summary>
        [JsonProperty]
        [Column(IsIgnore = true)]
        public string ibnumber { get; set; } = null;
    }

    /// <summary>
    /// 详情
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Orders_hitory_Details
        : DataTableBase
    {
        /// <summary>
        /// 订单号
        /// </summary>
        [JsonProperty]
        public int? OrderID { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 128)]
        public string UserCode { get; set; }

        /// <summary>
        /// 品名
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 128)]
        public string ProductName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [JsonProperty]
        public int Quantity { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        [JsonProperty]
        public float Discount { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal UnitPrice { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        private decimal _TaxTotal;

        /// <summary>
        /// Tax share of the discounted, tax-inclusive line amount: Quantity × UnitPrice ×
        /// Tax/(1+Tax) × (100−Discount)/100. A null Tax counts as 0.10.
        /// </summary>
        [JsonProperty, Column(IsIgnore = true), DisplayName("税额")]
        public decimal TaxTotal
        {
            // Example: Quantity 2, UnitPrice 11, Tax 0.10, Discount 0 gives 2 × (11 × 0.10/1.10) ×
            // 100/100 = 2. The float and double rate is converted to decimal before multiplying.
            get => Quantity * (UnitPrice * Convert.ToDecimal(((double?)Tax ?? 0.10) / (1 + ((double?)Tax ?? 0.10)))) * (100 - Convert.ToDecimal(Discount)) / 100;
            // Stores into _TaxTotal via SetProperty, but the getter never reads that field, so
            // assigned values are not returned.
            set => SetProperty(ref _TaxTotal, value);
        }

        /// <summary>
        /// Written only by the BaseTotal setter; the getter ignores it.
        /// </summary>
        private decimal _BaseTotal;

        /// <summary>
        /// Net amount before tax: Quantity × UnitPrice/(1+Tax) × (100−Discount)/100, with null Tax
        /// counted as 0.10.
        /// </summary>
        [JsonProperty, Column(IsIgnore = true), DisplayName("税额")]
        public decimal BaseTotal
        {
            // With the same example (2, 11, 0.10, 0) this gives 2 × 10 = 20, so BaseTotal +
            // TaxTotal equals Total (22).
            get => Quantity * (UnitPrice * Convert.ToDecimal(1 / (1 + ((double?)Tax ?? 0.10)))) * (100 - Convert.ToDecimal(Discount)) / 100;
            // Like TaxTotal, an assigned value goes only to the backing field.
            set => SetProperty(ref _BaseTotal, value);
        }

        /// <summary>
        /// 合计
        /// </summary>
        private decimal _Total;

        /// <summary>
        /// Gross line amount after discount; Discount is a percentage. Example: Quantity 2,
        /// UnitPrice 11, Discount 10 gives 2 × 11 × 90/100 = 19.8. The setter only fills _Total.
        /// </summary>
        [JsonProperty, Column(IsIgnore = true), DisplayName("合计")]
        public decimal Total { get => Quantity * UnitPrice * (100 - Convert.ToDecimal(Discount)) / 100; set => SetProperty(ref _Total, value); }

        /// <summary>
        /// 税率
        /// </summary>
        [JsonProperty]
        public float? Tax { get; set; } = 0.10f;
    }
}
