using FreeSql.DataAnnotations;
using System;

namespace DORVOLIO.Models.Restaurant
{
    /// <summary>
    /// 客户/餐台: a desk or a customer in table Customers.
    /// </summary>
    [Table(Name = "Customers", DisableSyncStructure = true)]
    public class ResCustomersLite
    {
        /// <summary>
        /// 台号/客户号
        /// </summary>
        [Column(IsPrimary = true, StringLength = 50)]
        public string CustomerID { get; set; }
        [Column(StringLength = 128)]
        public string CompanyName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Phone { get; set; }
        public string TaxNumber { get; set; }

        /// <summary>
        /// 客户分组
        /// </summary>
        public int? CusGroup { get; set; }
        [Navigate(nameof(CusGroup))]
        public virtual CusGroupName CusGroupNames { get; set; }

        public string Color { get; set; }

        /// <summary>
        /// Sign-in of the ordering app.
        /// </summary>
        public string username { get; set; }
        public string password { get; set; }
    }

    /// <summary>
    /// The whole customer, owner of table Customers.
    /// </summary>
    [Table(Name = "Customers")]
    public class ResCustomers : ResCustomersLite
    {
        public string Region { get; set; }
    }

    /// <summary>
    /// A desk with the open order that is on it.
    /// </summary>
    [Table(Name = "Customers", DisableSyncStructure = true)]
    public class ResCustomersDto : ResCustomersLite
    {
        [Column(IsIgnore = true)]
        public string Status { get; set; }
        [Column(IsIgnore = true)]
        public int? OrderID { get; set; }
        [Column(IsIgnore = true)]
        public DateTime? RequiredDate { get; set; }
        [Column(IsIgnore = true)]
        public string ShipType { get; set; }
        [Column(IsIgnore = true)]
        public decimal SubTotal { get; set; }
        [Column(IsIgnore = true)]
        public string ShipCustomerID { get; set; }
    }

    /// <summary>
    /// A customer group that has customers.
    /// </summary>
    public class CustomerGroupDto
    {
        public int CusGroup { get; set; }
        public bool UsePrice2 { get; set; }
        public string CusGroupname { get; set; }
    }
}
