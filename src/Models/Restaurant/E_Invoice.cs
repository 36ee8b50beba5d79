/*
 * Records one electronic invoice submission for an order: its series and number, the remote UUID
 * and URL, any error text, and the request and response payloads for both the
 * FacturasAlta/FacturasRespone pair and the Guatemala pair. JsonMap stores each payload object as
 * JSON in a large text column. Each payload has a paired string property that is ignored by the
 * database and renders the payload as indented JSON for display. Writes to those strings land in a
 * private field and never change the payload.
 */
using DORVOLIO.Models.Dto;
using DORVOLIO.TicketBAI;
using FreeSql.DataAnnotations;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace DORVOLIO.Models.Restaurant
{
    /// <summary>
    /// 电子发票
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class E_Invoice
        : DataTableBase
    {
        /// <summary>
        /// Database-generated key, so leave it unset on insert.
        /// </summary>
        [JsonProperty]
        [Column(IsPrimary = true, IsIdentity = true)]
        public int ID { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        [JsonProperty]
        public int OrderID { get; set; }

        /// <summary>
        /// FreeSql loads the related order by matching OrderID. Because the class uses opt-in
        /// serialization and this property has no JsonProperty, it is left out of JSON.
        /// </summary>
        [Navigate(nameof(OrderID))]
        public virtual ResOrders Orders { get; set; }

        /// <summary>
        /// 前缀
        /// </summary>
        [JsonProperty, DisplayName("前缀")]
        public string serie { get; set; }

        /// <summary>
        /// 小票/发票
        /// </summary>
        [JsonProperty, DisplayName("小票")]
        public bool IsTicket { get; set; }

        /// <summary>
        /// Stored as plain text on the invoice, independent of any customer record.
        /// </summary>
        [JsonProperty, DisplayName("客户")]
        public string CustomerName { get; set; }

        /// <summary>
        /// 发票号
        /// </summary>
        [JsonProperty, DisplayName("发票号")]
        public string numero { get; set; }

        /// <summary>
        /// 发送给西班牙网站编号
        /// </summary>
        [JsonProperty, DisplayName("UUID")]
        public string UUID { get; set; }

        /// <summary>
        /// Filled from the remote service's reply, alongside UUID.
        /// </summary>
        [JsonProperty, DisplayName("Url")]
        public string Url { get; set; }

        /// <summary>
        /// Holds the failure text of a submission, if any.
        /// </summary>
        [JsonProperty]
        public string Error { get; set; }

        /// <summary>
        /// 发送过去的数据
        /// </summary>
        [JsonProperty, JsonMap, Column(StringLength = -2), DisplayName("发送数据")]
        public FacturasAlta RequestTbai { get; set; }

        /// <summary>
        /// Returns null when RequestTbai is null. Assigning a value, for example during JSON
        /// deserialization, is accepted but only stored in _blankStr.
        /// </summary>
        [JsonProperty, Column(IsIgnore = true), DisplayName("发送数据")]
        public string RequestTbaiStr { get => RequestTbai?.ObjectToJsonIndented(); set => _blankStr = value; }

        /// <summary>
        /// 反馈过来的数据
        /// </summary>
        [JsonProperty, JsonMap, Column(StringLength = -2), DisplayName("接收数据")]
        public FacturasRespone ResponseTbai { get; set; }

        [JsonProperty, Column(IsIgnore = true), DisplayName("接收数据")]
        public string ResponseTbaiStr { get => ResponseTbai?.ObjectToJsonIndented(); set => _blankStr = value; }

        /// <summary>
        /// Same pattern as RequestTbai, for the Guatemala request object.
        /// </summary>
        [JsonProperty, JsonMap, Column(StringLength = -2), DisplayName("发送数据Guatemala")]
        public GuatemalaEInvoice RequestGuatemala { get; set; }

        /// <summary>
        /// Read-only display of RequestGuatemala; the setter discards into _blankStr.
        /// </summary>
        [JsonProperty, Column(IsIgnore = true), DisplayName("发送数据Gua")]
        public string RequestGuatemalaStr { get => RequestGuatemala?.ObjectToJsonIndented(); set => _blankStr = value; }

        /// <summary>
        /// 反馈过来的数据
        /// </summary>
        [JsonProperty, JsonMap, Column(StringLength = -2), DisplayName("接收数据Guatemala")]
        public GuatemalaEInvoice.GuatemalaEInvoiceRespone ResponseGuatemala { get; set; }

        /// <summary>
        /// Read-only display of ResponseGuatemala; null payload gives null.
        /// </summary>
        [JsonProperty, Column(IsIgnore = true), DisplayName("接收数据Gua")]
        public string ResponseGuatemalaStr { get => ResponseGuatemala?.ObjectToJsonIndented(); set => _blankStr = value; }

        /// <summary>
        /// 日期
        /// </summary>
        [JsonProperty, DisplayName("日期")]
        public DateTime? RequestDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Only receives values written to the display string properties and is never read, so
        /// those writes have no effect on the stored payloads.
        /// </summary>
        private string _blankStr;
    }
}
