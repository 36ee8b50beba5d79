/*
 * Defines two FreeSql and Json.NET mappings of the same user-permission record. Config is a plain
 * data shape built from auto-properties. ConfigLite maps onto the existing "Config" table and
 * routes most setters through the SetProperty method it inherits from DataTableBase. Both use the
 * same column names, including UserID and Config, and both turn null counters into 0 when read.
 * Only members marked [JsonProperty] are serialized, and every member shown here carries it, so
 * the whole record travels as JSON.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using FreeSql.DataAnnotations;
using DORVOLIO.Models.Dto;

namespace DORVOLIO.Models.Restaurant
{
    /// <summary>
    /// MemberSerialization.OptIn makes Json.NET skip any member without [JsonProperty], so a new
    /// property needs that attribute to appear in JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Config
    {
        /// <summary>
        /// These nullable backing fields start at 0. The matching getters coalesce null to 0, so
        /// assigning null stores null but reading it back yields 0.
        /// </summary>
        private int? _ProductionRecord= 0;
        private int? _FeePaymentRecord=0;
        private int? _SalesRecord=0;
        private int? _SellerID=0;

        /// <summary>
        /// This is an identity column, so the database assigns the value on insert.
        /// </summary>
        [JsonProperty]
        [Column(IsIdentity = true)]
        public int EmployeeID { get; set; }

        [JsonProperty]
        [Column(StringLength = 50)]
        public string UserID { get; set; }//登陆用户ID

        [JsonProperty]
        [Column(StringLength = 50)]
        public string UserPW { get; set; }//登陆用户密码


        [JsonProperty]       
        public bool EditProduct { get; set; }

        [JsonProperty]
        public bool EditCustomer { get; set; }

        [JsonProperty]
        public bool Authority_Vouchers{ get; set; }

        [JsonProperty]
        public bool OrderList{ get; set; }

        [JsonProperty]
        public bool ReportDay { get; set; }

        [JsonProperty]
        public bool ReportMonth { get; set; }

        [JsonProperty]
        public bool ReportHide { get; set; }

        [JsonProperty]       
        public bool CustomerPay { get; set; }


        [JsonProperty]
        public bool DelDB { get; set; }


        /// <summary>
        /// C# forbids a member with the same name as its enclosing type, so the property is called
        /// ConfigK and mapped to the column "Config" by name.
        /// </summary>
        [JsonProperty]
        [Column(Name = "Config")]
        public bool ConfigK{ get; set; }

        [JsonProperty]
        [Column(StringLength = 50)]
        public string Language { get; set; }

        [JsonProperty]
        public bool User_hide { get; set; }


        [JsonProperty]
        public int? ProductionRecord
        {
            // Example: after ProductionRecord = null, this getter returns 0, and JSON output
            // writes 0 rather than null.
            get { return _ProductionRecord??0; }
            set { _ProductionRecord = value; }
        }


        [JsonProperty]
        public int? FeePaymentRecord
        {
            get { return _FeePaymentRecord ?? 0; }
            set { _FeePaymentRecord = value; }
        }

        [JsonProperty]
        public int? SalesRecord
        {
            get { return _SalesRecord ?? 0; }
            set { _SalesRecord = value; }
        }

        /// <summary>
        /// Both JSON-text columns are capped at 3000 characters by StringLength.
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 3000)]
        public string fjson { get; set; }

        [JsonProperty]
        [Column(StringLength = 3000)]
        public string fjson2 { get; set; }


        /// <summary>
        /// 员工头像
        /// </summary>
        [JsonProperty]
        public byte[] Picture { get; set; }

        [JsonProperty]
        public bool webaut { get; set; }
        /// <summary>
        /// SellerID exists only on this class, because ConfigLite has no matching member. It
        /// follows the same null-to-0 rule as the counters above.
        /// </summary>
        [JsonProperty]
        public int? SellerID { 
            get { return _SellerID ?? 0; }
            set { _SellerID = value; }
        }

        [JsonProperty]
        public bool Authority1 { get; set; }
        [JsonProperty]
        public bool Authority2 { get; set; }
        [JsonProperty]
        public bool Authority3 { get; set; }
        [JsonProperty]
        [Column(StringLength = 200)]
        public string Code1 { get; set; }
        [JsonProperty]
        [Column(StringLength = 200)]
        public string Code2 { get; set; }
        [JsonProperty]
        [Column(StringLength = 200)]
        public string Code3 { get; set; }

    }

    /// <summary>
    /// The class is mapped to the existing Config table with DisableSyncStructure, so FreeSql does
    /// not create or alter that table from this class. The unique index uk_Username keeps user
    /// names distinct.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [Table(Name = "Config", DisableSyncStructure = true)]
    [Index("uk_Username", "Username", true)]
    public class ConfigLite : DataTableBase
    {
        /// <summary>
        /// The field starts as an empty string, so Username reads "" rather than null before any
        /// value is set.
        /// </summary>
        private string userID = "";
        private bool editCustomer;
        private bool editProduct;
        private bool authority_Vouchers;
        private bool orderList;
        private bool reportDay;
        private bool reportMonth;
        private bool reportHide;
        private bool customerPay;
        private bool delDB;
        private bool configK;
        private string language;
        /// <summary>
        /// The counters start at 0 and, like user_hide, are nullable, so a stored null is possible.
        /// Their getters map null to 0 or false.
        /// </summary>
        private int? productionRecord = 0;
        private int? feePaymentRecord = 0;
        private int? salesRecord = 0;
        private bool? user_hide = false;
        private string _fjson;
        private string _fjson2;
        private bool _webaut;
        private string pic;

        [JsonProperty]
        [Column(IsIdentity = true)]
        [DisplayName("编号")]
        public int EmployeeID { get; set; }

        /// <summary>
        /// The property is exposed as Username but stored in column UserID, the same column
        /// Config.UserID uses, so both classes read one value.
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 50, Name = "UserID")]
        [DisplayName("用户名")]
        public string Username
        {
            get { return userID; }
            set
            {
                SetProperty(ref userID, value);
            }
        }

        [JsonProperty]
        [Column(StringLength = 50)]
        [DisplayName("密码")]
        public string UserPW { get; set; }
        /// <summary>
        /// The value is computed on every read from EmployeeID and Username; for example, 7 and
        /// "amy" give "[7]amy". It has no setter, so JSON writes it out but never reads it back.
        /// </summary>
        [JsonProperty]
        [DisplayName("用户")]
        public string UidPublic => $"[{EmployeeID}]{Username}";


        [JsonProperty]
        [DisplayName("销售/商品/客户")]
        public bool EditCustomer
        {
            get { return editCustomer; }
            set { SetProperty(ref editCustomer, value); }
        }

        [JsonProperty]
        [DisplayName("进货/成本/店长")]
        public bool EditProduct
        {
            get { return editProduct; }
            set { SetProperty(ref editProduct, value); }
        }

        [JsonProperty]
        [DisplayName("代金券管理")]
        public bool Authority_Vouchers
        {
            get { return authority_Vouchers; }
            set { SetProperty(ref authority_Vouchers, value); }
        }


        [JsonProperty]
        [DisplayName("查看记录")]
        public bool OrderList
        {
            get { return orderList; }
            set { SetProperty(ref orderList, value); }
        }

        [JsonProperty]
        [DisplayName("日报表")]
        public bool ReportDay
        {
            get { return reportDay; }
            set { SetProperty(ref reportDay, value); }
        }

        [JsonProperty]
        [DisplayName("月报表")]
        public bool ReportMonth
        {
            get { return reportMonth; }
            set { SetProperty(ref reportMonth, value); }
        }

        [JsonProperty]
        [DisplayName("内部/打折")]
        public bool ReportHide
        {
            get { return reportHide; }
            set { SetProperty(ref reportHide, value); }
        }


        [JsonProperty]
        [DisplayName("欠款管理")]
        public bool CustomerPay
        {
            get { return customerPay; }
            set { SetProperty(ref customerPay, value); }
        }


        [JsonProperty]
        [DisplayName("编辑单据")]
        public bool DelDB
        {
            get { return delDB; }
            set { SetProperty(ref delDB, value); }
        }

        /// <summary>
        /// The property is mapped to column "Config" to line up with Config.ConfigK.
        /// </summary>
        [JsonProperty]
        [Column(Name = "Config")]
        [DisplayName("配置/管理")]
        public bool ConfigK
        {
            get { return configK; }
            set { SetProperty(ref configK, value); }
        }

        [JsonProperty]
        [Column(StringLength = 50)]
        [DisplayName("语言")]
        public string Language
        {
            get { return language; }
            set { SetProperty(ref language, value); }
        }

        [JsonProperty]
        [Column(StringLength = 3000)]
        [DisplayName("json")]
        public string fjson
        {
            get { return _fjson; }
            set { SetProperty(ref _fjson, value); }
        }

        [JsonProperty]
        [Column(StringLength = 3000)]
        [DisplayName("json2")]
        public string fjson2
        {
            get { return _fjson2; }
            set { SetProperty(ref _fjson2, value); }
        }



        [JsonProperty]
        [DisplayName("生产销售登记表")]
        public int? ProductionRecord
        {
            // A null counts as 0 here, so callers that compare or sum counters need no null check.
            get { return productionRecord ?? 0; }
            set { SetProperty(ref productionRecord, value); }
        }


        [JsonProperty]
        [DisplayName("费用支付记录表")]
        public int? FeePaymentRecord
        {
            get { return feePaymentRecord ?? 0; }
            set { SetProperty(ref feePaymentRecord, value); }
        }

        [JsonProperty]
        [DisplayName("销售登记表")]
        public int? SalesRecord
        {
            get { return salesRecord ?? 0; }
            set { SetProperty(ref salesRecord, value); }
        }

        [JsonProperty]
        [DisplayName("隐藏")]
        public bool User_hide
        {
            // A null stored in user_hide reads as false.
            get { return user_hide ?? false; }
            set { SetProperty(ref user_hide, value); }
        }




        [JsonProperty]
        [DisplayName("网络登录授权")]
        public bool webaut
        {
            get { return _webaut; }
            set { SetProperty(ref _webaut, value); }
        }
         

        /// <summary>
        /// 员工头像
        /// </summary>
        [JsonProperty]
        [Column(IsIgnore = true)]
        [DisplayName("图片")]
        public string PIC
        {
            get { return pic; }
                // Unlike the other setters, this call passes the property name and two extra
                // arguments to SetProperty. PIC is marked IsIgnore, so the image text is not
                // mapped to any column.
                set { SetProperty(ref pic, value, "PIC", null, true); }
        }

        /// <summary>
        /// Synced is ignored as a column, so this flag lives only in memory and in JSON.
        /// </summary>
        [JsonProperty]
        [Column(IsIgnore = true)]
        [DisplayName("同步")]
        public bool Synced
        {
            get;
            set;
        }

        /// <summary>
        /// Authority1–3 and Code1–3 are plain auto-properties and bypass SetProperty, unlike the
        /// permission flags above.
        /// </summary>
        [JsonProperty]        
        [DisplayName("授权1")]
        public bool Authority1 { get; set; }
        [JsonProperty]
        [DisplayName("授权2")]
        public bool Authority2 { get; set; }
        [JsonProperty]
        [DisplayName("授权3")]
        public bool Authority3 { get; set; }
        [JsonProperty]
        [Column(StringLength = 200)]
        [DisplayName("预留1")]
        public string Code1 { get; set; }
        [JsonProperty]
        [Column(StringLength = 200)]
        [DisplayName("预留2")]
        public string Code2 { get; set; }
        [JsonProperty]
        [Column(StringLength = 200)]
        [DisplayName("预留3")]
        public string Code3 { get; set; }
    }
}
