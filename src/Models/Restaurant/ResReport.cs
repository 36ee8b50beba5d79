/*
 * Defines the data for the sales report. ResReport is one order row with display strings derived
 * from its fields, and ResReportTotal holds aggregate counts and money sums. ResReportFull bundles
 * a list of each with optional tax detail text and a report type, which defaults to 日报表. These
 * classes have no opt-in attribute, so Newtonsoft serializes all their public members, including
 * those without JsonProperty.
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
    public class ResReport
    {
        /// <summary>
        /// 流水单号
        /// </summary>
        [JsonProperty]
        [Column(IsPrimary = true)]
        public int OrderID { get; set; }

        /// <summary>
        /// 下单日期
        /// </summary>
        [JsonProperty]
        public DateTime? OrderDate { get; set; }

        /// <summary>
        /// Date as yyyy-MM-dd, followed by HisTotal in parentheses when it exceeds SubTotal. With
        /// HisTotal 25.5 and SubTotal 20 the suffix is " (25.50)", and N2 follows the current
        /// culture's separators. A null date leaves only the suffix, or an empty string.
        /// </summary>
        [JsonProperty]
        public string OrderDateStr => $"{(OrderDate == null ? "" : OrderDate.Value.ToString("yyyy-MM-dd"))}{(HisTotal > SubTotal ? " (" + HisTotal.ToString("N2") + ")" : "")}";

        /// <summary>
        /// Same rule as OrderDateStr, but with the day/month/year date order.
        /// </summary>
        [JsonProperty]
        public string OrderDateStrES => $"{(OrderDate == null ? "" : OrderDate.Value.ToString("dd/MM/yyyy"))}{(HisTotal > SubTotal ? " (" + HisTotal.ToString("N2") + ")" : "")}";
        /// <summary>
        /// Empty when TicketCount is 0; otherwise for example "Ticket:5".
        /// </summary>
        [JsonProperty]
        public string TicketCountStr => $"{(TicketCount == 0 ? "" : $"Ticket:{TicketCount}")}";

        /// <summary>
        /// Count of tickets for the row, as produced by an aggregate query.
        /// </summary>
        [JsonProperty]
        public long TicketCount { get; set; }

        /// <summary>
        /// 台号
        /// </summary>
        [JsonProperty]
        public string CustomerID { get; set; }

        /// <summary>
        /// 发票前缀
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 100)]
        public string InvoiceLabel { get; set; }

        /// <summary>
        /// 发票号
        /// </summary>
        [JsonProperty]
        public int? FacturaID { get; set; }

        /// <summary>
        /// Label followed by number, e.g. "A" and 12 give "A12". A null label or a null FacturaID
        /// each contribute an empty string.
        /// </summary>
        [JsonProperty]
        public string FacturaIDStr => $"{InvoiceLabel ?? ""}{FacturaID}";

        /// <summary>
        /// 合计
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal SubTotal { get; set; }

        /// <summary>
        /// 付现金
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal Cash { get; set; }

        /// <summary>
        /// 付刷卡
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal VISA { get; set; }

        /// <summary>
        /// 其它
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal PayOthers { get; set; }

        /// <summary>
        /// 代金券
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal Vouchers { get; set; }

        /// <summary>
        /// 是否关闭了订单,已经关闭的无法修改
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 50)]
        public string Status { get; set; }

        /// <summary>
        /// 已经付款
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal HisTotal { get; set; }

        /// <summary>
        /// 送货地点
        /// </summary>
        [JsonProperty]
        public string ShipCity { get; set; }

        /// <summary>
        /// 电子发票UUID
        /// </summary>
        [JsonProperty]
        public string EInvoiceUUID { get; set; }

        /// <summary>
        /// 电子发票返回Note
        /// </summary>
        [JsonProperty]
        public string EInvoiceNote { get; set; }
    
        /// <summary>
        /// 电子发票号码
        /// </summary>
        [JsonProperty]
        public string EInvoiceNumber { get; set; }

        /// <summary>
        /// 税报表，客户默认不需要
        /// </summary>
        public string IvaDetalles { get; set; }

        /// <summary>
        /// Invoice header text, up to 150 characters.
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 150)]
        [DisplayName("发票抬头")]
        public string txtInvoice { get; set; }

        /// <summary>
        /// Invoice name, separate from txtInvoice.
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 150)]
        [DisplayName("发票名称")]
        public string InvoiceTitle { get; set; }
    }

    //统计表
    public class ResReportTotal
    {
        /// <summary>
        /// 统计订单数
        /// </summary>
        [JsonProperty]
        public long TicketCount { get; set; }

        /// <summary>
        /// 客户数
        /// </summary>
        [JsonProperty]
        public long Body { get; set; }

        /// <summary>
        /// 合计
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal SubTotal { get; set; }

        /// <summary>
        /// 付现金
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal Cash { get; set; }

        /// <summary>
        /// 付刷卡
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal VISA { get; set; }

        /// <summary>
        /// 其它
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal PayOthers { get; set; }

        /// <summary>
        /// 代金券
        /// </summary>
        [JsonProperty]
        [Column(DbType = "decimal(19,4)")]
        public decimal Vouchers { get; set; }
    }

    /// <summary>
    /// Container returned for a full report: detail rows, total rows and optional tax detail.
    /// </summary>
    public class ResReportFull
    {
        /// <summary>
        /// Public field rather than property; Newtonsoft still serializes it by default.
        /// </summary>
        public List<ResReport> ResReport;
        /// <summary>
        /// Rows of aggregate sums that accompany the ResReport list.
        /// </summary>
        public List<ResReportTotal> ResReportTotal;

        /// <summary>
        /// 税报表，客户默认不需要
        /// </summary>
        public string IvaDetalles { get; set; }

        /// <summary>
        /// Unless set, the report is treated as 日报表.
        /// </summary>
        public 报表类型 报表类型 = DORVOLIO.Models.Restaurant.报表类型.日报表;
    }
}
