/*
 * Tests the order service against the database from the Database base class. Each test seeds
 * orders with AddOrder, using Line for detail rows and Settled for paid orders, then reads them
 * back through the service: tickets and their lines, per-rate tax text, print marks, day and month
 * reports, and the history tables. 存入历史报表 moves orders into history, so the later tests read
 * invoices by FacturaID with the Hitory readers and the history report options. Amounts are
 * tax-inclusive throughout, so each base and IVA figure is worked back from the line total.
 */
using DORVOLIO.Models.Restaurant;

namespace DORVOLIO.FreeRes.Tests;

public class OrderAndReportTests : Database
{
    /// <summary>
    /// Builds a detail row whose product name is "P" plus the code, and whose print quantity equals
    /// its quantity. Tax defaults to 10% and can be passed as null.
    /// </summary>
    private static ResOrderDetails Line(string code, decimal price, int? quantity, float? tax = 0.10f, string action = null) =>
        new ResOrderDetails { UserCode = code, ProductName = "P" + code, UnitPrice = price, Quantity = quantity, Tax = tax, Action = action, PrnQty = quantity };

    /// <summary>
    /// Builds an order in the settled status "已结账" with the given date and optional cash and card
    /// amounts. Customer "1" is the default.
    /// </summary>
    private static ResOrders Settled(DateTime date, string customer = "1", decimal? cash = null, decimal? visa = null) =>
        new ResOrders { CustomerID = customer, Status = "已结账", OrderDate = date, Cash = cash, VISA = visa };

    [Fact]
    public void A_ticket_and_its_lines_are_read_back_counted_and_taxed()
    {
        var id = AddOrder(new ResOrders { CustomerID = "1", Status = "服务中" }, Line("10", 11m, 2), Line("9", 2.42m, 1, 0.21f));

        // The subtotal is 2 × 11 + 1 × 2.42 = 24.42.
        Assert.Equal(22m + 2.42m, Service.GetTicket(id).SubTotal);
        // Lines come back ordered by code length, so "9" sorts before "10".
        Assert.Equal(new[] { "9", "10" }, Service.GetTicketDetails(id).Select(a => a.UserCode));
        Assert.Equal(2, Service.OrderDetailsCount(id));
        // Each rate's total is split back into base and IVA. 22.00 / 1.10 gives a 20.00 base and
        // 2.00 of IVA, and 2.42 / 1.21 gives 2.00 and 0.42. The text ends with a trailing newline.
        var lines = string.Join(Environment.NewLine, "Tipo    Base    IVA    Total", "21%    2.00    0.42    2.42", "10%    20.00    2.00    22.00", "");
        Assert.Equal(lines, Service.单据税率(Service.GetTicketDetails(id)));
    }

    [Fact]
    public void Ticket_lines_go_by_code_length_carry_their_remark_and_a_null_quantity_reads_0()
    {
        var line = Line("2", 1m, null);
        line.Remark = "sin hielo";
        // The codes are added out of order to show that reading sorts by length and not by
        // insertion.
        var id = AddOrder(new ResOrders { Status = "服务中" }, Line("11", 1m, 1), line, Line("10", 1m, 1));

        var details = Service.GetTicketDetails(id);

        // "2" has one character, so it comes before "10" and "11".
        Assert.Equal(new[] { "2", "10", "11" }, details.Select(a => a.UserCode));
        // A remark is joined to the product name after '#'.
        Assert.Equal(("P2#sin hielo", 0), (details[0].ProductName, details[0].Quantity));
        // A line without a remark keeps its plain name.
        Assert.Equal("P10", details[1].ProductName);
        // An id with no order behind it returns null and does not throw.
        Assert.Null(Service.GetTicket(id + 1));
    }

    [Fact]
    public void Unfinished_orders_are_those_being_served_or_paid_and_a_null_tax_counts_as_10_percent()
    {
        // Of the four statuses, only "服务中" and "结账中" count as unfinished.
        foreach (var status in new[] { "服务中", "结账中", "已结账", "注销" }) AddOrder(new ResOrders { Status = status });
        Assert.Equal(2, Service.OrderUnFinishCount());

        // A null tax is treated as 10%, so 11.00 splits into a 10.00 base and 1.00 of IVA.
        var taxes = Service.单据税率(new List<ResOrderDetails> { Line("1", 11m, 1, null) });
        Assert.Equal("10%    10.00    1.00    11.00", taxes.Split(Environment.NewLine)[1]);
    }

    [Fact]
    public async Task Printing_clears_the_mark_of_the_lines_of_that_kind_only()
    {
        var id = AddOrder(new ResOrders { Status = "服务中" }, Line("1", 1m, 2, action: "cook"), Line("2", 1m, 3, action: "bar"));
        var other = AddOrder(new ResOrders { Status = "服务中" }, Line("1", 1m, 1, action: "cook"));

        // Only the cook lines of this order should lose their mark.
        await Service.打印后取消对应标记(id, Enums.PrintType.cook);

        var lines = Service.GetTicketDetails(id);
        // The cook line's action becomes an empty string and its print quantity becomes 0.
        Assert.Equal(("", 0m), (lines[0].Action, lines[0].PrnQty));
        // The bar line keeps both its action and its print quantity of 3.
        Assert.Equal(("bar", 3m), (lines[1].Action, lines[1].PrnQty));
        // A cook line on a different order is left marked.
        Assert.Equal("cook", Service.GetTicketDetails(other)[0].Action);
    }

    [Fact]
    public void The_day_report_lists_todays_settled_orders_with_their_totals_and_lines()
    {
        // Only this order is settled today. The next order is still being served, and the one
        // after it was settled yesterday, so neither appears in the day report.
        var id = AddOrder(Settled(DateTime.Now, cash: 20m, visa: 3m), Line("1", 11m, 2), Line("2", 1m, 1));
        AddOrder(new ResOrders { CustomerID = "2", Status = "服务中", OrderDate = DateTime.Now }, Line("1", 11m, 1));
        AddOrder(Settled(DateTime.Now.AddDays(-1), cash: 5m), Line("1", 5m, 1));

        var report = Service.LoadReport();

        Assert.Equal(报表类型.日报表, report.报表类型);
        var order = Assert.Single(report.ResReport);
        // The subtotal is 2 × 11 + 1 = 23. Vouchers were never set and read back as 0.
        Assert.Equal((id, 23m, 20m, 3m, 0m), (order.OrderID, order.SubTotal, order.Cash, order.VISA, order.Vouchers));
        var total = Assert.Single(report.ResReportTotal);
        Assert.Equal((23m, 20m, 3m), (total.SubTotal, total.Cash, total.VISA));
        // LoadReportDay returns the same row, and its uuid list is empty because no e-invoice
        // exists.
        Assert.Equal(order.SubTotal, Assert.Single(Service.LoadReportDay(out var uuids)).SubTotal);
        Assert.Empty(uuids);
        // With no e-invoices, the IVA summary is an empty string.
        Assert.Equal("", report.IvaDetalles);

        // false reads the lines from the live order tables rather than from history.
        var lines = Service.ReportDayDetalis(id, false);
        Assert.Equal(new[] { ("1", "P1", 2, 11m), ("2", "P2", 1, 1m) }, lines.Select(a => (a.UserCode, a.ProductName, a.Quantity, a.UnitPrice)));
        // The line total is quantity times unit price: 2 × 11 = 22.
        Assert.Equal(22m, lines[0].Total);
    }

    [Fact]
    public void The_report_takes_the_day_or_month_asked_the_status_asked_and_app_orders_only_when_asked()
    {
        // A fixed afternoon time is used so that the hour offsets below stay on the same day or
        // month.
        var day = new DateTime(2026, 3, 14, 13, 0, 0);
        AddOrder(Settled(day, "1"));
        // Nine hours later is still the same day. The "Web-" customer is treated as an app order.
        AddOrder(Settled(day.AddHours(9), "Web-0001"));
        // Thirteen days earlier is still in the same month, so only the month report includes it.
        AddOrder(Settled(day.AddDays(-13), "2"));
        AddOrder(Settled(day.AddMonths(-1), "3"));
        // The cancelled order is left out of every report unless its status is asked for.
        AddOrder(new ResOrders { CustomerID = "4", Status = "注销", OrderDate = day });

        IEnumerable<string> Customers(Service.ReportOptions options) => Service.LoadReport(options).ResReport.Select(a => a.CustomerID).Order();
        // The day report matches on the date, so both same-day settled orders appear.
        Assert.Equal(new[] { "1", "Web-0001" }, Customers(new Service.ReportOptions { OrderDate1 = day.Date }));
        Assert.Equal(new[] { "1", "2", "Web-0001" }, Customers(new Service.ReportOptions { OrderDate1 = day, IsReportMounth = true }));
        Assert.Equal(new[] { "Web-0001" }, Customers(new Service.ReportOptions { OrderDate1 = day, IsOrderListOnlyApp = true }));
        Assert.Equal(new[] { "4" }, Customers(new Service.ReportOptions { OrderDate1 = day, Status = "注销" }));
        // Options with no date set return no rows.
        Assert.Empty(Customers(new Service.ReportOptions()));
    }

    [Fact]
    public void An_invoice_heading_gives_the_report_its_invoice_title()
    {
        var order = Settled(DateTime.Now);
        // The invoice heading is name, NIF and address separated by colons.
        order.txtInvoice = "Bar Pepe SL:B12345678:Calle Mayor 1";
        AddOrder(order);

        var row = Service.LoadReport().ResReport.Single();

        // The title is built from the first two fields.
        Assert.Equal("->Bar Pepe SL (NIF B12345678)", row.InvoiceTitle);
        // Each colon-separated field is put on its own line.
        Assert.Equal(string.Join(Environment.NewLine, "Bar Pepe SL", "B12345678", "Calle Mayor 1"), row.txtInvoice);
    }

    [Fact]
    public void Saving_to_history_keeps_the_latest_settled_order_of_each_invoice_with_its_lines_summed()
    {
        var day = DateTime.Now;
        var first = Settled(day, "1", cash: 99m);
        // This order and the next one share FacturaID 7, so only the later one survives into
        // history.
        first.FacturaID = 7;
        AddOrder(first, Line("1", 11m, 1));
        var latest = Settled(day, "1", cash: 22m);
        (latest.FacturaID, latest.EInvoiceNumber, latest.txtInvoice, latest.Vouchers) = (7, "F1/3", "Bar Pepe SL:B12345678", 6m);
        // Two lines with code "1" are merged into one line of quantity 2. The code "2" line has a
        // null tax and counts as 10%.
        AddOrder(latest, Line("1", 11m, 1), Line("1", 11m, 1), Line("2", 3m, 2, null));
        AddOrder(Settled(day, "2", cash: 5m), Line("3", 5m, 1));
        // This order has no customer, so invoice 8 never reaches history.
        var noCustomer = Settled(day, null, cash: 8m);
        noCustomer.FacturaID = 8;
        AddOrder(noCustomer, Line("4", 8m, 1));
        // Although it has a FacturaID, this order is still being served.
        var open = AddOrder(new ResOrders { CustomerID = "3", Status = "服务中", FacturaID = 9 }, Line("5", 1m, 1));

        Service.存入历史报表();

        // After saving, the open order is no longer readable as a live ticket.
        Assert.Null(Service.GetTicket(open));
        // The day report still lists the four settled orders.
        Assert.Equal(4, Service.LoadReport().ResReport.Count);
        var ticket = Service.GetTicketHitory(7);
        // The latest order's cash of 22 is kept, not 99. The subtotal comes from the summed lines:
        // 11 + 11 + 2 × 3 = 28.
        Assert.Equal(("1", 22m, 28m, "F1/3", "Bar Pepe SL:B12345678"), (ticket.CustomerID, ticket.Cash, ticket.SubTotal, ticket.EInvoiceNumber, ticket.txtInvoice));
        // Its JSON, as clients read it, carries every payment amount.
        Assert.Equal(6m, (decimal?)Newtonsoft.Json.Linq.JObject.FromObject(ticket)["Vouchers"]);
        var lines = Service.GetTicketDetailsHitory(7);
        Assert.Equal(new[] { ("1", 2, 11m), ("2", 2, 3m) }, lines.Select(a => (a.UserCode, a.Quantity, a.UnitPrice)));
        Assert.Equal(new[] { "1", "2" }, Service.ReportDayDetalis(7, true).Select(a => a.UserCode).Order());
        // All of the 28.00 is at 10%, so 28 / 1.10 gives a 25.45 base and 2.55 of IVA.
        Assert.Equal("10%    25.45    2.55    28.00", Service.单据税率(lines).Split(Environment.NewLine)[1]);
        Assert.Null(Service.GetTicketHitory(8));
        // Invoice 9 belonged to an unsettled order and is not in history.
        Assert.Null(Service.GetTicketHitory(9));
    }

    [Fact]
    public void The_history_report_gives_a_row_per_order_or_per_day_and_the_e_invoices_of_the_period()
    {
        var day = new DateTime(2026, 3, 14, 13, 0, 0);
        // Each tuple is a date, an amount and an e-invoice uuid. The "0" and empty uuids stand for
        // orders without an e-invoice.
        var facturas = new[] { (day, 10m, "TBAI-1"), (day.AddHours(2), 20m, "0"), (day.AddDays(-1), 5m, ""), (day.AddMonths(-1), 7m, "TBAI-2") };
        for (var i = 0; i < facturas.Length; i++)
        {
            var order = Settled(facturas[i].Item1, "1", cash: facturas[i].Item2);
            (order.FacturaID, order.EInvoiceUUID, order.SubTotal) = (i + 1, facturas[i].Item3, facturas[i].Item2);
            AddOrder(order);
        }
        Service.存入历史报表();

        // History options without by-day give one row per invoice, each counted as one ticket.
        var byOrder = Service.LoadReport(new Service.ReportOptions { IsReportHistory = true, OrderDate1 = day });
        Assert.Equal(报表类型.总报表, byOrder.报表类型);
        Assert.Equal(new[] { (1, 10m, 1L), (2, 20m, 1L) }, byOrder.ResReport.Select(a => (a.FacturaID.Value, a.Cash, a.TicketCount)).OrderBy(a => a.Item1));
        // The total row counts the two invoices of that day: 10 + 20 = 30.
        Assert.Equal((2L, 30m), (byOrder.ResReportTotal[0].TicketCount, byOrder.ResReportTotal[0].SubTotal));

        // Grouped by day over the month, rows come out in date order. The previous month's invoice
        // is left out.
        var byDay = Service.LoadReport(new Service.ReportOptions { IsReportHistory = true, IsReportHistoryByDay = true, IsReportMounth = true, OrderDate1 = day });
        Assert.Equal(报表类型.月报表, byDay.报表类型);
        Assert.Equal(new[] { (day.Date.AddDays(-1), 1L, 5m), (day.Date, 2L, 30m) }, byDay.ResReport.Select(a => (a.OrderDate.Value, a.TicketCount, a.SubTotal)));
        // The total counts three tickets worth 5 + 10 + 20 = 35.
        Assert.Equal((3L, 35m), (byDay.ResReportTotal[0].TicketCount, byDay.ResReportTotal[0].Cash));

        Service.LoadReportHistory(out var uuids, new Service.ReportOptions { IsReportMounth = true, OrderDate1 = day });
        // Only "TBAI-1" is returned. "0" and the empty uuid are not e-invoices, and "TBAI-2" falls
        // in the previous month.
        Assert.Equal(new[] { "TBAI-1" }, uuids);
    }
}
