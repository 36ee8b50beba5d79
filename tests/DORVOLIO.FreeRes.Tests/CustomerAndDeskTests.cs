/*
 * Checks the Service's customer-group and customer (desk) operations, each test starting from an
 * empty database given by the Database base class. The tests seed groups and desks through the
 * Service, or orders through AddOrder, and then compare whole lists in order. Group ids and order
 * ids are assumed to follow insertion order, starting at 1 on the fresh file. The covered areas
 * are group editing, group listings that drop some groups, customer editing and bulk generation,
 * DeskLoad search, filtering, ordering and limit, and DeskInit placing open orders on desks.
 */
using DORVOLIO.Models.Restaurant;

namespace DORVOLIO.FreeRes.Tests;

public class CustomerAndDeskTests : Database
{
    /// <summary>
    /// A desk is a customer row; leaving group null gives a desk with no group.
    /// </summary>
    private void AddDesk(string id, string name, int? group = null, string phone = null, string address = null)
    {
        Service.AddCustomer(new ResCustomersLite { CustomerID = id, CompanyName = name, CusGroup = group, Phone = phone, Address = address });
    }

    [Fact]
    public void Customer_groups_are_added_edited_listed_and_deleted()
    {
        Service.AddCusGroupName(new CusGroupName { CusGroupname = "Terraza" });
        Service.AddCusGroupName(new CusGroupName { CusGroupname = "隐藏" });
        // The first listed group is Terraza, as the later name check in insert order shows.
        var terraza = Service.GetCusGroup().First();
        terraza.UsePrice2 = true;
        // The edit and delete calls answer the number of rows changed, so 1 means exactly the one
        // group.
        Assert.Equal(1, Service.EditCusGroupName(terraza));

        Assert.True(Service.GetCusGroup().First().UsePrice2);
        Assert.Equal(new[] { "Terraza", "隐藏" }, Service.GetCusGroup().Select(a => a.CusGroupname));
        Assert.Equal(1, Service.DeleteCusGroupName(terraza.CusGroupID));
        // GetCusGroup still lists the group named 隐藏, unlike GetCusGroupInit in the next test.
        Assert.Equal("隐藏", Assert.Single(Service.GetCusGroup()).CusGroupname);
    }

    [Fact]
    public void Group_lists_leave_out_empty_and_hidden_groups_and_the_refresh_counts_only_groups_with_customers()
    {
        // On the fresh file these get ids 1 Salón, 2 the empty name, 3 隐藏, 4 Terraza and 5 Barra,
        // and the desks below use those numbers.
        foreach (var (name, price2) in new[] { ("Salón", false), ("", false), ("隐藏", false), ("Terraza", true), ("Barra", false) })
            Service.AddCusGroupName(new CusGroupName { CusGroupname = name, UsePrice2 = price2 });
        AddDesk("1", "Mesa 1", 4);
        AddDesk("2", "Mesa 2", 1);
        AddDesk("3", "Mesa 3", 1);
        AddDesk("4", "Oculta", 3);
        AddDesk("5", "Sin nombre", 2);
        AddDesk("6", "Sin grupo");

        // GetCusGroupInit drops the group with an empty name and the one named 隐藏 and keeps id
        // order.
        Assert.Equal(new[] { "Salón", "Terraza", "Barra" }, Service.GetCusGroupInit().Select(a => a.CusGroupname));
        var groups = Service.CustomerGroupRefresh();
        // Only Salón (desks 2 and 3) and Terraza (desk 1) come back: Barra has no desks, group 3
        // is 隐藏, group 2 has an empty name, and desk 6 has no group.
        Assert.Equal(new[] { 1, 4 }, groups.Select(a => a.CusGroup));
        // Terraza, the one group with UsePrice2 set, is named with a "2:" prefix; Salón has two
        // desks yet gets no prefix.
        Assert.Equal(new[] { "Salón", "2:Terraza" }, groups.Select(a => a.CusGroupname));
        // With the argument 1, only Salón comes back.
        Assert.Equal("Salón", Assert.Single(Service.CustomerGroupRefresh(1)).CusGroupname);
    }

    [Fact]
    public void Customers_are_added_edited_counted_and_deleted_and_TestAddCustomers_numbers_on()
    {
        // The edit below sets no username or password, yet the reload shows "app" and "pw" still
        // stored.
        Service.AddCustomer(new ResCustomersLite { CustomerID = "1", CompanyName = "Mesa 1", username = "app", password = "pw" });
        Assert.Equal(1, Service.EditCustomer(new ResCustomersLite { CustomerID = "1", CompanyName = "Mesa uno", Phone = "944" }));

        var saved = Service.DeskLoad(new Service.MesasOptions()).Single();
        Assert.Equal(("Mesa uno", "944", "app", "pw"), (saved.CompanyName, saved.Phone, saved.username, saved.password));

        // TestAddCustomers answers 1000 and the count goes from 1 to 1001; GetCustomersCount(7)
        // answers 7.
        Assert.Equal(1000, Service.TestAddCustomers());
        Assert.Equal(1001, Service.GetCustomersCount());
        Assert.Equal(7, Service.GetCustomersCount(7));
        // Searching "1001" finds exactly one generated customer, whose phone and group 2 are set
        // by the generator.
        var added = Service.DeskLoad(new Service.MesasOptions { Search = "1001" }).Single();
        Assert.Equal(("888801001", 2), (added.Phone, added.CusGroup));

        // Deleting customer "1" brings the count back to the 1000 generated ones.
        Assert.Equal(1, Service.DeleteCustomer("1"));
        Assert.Equal(1000, Service.GetCustomersCount());
    }

    [Fact]
    public void DeskLoad_searches_filters_by_group_orders_by_id_length_and_honours_the_page_limit()
    {
        AddDesk("10", "Mesa 10", 1);
        AddDesk("9", "Mesa 9", 1, address: "Calle Mayor 3");
        AddDesk("Pepe", "Pepe", 2, "944123456", "Plaza Pepe");
        AddDesk("100", "Terraza", 2);

        // Ids of lengths 1 to 4 come back as 9, 10, 100, Pepe, so ordering is by id length before
        // value.
        Assert.Equal(new[] { "9", "10", "100", "Pepe" }, Service.DeskLoad(new Service.MesasOptions()).Select(a => a.CustomerID));
        // "10" is found inside ids 10 and 100.
        Assert.Equal(new[] { "10", "100" }, Service.DeskLoad(new Service.MesasOptions { Search = "10" }).Select(a => a.CustomerID));
        // "4123" lies inside the phone 944123456, so phones match anywhere.
        Assert.Equal(new[] { "Pepe" }, Service.DeskLoad(new Service.MesasOptions { Search = "4123" }).Select(a => a.CustomerID));
        // The address matches from its start only.
        Assert.Equal(new[] { "9" }, Service.DeskLoad(new Service.MesasOptions { Search = "Calle" }).Select(a => a.CustomerID));
        Assert.Equal(new[] { "Pepe" }, Service.DeskLoad(new Service.MesasOptions { Search = "Pep" }).Select(a => a.CustomerID));
        // "Mayor" appears inside the address but not at its start, so no desk matches.
        Assert.Empty(Service.DeskLoad(new Service.MesasOptions { Search = "Mayor" }));
        Assert.Equal(new[] { "100", "Pepe" }, Service.DeskLoad(new Service.MesasOptions { CusGroupID = 2 }).Select(a => a.CustomerID));
        // The limit keeps the first two rows of the id-length order.
        Assert.Equal(new[] { "9", "10" }, Service.DeskLoad(new Service.MesasOptions { PageLimit = 2 }).Select(a => a.CustomerID));
    }

    [Fact]
    public void DeskInit_puts_each_open_order_on_its_desk()
    {
        AddDesk("1", "Mesa 1");
        AddDesk("2", "Mesa 2");
        var required = new DateTime(2026, 12, 13, 21, 30, 0);
        // An order in status 服务中 sits on desk 2; its subtotal, filled by AddOrder from its one
        // line, is expected to be 2.5 × 2 = 5.
        var orderId = AddOrder(new ResOrders { CustomerID = "2", Status = "服务中", RequiredDate = required },
            new ResOrderDetails { UnitPrice = 2.5m, Quantity = 2 });

        var desks = Service.DeskInit(new Service.MesasOptions());

        // DeskConut counts both desks, busy or free.
        Assert.Equal(2, desks.DeskConut);
        var busy = desks.DeskList.Single(a => a.CustomerID == "2");
        Assert.Equal(("服务中", orderId, 5m, required, ""), (busy.Status, busy.OrderID, busy.SubTotal, busy.RequiredDate, busy.ShipCustomerID));
        var free = desks.DeskList.Single(a => a.CustomerID == "1");
        // A desk with no order gets a null status and order id and a subtotal of 0.
        Assert.Equal((null, null, 0m), (free.Status, free.OrderID, free.SubTotal));
    }

    [Fact]
    public void DeskInit_skips_closed_orders_marks_deliveries_puts_busy_desks_first_and_counts_before_the_limit()
    {
        foreach (var id in new[] { "1", "2", "3", "4" }) AddDesk(id, "Mesa " + id);
        // Orders in status 已结账 and 注销 carry subtotals, yet desks 1 and 2 show no status, so these
        // orders are left off their desks.
        AddOrder(new ResOrders { CustomerID = "1", Status = "已结账", SubTotal = 9 });
        AddOrder(new ResOrders { CustomerID = "2", Status = "注销", SubTotal = 9 });
        // This order has no lines and no subtotal, so AddOrder sums an empty list to 0, which
        // DeskInit reports.
        AddOrder(new ResOrders { CustomerID = "3", Status = "结账中" });
        // An order with a ShipCustomerID shows on its desk as "* " plus the desk name, "* Mesa 4";
        // the other desks show "".
        AddOrder(new ResOrders { CustomerID = "4", Status = "服务中", ShipCustomerID = "600111222", SubTotal = 12 });

        var desks = Service.DeskInit(new Service.MesasOptions());
        Assert.Equal(new string[] { null, null, "结账中", "服务中" }, desks.DeskList.Select(a => a.Status));
        Assert.Equal(0m, desks.DeskList[2].SubTotal);
        Assert.Equal(new[] { "", "", "", "* Mesa 4" }, desks.DeskList.Select(a => a.ShipCustomerID));
        // With IsSelectCusGroup2, only desk 4, the one carrying a ShipCustomerID, is listed.
        Assert.Equal(new[] { "4" }, Service.DeskInit(new Service.MesasOptions { IsSelectCusGroup2 = true }).DeskList.Select(a => a.CustomerID));

        var busyFirst = Service.DeskInit(new Service.MesasOptions { OrderbyBusyDesk = true });
        // The two busy desks lead; they are sorted here because the test does not fix their order
        // between themselves.
        Assert.Equal(new[] { "3", "4" }, busyFirst.DeskList.Take(2).Select(a => a.CustomerID).Order());

        var limited = Service.DeskInit(new Service.MesasOptions { PageLimit = 1, Search = "Mesa" });
        // The count is 4 although the limit leaves one desk listed, so counting happens before the
        // limit.
        Assert.Equal(4, limited.DeskConut);
        Assert.Single(limited.DeskList);
        // WhereSQL is a raw condition added to the desk query.
        Assert.Equal("3", Service.DeskInit(new Service.MesasOptions { WhereSQL = "CustomerID = '3'" }).DeskList.Single().CustomerID);
    }
}
