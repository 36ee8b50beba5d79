/*
 * Defines the JSON shapes exchanged with remote product and category endpoints, where each
 * response root wraps its payload in data alongside a numeric code and a message. The app product
 * list nests products under named categories, the POS product list carries one page of ProductsDto
 * with paging counts, and the POS category list is a two-level tree. Cart carries the quantity,
 * price and UserCode sent for an update.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using FreeSql.DataAnnotations;
using DORVOLIO.Models.Dto;

namespace DORVOLIO.Models.Restaurant
{
    /// <summary>
    /// Holds only nested types and has no members of its own.
    /// </summary>
    public class ResProductsRequests
    {
        #region 读取返回列表专用对象


        public class RootProducts
        {
            public RootResAppProducts data { get; set; }
            public int code { get; set; }
            public string message { get; set; }
        }



        /// <summary>
        /// With OptOut every public property is serialized, so the JsonProperty markers here do not
        /// change which members appear.
        /// </summary>
        [JsonObject(MemberSerialization.OptOut)]
        public class RootResAppProducts
        {
            [JsonProperty]
            public List<ResAppCategorys> goods { get; set; }

        }

        [JsonObject(MemberSerialization.OptOut)]
        public class ResAppCategorys
        {
            [JsonProperty]
            public string name { get; set; }
            [JsonProperty]
            public int type { get; set; }
            [JsonProperty]
            public List<ResAppProduct> foods { get; set; }
        }

        /// <summary>
        /// The Column attributes matter only where FreeSql maps this type. UserCode and timestamp
        /// start as empty strings, so a field absent from the JSON leaves them empty rather than
        /// null.
        /// </summary>
        [JsonObject(MemberSerialization.OptOut)]
        public class ResAppProduct
        {
            /// <summary>
            /// ID
            /// </summary>
            [JsonProperty, Column(IsIdentity = true)]
            public int ProductID { get; set; }
            [JsonProperty]
            public string name { get; set; }
            [JsonProperty]
            public decimal price { get; set; }
            [JsonProperty]
            public decimal oldPrice { get; set; }
            [JsonProperty]
            public string description { get; set; }
            [JsonProperty]
            public int sellCount { get; set; }
            [JsonProperty]
            public int rating { get; set; }
            [JsonProperty]
            public string info { get; set; }
            [JsonProperty]
            public string icon { get; set; }
            [JsonProperty]
            public string image { get; set; }

            /// <summary>
            /// 编码
            /// </summary>
            [JsonProperty, Column(StringLength = 128)]
            public string UserCode { get; set; }= string.Empty;


            /// <summary>
            /// 同步时间
            /// </summary>
            [JsonProperty, Column(StringLength = 128)]
            public string timestamp { get; set; }= string.Empty;

            /// <summary>
            /// 计数
            /// </summary>
            [JsonProperty, Column(IsIgnore = true)]
            public int qty { get; set; }
        }
        #endregion

        #region 更新用的对象
        /// <summary>
        /// UserCode starts empty, so a Cart built without a code serializes an empty string rather
        /// than null.
        /// </summary>
        [JsonObject(MemberSerialization.OptOut)]
        public class Cart
        {
            /// <summary>
            /// 计数
            /// </summary>
            [JsonProperty, Column(IsIgnore = true)]
            public int qty { get; set; }
            [JsonProperty]
            public decimal price { get; set; }
            /// <summary>
            /// 编码
            /// </summary>
            [JsonProperty, Column(StringLength = 128)]
            public string UserCode { get; set; } = string.Empty;

        }
        #endregion
    }

    public class PosProductsRequests
    {
        #region 读取返回列表专用对象
        public class PosRootProducts
        {
            public Datas data { get; set; }
            public int code { get; set; }
            public string message { get; set; }
        }

        /// <summary>
        /// The paging counts arrive alongside the items; prods has no initializer, so it stays null
        /// when the payload omits it.
        /// </summary>
        public class Datas
        {
            public int pagesize { get; set; }
            public int pagenumber { get; set; }
            public int pagecount { get; set; }
            public int count { get; set; }
            public List<ProductsDto> prods { get; set; } 
        }


        #endregion

    }

    public class PosCategorysRequests
    {
        #region 读取返回列表专用对象
        public class PosRootCategorys
        {
            public List<RootCategorys> data { get; set; }
            public int code { get; set; }
            public string message { get; set; }
        }

        /// <summary>
        /// Each root holds its children in Childs; as typed the tree is two levels deep, since
        /// Categorys has no child list.
        /// </summary>
        public class RootCategorys
        {
            public int ID { get; set; }
            public string CategoryName2 { get; set; }
            public List<Categorys> Childs { get; set; }


        }
        

        public class Categorys
        {
            public int CategoryID { get; set; }
            public string CategoryName { get; set; }
            public string Image { get; set; }

        }
        #endregion
    }
}
