/*
 * Changes the quantity of one product line on an order, finds the customer an order belongs to,
 * and runs automatic kitchen ticket printing for an order. UpdateOrder deletes, updates or inserts
 * [Order Details] rows for a product code, then returns that line's print action and the order's
 * subtotal. PrintAuto puts the customer from GetCustomerInfo into the print options and prints one
 * ticket per action from GetTicketActions. It may copy the combined text to the cooking station
 * printer, falls back to a plain cook ticket when nothing printed, and then calls onRefresh.
 */
using DORVOLIO.Models.Dto;
using DORVOLIO.Models.Restaurant;
using DORVOLIO.Models.Tools;
using DORVOLIO.Services;
using DORVOLIO.Services.FreeSqlDao;
using FreeSql;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DORVOLIO.FreeRes
{
    public partial class Rservice
    {

        public orderdetailsDto UpdateOrder(AddOrderQty newAddOrderQty)
        {
            // The summed quantity decides the path, so rows whose quantities add up to zero count
            // as absent and lead to an insert.
            var SubQty = Startup.fsql.Select<ResOrderDetails>().Where(a => a.OrderID == newAddOrderQty.OrderID && a.UserCode == newAddOrderQty.UserCode).Sum(a => a.Quantity);
            if (SubQty != 0)//this product in order
            {
                if (newAddOrderQty.Quantity == 0)
                {
                    // A new quantity of 0 removes every row for this product code on the order.
                    Startup.fsql.Delete<ResOrderDetails>().Where(a => a.OrderID == newAddOrderQty.OrderID && a.UserCode == newAddOrderQty.UserCode).ExecuteAffrows();
                }
                else
                {
                    // The category flags are tested in the order cook, cookII, bar, giving an
                    // empty action when none is set.
                    var SQL = @"Select TOP(1) case when Categories.PrintCookTicket=1 then 'cook' when Categories.PrintCookTicketII=1 then 'cookII' when Categories.PrintCookTicket2=1 then 'bar' else '' end as [Action] FROM Products INNER JOIN Categories ON Products.CategoryID = Categories.CategoryID  where UserCode = @UserCode";
                    string action = Startup.fsql.Ado.ExecuteScalar(SQL, new { UserCode = newAddOrderQty.UserCode }).ToString();
                    // PrnQty moves by the change from QuantityOrg: from 2 to 5 adds 3, and from 2
                    // to 1 adds -1. Every matching row gets the same values.
                    Startup.fsql.Update<ResOrderDetails>().Set(a => new ResOrderDetails { Quantity = newAddOrderQty.Quantity, PrnQty = a.PrnQty + (newAddOrderQty.Quantity - newAddOrderQty.QuantityOrg), Action = action }).Where(a => a.OrderID == newAddOrderQty.OrderID && a.UserCode == newAddOrderQty.UserCode).ExecuteAffrows();
                }
            }
            else
            {



                // Returns the column name UnitPrice2 when the order's customer group has UsePrice2
                // set, otherwise UnitPrice. The name is spliced into the insert as a column.
                var SQL_isUsePrice2 = $@"SELECT   case when CusGroupName.UsePrice2 is null or CusGroupName.UsePrice2=0 then 'UnitPrice' else 'UnitPrice2' end as isUsePrice2
    FROM Customers INNER JOIN
                    CusGroupName ON Customers.CusGroup = CusGroupName.CusGroupID where Customers.CustomerID = (select CustomerID from Orders where OrderID ={newAddOrderQty.OrderID})";
                SQL_isUsePrice2 = SQL_quiry1(SQL_isUsePrice2);
                // No customer or group row gives an empty result, which falls back to UnitPrice.
                if (SQL_isUsePrice2.Length == 0) SQL_isUsePrice2 = "UnitPrice";

                // Copies one product into the order. PrnQty is Quantity minus QuantityOrg (3 - 0 =
                // 3), a null discount is stored as 0, and Remark starts empty.
                string SQL = $@"INSERT INTO [Order Details]
               ([OrderID]
               ,[ProductID]
               ,[UserCode]
               ,[ProductName]
               ,[UnitPrice]
               ,[Quantity]
               ,[Discount]
               ,[Tax]
               ,[PrnQty]
               ,[Action]
               , Remark
    			) 
    			Select TOP(1)    
    			{newAddOrderQty.OrderID} as OrderID
    			,Products.ProductID
    			,Products.UserCode
    			,Products.ProductName
    			,Products.{SQL_isUsePrice2}
    			,{newAddOrderQty.Quantity} as Quantity
    			,case when Products.Discount is null then 0 else Products.Discount end
                , Products.Tax
    			,{newAddOrderQty.Quantity - newAddOrderQty.QuantityOrg} as PrnQty
    			 ,case when Categories.PrintCookTicket = 1 then 'cook' when Categories.PrintCookTicketII = 1 then 'cookII' when Categories.PrintCookTicket2 = 1 then 'bar' else '' end as [Action],'' as Remark

                FROM Products INNER JOIN
                    Categories ON Products.CategoryID = Categories.CategoryID  where UserCode = @UserCode";
                Startup.fsql.Ado.ExecuteNonQuery(SQL, new { UserCode = newAddOrderQty.UserCode ?? "" });
            }


            // Action is null when the line was just deleted.
            var retAction = Startup.fsql.Select<ResOrderDetails>().Where(a => a.OrderID == newAddOrderQty.OrderID && a.UserCode == newAddOrderQty.UserCode).Take(1).ToList(a => a.Action);
            // The subtotal covers every line of the order, counts a null quantity as 0 and applies
            // no discount or tax.
            var retSubtotal = Startup.fsql.Select<ResOrderDetails>().Where(a => a.OrderID == newAddOrderQty.OrderID).Sum(a => a.UnitPrice * (a.Quantity ?? 0));
            return new orderdetailsDto { Action = retAction?.FirstOrDefault(), Subtotal = retSubtotal };
        }

        /// <summary>
        /// When the order has a ShipCustomerID, it is matched against customer Phone; otherwise
        /// CustomerID is used. An order with this ID must exist, because the FirstOrDefault result
        /// is dereferenced.
        /// </summary>
        public ResCustomersLite GetCustomerInfo(int orderID)
        {
            var id = Startup.fsql.Select<ResOrders>().Where(a => a.OrderID == orderID).ToList(a => new { a.ShipCustomerID, a.CustomerID }).FirstOrDefault();
            return Startup.fsql.Select<ResCustomersLite>().WhereIf(!string.IsNullOrWhiteSpace(id.ShipCustomerID), a => a.Phone == id.ShipCustomerID).WhereIf(string.IsNullOrWhiteSpace(id.ShipCustomerID), a => a.CustomerID == id.CustomerID).ToOne();
        }

        /// <summary>
        /// Turns a character code into a one-character string, for example 65 into "A".
        /// </summary>
        public static string Chr(int AsciiCode)
        {
            return Convert.ToChar(AsciiCode).ToString();
        }

        /// <summary>
        /// 打印预览 returns true when it has dealt with the text, and then the physical print is
        /// skipped.
        /// </summary>
        public async Task<string> PrintAuto(int SQL_OrderID, string ticket_txt, PrintOptions 打印选项, Func<string, string, string, bool> 打印预览, Action<int> onRefresh)
        {

            DORVOLIO.Models.Restaurant.ResCustomersLite customerInfo = GetCustomerInfo(SQL_OrderID);
            打印选项.CustomerInfo = customerInfo;

            var res = GetTicketActions(SQL_OrderID);

            bool is_print = false;
            foreach (var action in res)
            {
                // Each action's ticket text is appended, so ticket_txt ends up holding every
                // ticket printed here.
                ticket_txt += PrintoneBig(action.ToPrintTypeEnum(), 打印选项, 打印预览);
                is_print = true;
            }
            // =================== copy to CookingStation =====================
            if (GetConfigBool(EnumsRes.ConfigKey.FoCookStation) && !string.IsNullOrWhiteSpace(ticket_txt))
            {

                // Skips the copy when CopyToReservePrinterAnyway is on and exactly one action
                // prints to the cooking station printer, since that printer already got the
                // ticket.
                if (!(GetConfigBool(EnumsRes.ConfigKey.CopyToReservePrinterAnyway) && res.Any() && res.Count == 1 && ConventPrinterName(res[0].ToPrintTypeEnum()) == GetConfig(EnumsRes.ConfigKey.CookingStationPrinter)))
                {
                    if (!打印预览(ticket_txt, "厨单复制到出菜口", null))
                    {
                        Printer_ESC_POS.PrnTicket(null, null, null, null, ticket_txt, GetConfig(EnumsRes.ConfigKey.CookingStationPrinter), "9100", false, false, GetConfigBool(EnumsRes.ConfigKey.PrintBeep), 1, "厨单复制到出菜口");
                    }
                }
            }
            // With no actions from GetTicketActions, a standard cook ticket is printed and its
            // text replaces ticket_txt.
            if (!is_print)
                ticket_txt = await Printone(SQL_OrderID, EnumsRes.PrintType.CookTicket, 打印选项, false, 打印预览);

            onRefresh?.Invoke(SQL_OrderID);

            return ticket_txt;
        }
    }
}
