// Stand-in for the TicketBAI e-invoice web API, a remote service that cannot be reached here.
// A small HTTP server on the loopback address and port given on its command line, answering the
// five routes that Service calls, each answer computed from the request:
//   /factura/alta             numbers the invoice in its series, sums base, IVA and total per rate
//   /factura/anulacion        cancels a known invoice
//   /factura/datos            says whether an invoice exists
//   /verificacion_presencial  checks the NIF/NIE check letter of the holder
//   /comprobar_nif            checks the NIF/NIE check letter of the customer
// Any non-empty codigo is accepted: it is no sign-in service. Invoices live in memory.
using DORVOLIO.TicketBAI;
using Newtonsoft.Json;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace TicketBaiApi;

public sealed class TicketBaiServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly Dictionary<string, FacturasAlta.FacturaInfo> _issued = new();
    private readonly Dictionary<string, int> _lastNumber = new();

    public TicketBaiServer(string host, int port)
    {
        Address = $"http://{host}:{port}";
        _listener.Prefixes.Add(Address + "/");
    }

    public string Address { get; }

    public static void Main(string[] args)
    {
        using var server = new TicketBaiServer(args[0], int.Parse(args[1]));
        server.Start();
        Console.WriteLine($"TicketBAI stand-in listening on {server.Address}");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        _listener.Start();
        Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                Answer(context);
            }
        });
    }

    public void Dispose() => _listener.Close();

    private void Answer(HttpListenerContext context)
    {
        var body = new StreamReader(context.Request.InputStream).ReadToEnd();
        object answer;
        try
        {
            lock (_issued)
                answer = context.Request.Url.AbsolutePath switch
                {
                    "/factura/alta" => Alta(JsonConvert.DeserializeObject<FacturasAlta>(body)),
                    "/factura/anulacion" => Anulacion(JsonConvert.DeserializeObject<FormatoRetorno>(body)),
                    "/factura/datos" => Datos(JsonConvert.DeserializeObject<FacturaExist>(body)),
                    "/verificacion_presencial" => Check<VerificationRespone>(JsonConvert.DeserializeObject<Verifications>(body).titular, null),
                    "/comprobar_nif" => Comprobar(JsonConvert.DeserializeObject<VerificationNIF>(body)),
                    _ => null,
                };
            context.Response.StatusCode = answer == null ? 404 : 200;
        }
        catch (Exception e) when (e is JsonException || e is NullReferenceException)
        {
            answer = new VerificationRespone { ErrorCodigo = 400, ErrorDescripcion = "Petición no válida: " + e.Message };
            context.Response.StatusCode = 400;
        }
        var bytes = Encoding.UTF8.GetBytes(answer == null ? "" : JsonConvert.SerializeObject(answer));
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    private FacturasRespone Alta(FacturasAlta alta)
    {
        var error = Check<VerificationRespone>(alta.titular, alta.destinatario?.nif);
        if (error.ErrorCodigo != 0)
            return new FacturasRespone { ErrorCode = error.ErrorCodigo, Error = error.ErrorDescripcion, factura = new(), ivas = new(), detalles = new() };

        var ivas = alta.detalles.GroupBy(d => d.exenta == 1 ? 0 : d.iva).OrderBy(g => g.Key).Select(g =>
        {
            var rate = 1 + g.Key / 100m;
            var lines = g.Sum(d => d.cantidad * d.precio_unidad * (100 - d.descuento_porcentual) / 100);
            var total = Math.Round(alta.factura.detalles_con_iva == 1 ? lines : lines * rate, 2);
            var taxBase = Math.Round(total / rate, 2);
            return new FacturasRespone.Iva { tipo_iva = g.Key, _base = taxBase, cuota_iva = total - taxBase, total = total };
        }).ToList();

        var serie = alta.factura.FacturaTipo.ToString();
        _lastNumber[serie] = _lastNumber.GetValueOrDefault(serie) + 1;
        var now = DateTime.Now;
        var factura = new FacturasAlta.FacturaInfo
        {
            serie = serie,
            numero = _lastNumber[serie],
            fecha = now.ToString("dd-MM-yyyy"),
            hora = now.ToString("HH:mm:ss"),
            estado = "Emitida",
        };
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes($"{alta.titular.nif}/{serie}/{factura.numero}/{factura.fecha} {factura.hora}/{ivas.Sum(i => i.total)}")));
        // Unlike TicketBAI, whose identifier takes its 13 characters from the start of the
        // invoice's signature value and ends with a CRC-8 of the text before it, this stub takes
        // the first 13 hex digits of a SHA-256 over holder NIF, series, number, date and total,
        // then ends with the next two hex digits read as a number from 0 to 255 and padded to
        // three digits.
        factura.tbai = $"TBAI-{alta.titular.nif}-{now:ddMMyy}-{hash[..13]}-{Convert.ToInt32(hash[13..15], 16):000}";
        factura.qr = $"{Address}/qr?id={factura.tbai}&s={serie}&nf={factura.numero}&i={ivas.Sum(i => i.total).ToString(CultureInfo.InvariantCulture)}";
        _issued[Key(factura)] = factura;
        return new FacturasRespone { factura = factura, ivas = ivas, detalles = alta.detalles };
    }

    private FormatoRetornoRespone Anulacion(FormatoRetorno retorno)
    {
        var answer = Check<FormatoRetornoRespone>(retorno.titular, null);
        if (answer.ErrorCodigo != 0) return answer;
        if (!_issued.TryGetValue(Key(retorno.factura), out var factura) || factura.estado != "Emitida")
            return new FormatoRetornoRespone { ErrorCodigo = 4, ErrorDescripcion = "Factura no encontrada o ya anulada" };
        factura.estado = "Anulada";
        answer.factura = factura;
        return answer;
    }

    private FacturaExistRespone Datos(FacturaExist exist)
    {
        var answer = Check<FacturaExistRespone>(exist.titular, null);
        if (answer.ErrorCodigo != 0) return answer;
        if (!_issued.TryGetValue(Key(exist.factura), out var factura))
            return new FacturaExistRespone { ErrorCodigo = 4, ErrorDescripcion = "Factura no encontrada" };
        answer.ErrorDescripcion = factura.estado;
        return answer;
    }

    private static VerificationNIFRespone Comprobar(VerificationNIF verification)
    {
        var answer = Check<VerificationNIFRespone>(verification.titular, verification.comprobar?.nif ?? "");
        if (answer.ErrorCodigo == 0) answer.ErrorDescripcion = verification.comprobar.nombre;
        return answer;
    }

    /// <summary>The holder's code and NIF, and the other NIF when one is given.</summary>
    private static T Check<T>(FacturasAlta.Titular titular, string otherNif) where T : VerificationRespone, new()
    {
        if (string.IsNullOrEmpty(titular?.codigo))
            return new T { ErrorCodigo = 1, ErrorDescripcion = "Falta el código TicketBAI" };
        if (!IsNif(titular.nif))
            return new T { ErrorCodigo = 2, ErrorDescripcion = $"NIF del titular no válido: {titular.nif}" };
        if (otherNif != null && !IsNif(otherNif))
            return new T { ErrorCodigo = 3, ErrorDescripcion = $"NIF no válido: {otherNif}" };
        return new T { ErrorDescripcion = "OK" };
    }

    /// <summary>A DNI (8 digits) or NIE (X, Y or Z and 7 digits) with its check letter.</summary>
    private static bool IsNif(string nif)
    {
        nif = nif?.Trim().ToUpperInvariant() ?? "";
        if (nif.Length != 9) return false;
        var digits = "XYZ".IndexOf(nif[0]) is var nie and >= 0 ? nie + nif[1..8] : nif[..8];
        return digits.All(char.IsAsciiDigit) && "TRWAGMYFPDXBNJZSQVHLCKE"[int.Parse(digits) % 23] == nif[8];
    }

    private static string Key(FacturasAlta.FacturaInfo factura) => $"{factura?.serie}/{factura?.numero}";
}
