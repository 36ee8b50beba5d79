using DORVOLIO.Models.Restaurant;
using FreeSql;

namespace DORVOLIO.FreeRes
{
    /// <summary>
    /// Opens the database and holds what every Service shares.
    /// </summary>
    public class Startup
    {
        public static IFreeSql fsql;

        /// <summary>
        /// Report options used when a report is asked for with none.
        /// </summary>
        public static Service.ReportOptions Options = new Service.ReportOptions();

        /// <summary>
        /// Opens the database that the connection string names and creates the missing tables
        /// from the entity classes that own them.
        /// </summary>
        public static void Open(string connectionString)
        {
            fsql = new FreeSqlBuilder().UseConnectionString(DataType.SqlServer, connectionString).Build();
            fsql.CodeFirst.SyncStructure(typeof(Config), typeof(configWeb), typeof(CusGroupName), typeof(ResCustomers),
                typeof(ResCategories), typeof(Products), typeof(ResOrders), typeof(ResOrderDetails), typeof(TaskList),
                typeof(E_Invoice), typeof(Orders_hitory), typeof(Orders_hitory_Details));
        }
    }
}
