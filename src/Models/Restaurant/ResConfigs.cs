/*
 * Maps key/value settings rows and customer group names. configWeb is the full settings row, and
 * configWebLite is a two-column view of the same table that strips "T-" from key names when read.
 * CusGroupName stores a price-switch flag that never reads back as null.
 */
using DORVOLIO.Models.Dto;
using DORVOLIO.TicketBAI;
using FreeSql.DataAnnotations;
using Newtonsoft.Json;
using System;

namespace DORVOLIO.Models.Restaurant
{
    /// <summary>
    /// Web参数配置
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class configWeb
    {
        /// <summary>
        /// ID
        /// </summary>
        [JsonProperty]
        [Column(IsIdentity = true)]
        public int ID { get; set; }

        /// <summary>
        /// key名
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 128)]
        public string keyname { get; set; }

        /// <summary>
        /// key值
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 3000)]
        public string kevalue { get; set; }

        /// <summary>
        /// Free-text description of the setting, up to 128 characters.
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 128)]
        public string Descr { get; set; }
        
        /// <summary>
        /// Plain integer stored with the row; its meaning is set by the code that reads it.
        /// </summary>
        [JsonProperty]
        public int KeyType { get; set; }
    }

    /// <summary>
    /// Web参数配置 
    /// </summary>
    [Table(Name = "configWeb", DisableSyncStructure = true)]
    public class configWebLite
    {
        /// <summary>
        /// Keeps the raw key as read from the database; only the getter strips text.
        /// </summary>
        private string _keyname;

        /// <summary>
        /// key名
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 128)]
        public string keyname
        {
            // Replace removes every "T-" in the name, not just a leading one: "T-Logo" reads as
            // "Logo" and "AT-B" as "AB". Null stays null.
            get => _keyname?.Replace("T-", ""); set => _keyname = value;
        }

        /// <summary>
        /// key值
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 3000)]
        public string kevalue { get; set; }
    }

    /// <summary>
    /// 客户分组，即附的客户类别只是名称
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CusGroupName
    {
        /// <summary>
        /// ID
        /// </summary>
        [JsonProperty]
        [Column(IsIdentity = true)]
        public int CusGroupID { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty]
        [Column(StringLength = 128)]
        public string CusGroupname { get; set; }
        /// <summary>
        /// Setter stores value.GetValueOrDefault(), so assigning null stores false. The getter also
        /// maps null to false, so UsePrice2 always reads true or false.
        /// </summary>
        private bool? usePrice2;

        /// <summary>
        /// 是否使用另一个价格
        /// </summary>
        [JsonProperty]
        public bool? UsePrice2 { get => usePrice2 == null ? false : usePrice2; set => usePrice2 = value.GetValueOrDefault(); }
    }
}
