using FreeSql.DataAnnotations;
using System;

namespace DORVOLIO.Models.Restaurant
{
    /// <summary>
    /// 订单: one order of a desk or customer, as the till writes it into table Orders.
    /// </summary>
    [Table(Name = "Orders")]
    public class ResOrders
    {
        /// <summary>
        /// 流水单号
        /// </summary>
        [Column(IsIdentity = true)]
        public int OrderID { get; set; }

        /// <summary>
        /// 台号/客户
        /// </summary>
        [Column(StringLength = 50)]
        public string CustomerID { get; set; }

        [Navigate(nameof(CustomerID))]
        public virtual ResCustomers Customers { get; set; }

        public DateTime? OrderDate { get; set; }
        public DateTime? OrderTime { get; set; }
        public DateTime? RequiredDate { get; set; }
        public DateTime? ShippedDate { get; set; }

        /// <summary>
        /// 发票号 and its prefix
        /// </summary>
        public int? FacturaID { get; set; }
        [Column(StringLength = 100)]
        public string InvoiceLabel { get; set; }

        /// <summary>
        /// 服务中, 结账中, 已结账 or 注销
        /// </summary>
        [Column(StringLength = 50)]
        public string Status { get; set; }

        /// <summary>
        /// Delivery: the customer's phone, the kind of service and the place.
        /// </summary>
        [Column(StringLength = 50)]
        public string ShipCustomerID { get; set; }
        [Column(StringLength = 50)]
        public string ShipType { get; set; }
        public string ShipCity { get; set; }

        [Column(DbType = "decimal(19,4)")]
        public decimal? SubTotal { get; set; }
        /// <summary>
        /// 已经付款
        /// </summary>
        [Column(DbType = "decimal(19,4)")]
        public decimal? HisTotal { get; set; }
        [Column(StringLength = 50)]
        public string PayMode { get; set; }
        [Column(DbType = "decimal(19,4)")]
        public decimal? Cash { get; set; }
        [Column(DbType = "decimal(19,4)")]
        public decimal? VISA { get; set; }
        [Column(DbType = "decimal(19,4)")]
        public decimal? PayOthers { get; set; }
        [Column(DbType = "decimal(19,4)")]
        public decimal? Vouchers { get; set; }

        /// <summary>
        /// 人数
        /// </summary>
        public int? Body { get; set; }
        [Column(StringLength = -1)]
        public string Remark { get; set; }

        /// <summary>
        /// 发票抬头, "name:NIF:..."
        /// </summary>
        [Column(StringLength = 150)]
        public string txtInvoice { get; set; }

        [Column(StringLength = 450)]
        public string EInvoiceUUID { get; set; }
        [Column(StringLength = 450)]
        public string EInvoiceNote { get; set; }
        [Column(StringLength = 100)]
        public string EInvoiceNumber { get; set; }
    }

    /// <summary>
    /// 订单明细: one line of an order, in table "Order Details".
    /// </summary>
    [Table(Name = "Order Details")]
    public class ResOrderDetails
    {
        public int OrderID { get; set; }
        public int? ProductID { get; set; }
        [Column(StringLength = 128)]
        public string UserCode { get; set; }
        [Column(StringLength = 128)]
        public string ProductName { get; set; }

        /// <summary>
        /// 单价, tax included, and the price before any change
        /// </summary>
        [Column(DbType = "decimal(19,4)")]
        public decimal UnitPrice { get; set; }
        [Column(DbType = "decimal(19,4)")]
        public decimal? PriceBase { get; set; }

        public int? Quantity { get; set; }

        /// <summary>
        /// 折扣 in percent
        /// </summary>
        public float Discount { get; set; }

        /// <summary>
        /// 税率, 0.10 for 10%
        /// </summary>
        public float? Tax { get; set; }

        /// <summary>
        /// What is still to print, and where ("cook", "bar"...).
        /// </summary>
        public decimal? PrnQty { get; set; }
        [Column(StringLength = 50)]
        public string Action { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// Line total, tax included, after the percentage discount; not stored.
        /// </summary>
        public decimal Total => (Quantity ?? 0) * UnitPrice * (100 - (decimal)Discount) / 100;

        /// <summary>
        /// Net and tax shares of Total; a null Tax counts as 10%.
        /// </summary>
        public decimal BaseTotal => Total / (1 + TaxRate);
        public decimal TaxTotal => Total * TaxRate / (1 + TaxRate);

        private decimal TaxRate => (decimal)(Tax ?? 0.10f);
    }
}
