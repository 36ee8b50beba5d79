// Example: a desk's order, from the till to the day report, on an SQLite file.
using DORVOLIO.FreeRes;
using DORVOLIO.Models.Restaurant;

var file = Path.Combine(AppContext.BaseDirectory, "example.db");
// File.Delete does not throw when the file is missing, so the first run works too, and each run
// starts from an empty database whose tables Startup.Open creates.
File.Delete(file);
Startup.Open($"Data Source={file}");
var service = new Service();

service.AddCategories(new ResCategories { CategoryName = "Bebidas", PrintGroup = 1 });
// CategoryID is an identity column that the database fills on insert, so the new category's ID is
// read back from the list; it is the only category, hence index 0.
service.AddProduct(new ResProducts { UserCode = service.NextProductCode.ToString(), ProductName = "Café", UnitPrice = 1.50m, Tax = 0.10f, CategoryID = service.LoadCategories()[0].CategoryID });
service.AddCustomer(new ResCustomersLite { CustomerID = "1", CompanyName = "Mesa 1" });

// The till opens an order on desk 1 with two lines, then writes its total.
var product = service.GetProducts(false, null, null, false)[0];
// ExecuteIdentity gives the new identity as a long, and OrderID is an int; the lines below need
// this ID to point at the order.
var orderId = (int)Startup.fsql.Insert<ResOrders>().AppendData(new ResOrders { CustomerID = "1", Status = "服务中", OrderDate = DateTime.Now, RequiredDate = DateTime.Now }).ExecuteIdentity();
Startup.fsql.Insert<ResOrderDetails>().AppendData(new[]
{
    new ResOrderDetails { OrderID = orderId, ProductID = product.ProductID, UserCode = product.UserCode, ProductName = product.ProductName, UnitPrice = product.UnitPrice, Tax = product.Tax, Quantity = 2 },
    new ResOrderDetails { OrderID = orderId, ProductID = product.ProductID, UserCode = product.UserCode, ProductName = product.ProductName, UnitPrice = product.UnitPrice, Tax = product.Tax, Quantity = 1, Remark = "sin azúcar" },
}).ExecuteAffrows();
// Each line's Total is Quantity × UnitPrice less its percentage discount: 2 × 1.50 + 1 × 1.50 =
// 4.50 here, since neither line has a discount.
var total = service.GetTicketDetails(orderId).Sum(a => a.Total);
Startup.fsql.Update<ResOrders>().Set(a => a.SubTotal, total).Where(a => a.OrderID == orderId).ExecuteAffrows();

var desk = service.DeskInit(new Service.MesasOptions()).DeskList.First(a => a.CustomerID == "1");
Console.WriteLine($"{desk.CompanyName}: {desk.Status}, order {desk.OrderID}, total {desk.SubTotal:N2} €");

// Paid in cash: the order is settled and goes into today's report.
Startup.fsql.Update<ResOrders>().Set(a => a.Status, "已结账").Set(a => a.Cash, total).Where(a => a.OrderID == orderId).ExecuteAffrows();
var report = service.LoadReport(new Service.ReportOptions());
var totals = report.ResReportTotal[0];
Console.WriteLine($"{report.报表类型}: {report.ResReport.Count} order(s), total {totals.SubTotal:N2} €, cash {totals.Cash:N2} €, card {totals.VISA:N2} €");
