/*
 * Tests the TicketBAI e-invoice flow of the service against a TicketBaiServer running in-process,
 * with settings pointing at its address. Orders are exported, and then read back in several ways:
 * as ticket text with a QR code and uuid, as invoice rows, and as per-rate IVA summaries.
 * Verifying and cancelling go through the same server. Three customers are seeded: one without a
 * NIF, which is invoiced as a simplified ticket; one with a valid NIF, which gets a full F1
 * invoice; and one whose NIF has a wrong check letter.
 */
using DORVOLIO.Models.Restaurant;
using DORVOLIO.TicketBAI;
using System.Net;
using System.Net.Sockets;
using TicketBaiApi;

namespace DORVOLIO.FreeRes.Tests;

/// <summary>
/// Each test starts the TicketBAI stand-in on a free loopback port and points the settings at it.
/// </summary>
public class TicketBaiTests : Database
{
    /// <summary>
    /// 12345678 gives 14 under the usual modulo-23 NIF check, which is the letter Z.
    /// </summary>
    private const string Nif = "12345678Z";
    private readonly TicketBaiServer _api;

    public TicketBaiTests()
    {
        // Binding to port 0 lets the operating system pick a free port. The listener is then
        // stopped so the server can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _api = new TicketBaiServer("127.0.0.1", port);
        _api.Start();
        // The service reaches the server only through this setting, so it must be set before any
        // export.
        Service.appSetting.TicketBAI_API = _api.Address;
        Service.AddCustomer(new ResCustomersLite { CustomerID = "1", CompanyName = "Mesa 1" });
        Service.AddCustomer(new ResCustomersLite { CustomerID = "2", CompanyName = "Bar Pepe SL", TaxNumber = Nif });
        // This NIF differs from the valid one only in its final letter.
        Service.AddCustomer(new ResCustomersLite { CustomerID = "3", CompanyName = "Mal SL", TaxNumber = "12345678A" });
    }

    /// <summary>
    /// 2 × 11.00 at 10% and 1 × 12.10 at 21% less 10%: 22.00 (20.00 + 2.00) and 10.89 (9.00 + 1.89).
    /// </summary>
    private static int Order(string customer) => AddOrder(new ResOrders { CustomerID = customer, Status = "已结账", OrderDate = DateTime.Now },
        new ResOrderDetails { UserCode = "1", ProductName = "Menú", UnitPrice = 11m, Quantity = 2, Tax = 0.10f },
        new ResOrderDetails { UserCode = "2", ProductName = "Vino", UnitPrice = 12.10m, Quantity = 1, Tax = 0.21f, Discount = 10 });

    [Fact]
    public async Task An_order_is_invoiced_printed_checked_and_cancelled()
    {
        var id = Order("1");

        // The "demo" argument is passed to every TicketBAI call in these tests.
        var res = await Service.导出TicketBAI(id, "demo");
        Assert.Equal(0, res.ErrorCode);
        string ticket = "", qr = null, uuid = null;
        // The ticket text, the QR value and the uuid are filled in through ref parameters. Passing
        // "TicketBAI" here gives text that matches the response's tbai and qr.
        Service.处理票号(ref ticket, id, ref qr, ref uuid, "TicketBAI");
        Assert.Equal((res.factura.tbai, res.factura.qr), (uuid, qr));
        Assert.Contains(" - Factura Simplificada - ", ticket);
        // An order for a customer without a NIF is numbered in series F2.
        Assert.Contains("Numero de factura : F2/1", ticket);
        Assert.Equal(res.factura.tbai, Service.查询电子发票EInvoiceUUID(id));

        // Right after export, the invoice verifies as issued.
        Assert.Equal((0, "Emitida"), ((await Service.VerificarTicketBAIFactura(id, "demo")).ErrorCodigo, (await Service.VerificarTicketBAIFactura(id, "demo")).ErrorDescripcion));
        var cancelled = await Service.删除发票TicketBAI(id, "demo");
        // After cancelling, the invoice state reads "Anulada", and so does a later verification.
        Assert.Equal((0, "Anulada"), (cancelled.ErrorCodigo, cancelled.factura.estado));
        Assert.Equal("Anulada", (await Service.VerificarTicketBAIFactura(id, "demo")).ErrorDescripcion);
    }

    [Fact]
    public async Task A_customer_with_a_NIF_gets_a_full_invoice_numbered_in_its_series_with_IVA_summed_per_rate()
    {
        var first = Order("2");
        var second = Order("2");

        // Both orders use the same customer, so they take numbers 1 and 2 of series F1.
        var res = await Service.导出TicketBAI(first, "demo");
        await Service.导出TicketBAI(second, "demo");

        // 2 × 11.00 at 10% gives a 20.00 base and 2.00 of IVA. 12.10 less 10% is 10.89, which at
        // 21% gives a 9.00 base and 1.89 of IVA.
        Assert.Equal(new[] { (10m, 20.00m, 2.00m, 22.00m), (21m, 9.00m, 1.89m, 10.89m) }, res.ivas.Select(a => (a.tipo_iva, a._base, a.cuota_iva, a.total)));
        var invoice = Service.查询TicketBAI_不含退单(first);
        Assert.Equal((FacturasAlta.FacturaTipo.F1, Nif, false, "Bar Pepe SL"), (invoice.RequestTbai.factura.FacturaTipo, invoice.RequestTbai.destinatario.nif, invoice.IsTicket, invoice.CustomerName));
        Assert.Equal(("F1", "1", res.factura.tbai, res.factura.qr), (invoice.serie, invoice.numero, invoice.UUID, invoice.Url));
        // The invoice total is 22.00 + 10.89 = 32.89.
        Assert.Equal(32.89m, invoice.ResponseTbai.ivas.Sum(a => a.total));
        var order = Service.GetTicket(first);
        // On success the order stores the uuid and the number, and the note stays null.
        Assert.Equal((res.factura.tbai, "F1/1", null), (order.EInvoiceUUID, order.EInvoiceNumber, order.EInvoiceNote));
        Assert.Equal("F1/2", Service.GetTicket(second).EInvoiceNumber);

        string ticket = "", qr = null, uuid = null;
        Service.处理票号(ref ticket, first, ref qr, ref uuid);
        Assert.Contains(" - Factura - ", ticket);
        Assert.Contains(" 10%   20.00    2.00     22.00", ticket);
        var both = Service.处理IvaDetalles(new List<string> { res.factura.tbai, Service.查询电子发票EInvoiceUUID(second) });
        // Two identical invoices double each rate: at 10%, 40.00 + 4.00 = 44.00, and at 21%, 18.00
        // + 3.78 = 21.78.
        Assert.Equal(string.Join(Environment.NewLine, "Tipo   Base    IVA       Total", " 10%   40.00    4.00     44.00", " 21%   18.00    3.78     21.78"), both);
        // The day report builds the same summary from today's uuids.
        Assert.Equal(both, Service.LoadReport().IvaDetalles);
    }

    [Fact]
    public async Task A_cancellation_is_recorded_apart_and_an_order_without_invoice_has_nothing_to_check_or_cancel()
    {
        var id = Order("1");
        await Service.导出TicketBAI(id, "demo");

        await Service.删除发票TicketBAI(id, "demo");

        // Cancelling adds a second row, named "Retorno", after the original invoice row.
        Assert.Equal(new[] { "Mesa 1", "Retorno" }, Service.查询TicketBAI(id).Select(a => a.CustomerName));
        Assert.Equal(("Anulada", "1"), (Service.查询TicketBAI(id)[1].Error, Service.查询TicketBAI(id)[1].numero));
        // The query that leaves out returns still gives the original row.
        Assert.Equal("Mesa 1", Service.查询TicketBAI_不含退单(id).CustomerName);
        var none = Order("1");
        // An order that was never exported reports code 1 with the text "null", both when
        // verifying and when cancelling.
        Assert.Equal((1, "null"), ((await Service.VerificarTicketBAIFactura(none, "demo")).ErrorCodigo, (await Service.VerificarTicketBAIFactura(none, "demo")).ErrorDescripcion));
        Assert.Equal((1, "null"), ((await Service.删除发票TicketBAI(none, "demo")).ErrorCodigo, (await Service.删除发票TicketBAI(none, "demo")).ErrorDescripcion));
    }

    [Fact]
    public async Task NIF_check_letters_are_checked_for_customers_and_for_the_holder()
    {
        // Customer 1 has no NIF, so it is reported as a ticket with code -666.
        Assert.Equal((-666, "Es ticket"), ((await Service.验证客户TicketBAI(1, "demo")).ErrorCodigo, (await Service.验证客户TicketBAI(1, "demo")).ErrorDescripcion));
        Assert.Equal(0, (await Service.验证客户TicketBAI(2, "demo")).ErrorCodigo);
        Assert.NotEqual(0, (await Service.验证客户TicketBAI(3, "demo")).ErrorCodigo);

        // The holder check takes a NIF string. Here too, only the final letter separates the
        // passing value from the failing one.
        Assert.Equal(0, (await Service.验证资料TicketBAI("Y1234567X")).ErrorCodigo);
        Assert.NotEqual(0, (await Service.验证资料TicketBAI("Y1234567A")).ErrorCodigo);
    }

    [Fact]
    public async Task An_unreachable_API_leaves_its_error_on_the_invoice_row_and_on_the_order()
    {
        // The server is stopped before the export so that the call cannot reach it.
        _api.Dispose();
        var id = Order("1");

        var res = await Service.导出TicketBAI(id, "demo");

        Assert.Equal(1, res.ErrorCode);
        Assert.False(string.IsNullOrEmpty(res.Error));
        Assert.Equal(res.Error, Service.查询TicketBAI(id).Single().Error);
        // The order gets "0" as its uuid and keeps the error text as its note.
        Assert.Equal(("0", res.Error), (Service.GetTicket(id).EInvoiceUUID, Service.GetTicket(id).EInvoiceNote));
    }

    [Fact]
    public async Task Electronic_invoicing_is_refused_without_the_licence_code()
    {
        // Once TicketBAICode is set to this value, 处理电子发票 refuses the order.
        Service.appSetting.TicketBAICode = "code";
        var id = Order("1");

        Assert.False(await Service.处理电子发票(id));
        // A refused order leaves no invoice row behind.
        Assert.Empty(Service.查询TicketBAI(id));
    }

    /// <summary>
    /// The server is disposed before the base class's Dispose runs.
    /// </summary>
    public override void Dispose()
    {
        _api.Dispose();
        base.Dispose();
    }
}
