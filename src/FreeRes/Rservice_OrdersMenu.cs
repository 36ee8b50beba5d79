/*
 * Builds the product menu list. Without an order it can be filtered by category. With an order it
 * joins in the quantities, remarks and actions already on that order, and prices come from the
 * customer group's price column. Rows are sorted by print group when PringGroup is on, then by
 * category unless SortOrder is on, then by UserCode length and value, so "9" comes before "10".
 */
using DORVOLIO.Models.Restaurant;
using DORVOLIO.Models.Dto;
using DORVOLIO.Services.FreeSqlDao;
using FreeSql;
using System.Collections.Generic;
using System.Linq;


namespace DORVOLIO.FreeRes
{
    public partial class Rservice
    {
        public List<ResOrdersMenu> OrdersMenu(int? orderID, int? categoryID)
        {
            // The category filter is used only by the query without an order. The order query
            // clears it, so categoryID is ignored when orderID is given.
            string quryCategory = "";
            if (categoryID.HasValue)
                quryCategory = $" where Products.CategoryID={categoryID}";
            //页面分组打印否
            var isPrintGroup = GetConfigBool(EnumsRes.ConfigKey.PringGroup) ? "Categories.PrintGroup," : "";
            var isPrintGroup2 = GetConfigBool(EnumsRes.ConfigKey.PringGroup) ? "Categories.PrintGroup" : "null";



            string SQL= @"SELECT 
    Products.ProductID,
    Products.UserCode,
    Products.ProductName,
    Products.ProductName2,
    Products.UnitPrice,
    Products.CategoryID,
    Products.Step,
    Products.limitQty,
    null as Quantity,
    null as Remark,
    null as [action], 
    CAST(Products.Picture AS varchar(MAX)) AS Picture,
    Categories.CategoryName,
    " + isPrintGroup2 + @" as PrintGroup 
FROM Products  LEFT OUTER JOIN
  Categories ON Products.CategoryID = Categories.CategoryID " + quryCategory;

            string sqlQry;
            //如果用groupby分组，产品中没有的分类的菜不会显示
            if (orderID.HasValue)
            {
                // Chooses the price column the same way UpdateOrder does.
                var SQL_isUsePrice2 = $@"SELECT 
case when CusGroupName.UsePrice2 is null or CusGroupName.UsePrice2=0 
    then 'UnitPrice' 
    else 'UnitPrice2' end 
    as isUsePrice2 
FROM Customers INNER JOIN
    CusGroupName ON Customers.CusGroup = CusGroupName.CusGroupID 
where Customers.CustomerID = (select CustomerID from Orders where OrderID ={orderID})";
                SQL_isUsePrice2 = SQL_quiry1(SQL_isUsePrice2);
                if (SQL_isUsePrice2.Length == 0) SQL_isUsePrice2 = "UnitPrice";
                quryCategory = "";
                var lf = " LEFT OUTER JOIN ";
                // The derived table sums Quantity per UserCode, Remark and action. A product whose
                // lines differ in remark or action appears once per group, and products not on the
                // order come back with null Quantity through the left join.
                sqlQry = $@"SELECT 
    Products.ProductID,
    Products.UserCode, 
    Products.ProductName, 
    Products.ProductName2, 
    Products.{SQL_isUsePrice2} as UnitPrice, 
    Products.CategoryID, 
    Products.Step, 
    Products.limitQty, 
    derivedtbl_1.Quantity AS Quantity,
    derivedtbl_1.Remark,
    derivedtbl_1.[action], 
    CAST(Products.Picture AS varchar(MAX)) AS Picture, 
    Products.Color,
    Categories.CategoryName,
    {isPrintGroup2} as PrintGroup  
FROM Products LEFT OUTER JOIN
    Categories ON Products.CategoryID = Categories.CategoryID {lf}
    (SELECT top(100) percent SUM(Quantity) AS Quantity, UserCode, Remark ,[action]
        FROM[Order Details]
        WHERE(OrderID ={orderID})  
        GROUP BY UserCode,Remark,[action]) AS derivedtbl_1 ON derivedtbl_1.UserCode = Products.UserCode
        {quryCategory}
        GROUP BY {isPrintGroup}
        Products.UserCode,  Products.ProductName,   Products.ProductName2,
        Products.{SQL_isUsePrice2},    Products.ProductID, Products.CategoryID,    Products.Step,
        Products.limitQty,     derivedtbl_1.Quantity,  derivedtbl_1.Remark,    derivedtbl_1.[action],
        CAST(Products.Picture AS varchar(MAX)),Products.Color,Categories.CategoryName";
            }
            else
            {
                sqlQry = SQL;
            }

            return Startup.fsql.Select<ResOrdersMenu>().WithSql(sqlQry).OrderByIf(GetConfigBool(EnumsRes.ConfigKey.PringGroup), a => a.PrintGroup).OrderByIf(!GetConfigBool(EnumsRes.ConfigKey.SortOrder), a => a.CategoryID).OrderBy(a => a.UserCode.Length).OrderBy(a => a.UserCode).ToList();

        }
    }
}
