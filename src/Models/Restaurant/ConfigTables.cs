/*
 * Defines two read-only views of the Config table, one with the user id, name and hidden flag, and
 * one that adds the password and the configuration flag. DisableSyncStructure stops FreeSql from
 * creating or altering the table from these classes, so the table's columns must already match the
 * attributes.
 */
using DORVOLIO.Models.Dto;
using FreeSql.DataAnnotations;
using Newtonsoft.Json;
using System.ComponentModel;

namespace DORVOLIO.Models.Restaurant
{
    /// <summary>
    /// Lightweight view for listing users without loading credentials or permission flags.
    /// </summary>
    [Table(Name = "Config", DisableSyncStructure = true)]
    public class ConfigNameOnly
        : DataTableBase
    {
        [JsonProperty]
        [Column(IsIdentity = true, Position = 1)]
        [DisplayName("编号")]
        public int EmployeeID { get; set; }

        [JsonProperty]
        [Column(StringLength = 50, Position = 2)]
        [DisplayName("用户名")]
        public string UserID { get; set; }

        [JsonProperty]
        [Column(Position = 5)]
        [DisplayName("隐藏")]
        public bool User_hide { get; set; }
    }

    /// <summary>
    /// Fuller view used where the password and the configuration flag are needed.
    /// </summary>
    [Table(Name = "Config", DisableSyncStructure = true)]
    public class ConfigNameRes
        : DataTableBase
    {
        [JsonProperty]
        [Column(IsIdentity = true, Position = 1)]
        [DisplayName("编号")]
        public int EmployeeID { get; set; }

        [JsonProperty]
        [Column(StringLength = 50, Position = 2)]
        [DisplayName("用户名")]
        public string UserID { get; set; }

        [JsonProperty]
        [Column(StringLength = 50, Position = 2)]
        [DisplayName("密码")]
        public string UserPW { get; set; }

        /// <summary>
        /// Backing field for ConfigK, so that changes can go through SetProperty.
        /// </summary>
        private bool configK;

        /// <summary>
        /// Maps to the database column named Config, so queries and updates on ConfigK hit that
        /// column. The setter goes through SetProperty from DataTableBase.
        /// </summary>
        [JsonProperty]
        [Column(Name = "Config", Position = 4)]
        [DisplayName("配置/管理")]
        public bool ConfigK { get => configK; set => SetProperty(ref configK, value); }

        [JsonProperty]
        [Column(Position = 5)]
        [DisplayName("隐藏")]
        public bool User_hide { get; set; }
    }
}
